/*
 * Plain data record holding a tutorial's title and body text.
 */
namespace Prilerel
{
    public class TutorialProperty
    {

        public string Title { get; set; }

        public string Text { get; set; }
    }
}
