/*
 * Plain data holder pairing a title with its text.
 */
namespace App.Core.Model
{
    public class About
    {
        public string Title { get; set; }

        public string Text { get; set; }
    }
}
