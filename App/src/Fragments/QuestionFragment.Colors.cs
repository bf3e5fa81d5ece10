using App.Core.Styles;
using App.Views;

namespace App.Fragments
{
    public partial class QuestionFragment
    {
        /// <summary>
        /// The answer backgrounds: the right answer in green, the chosen one in the darker green
        /// when right or the darker red when wrong.
        /// </summary>
        void InitColorStyles ()
        {
            var green = new Green ();
            var red = new Red ();
            _correctDrawable = NormalButton.CreateBackground (Activity, green.Base.GetValue (), _styles);
            _correctPressedDrawable = NormalButton.CreateBackground (Activity, green.Shade1.GetValue (), _styles);
            _wrongPressedDrawable = NormalButton.CreateBackground (Activity, red.Shade1.GetValue (), _styles);
        }
    }
}
