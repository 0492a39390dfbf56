/*
 * Finds the positions of the largest and second-largest positive values in an array in one pass,
 * returning them as a First/Second pair.
 */
namespace Prilerel
{
    public struct TopIndexOrder
    {
        private int _first, _second;
        public int First { get { return _first; } set { _first = value; } }
        public int Second { get { return _second; } set { _second = value; } }
    }
    public class TopOrderArray
    {
        #region Functions
        public static TopIndexOrder GetOrder(float[] orderArray)
        {
            int first, second;
            float firstScore, secondScore;
            // -1 means no qualifying entry. Because both scores start at 0, zero and negative
            // values are never picked.
            first = -1;
            second = -1;
            firstScore = 0;
            secondScore = 0;

            for (int i = 0; i < orderArray.Length; i++)
            {
                // Trace of [0.2, 0.9, 0.5]: first becomes 0, then 0.9 moves it to second and takes
                // first = 1, then 0.5 beats 0.2 and sets second = 2. A tie with the leader falls
                // to second, so [0.5, 0.5] gives 0 and 1.
                if (orderArray[i] > firstScore)
                {
                    secondScore = firstScore;
                    second = first;
                    firstScore = orderArray[i];
                    first = i;
                }
                else if (orderArray[i] > secondScore)
                {
                    secondScore = orderArray[i];
                    second = i;
                }
            }
            TopIndexOrder result;
            result = new TopIndexOrder();
            result.First = first;
            result.Second = second;
            return result;
        }
        #endregion
    }
}
