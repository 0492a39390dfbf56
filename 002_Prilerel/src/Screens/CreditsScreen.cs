namespace Prilerel.Screens
{
    /// <summary>
    /// The credits page of the news dialog: an info page whose lines come from the
    /// "Credits-pc" (or "-xbox") content asset.
    /// </summary>
    public class CreditsScreen : InfoDialog
    {
        public CreditsScreen()
            : base("Credits")
        {
        }
    }
}
