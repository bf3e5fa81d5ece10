/*
 * Defines the palettes that BaseStyles applies. ColorSchema holds a name, a base color, two darker
 * shades, two lighter tones and the text color meant for the base. Each subclass sets fixed RGB
 * values in its constructor. BaseStyles.GetSchema picks subclasses by ColorName and hands them to
 * SetPrimaryColors, SetSecondaryColors and SetTertiaryColors.
 */
namespace App.Core.Styles
{
    /// <summary>
    /// Name is what BaseStyles records and later tests for dark text, so it must agree with
    /// ConstrastPrimary.
    /// </summary>
    public class ColorSchema
    {
        public ColorName Name { get; set; }
        public Color Base { get; set; }
        public Color Shade1 { get; set; }
        public Color Shade2 { get; set; }
        public Color Expose1 { get; set; }
        public Color Expose2 { get; set; }
        /// <summary>
        /// The text color BaseStyles places on Base for backgrounds, main buttons and tertiary
        /// buttons alike.
        /// </summary>
        public Color ConstrastPrimary { get; set; }
    }

    #region Blue Schema

    /// <summary>
    /// Chosen by GetSchema's primary switch for Blue and for any unmatched value.
    /// </summary>
    public class Blue : ColorSchema
    {
        public Blue()
        {
            Name = ColorName.Blue;
            Base = new Color(115, 183, 206);
            Shade1 = new Color(85, 149, 165);
            Shade2 = new Color(59, 94, 107);
            Expose1 = new Color(154, 196, 212);
            Expose2 = new Color(184, 215, 226);

            ConstrastPrimary = BaseStyles.White;
        }
    }

    #endregion

    #region Beige Schema

    public class Beige : ColorSchema
    {
        public Beige()
        {
            Name = ColorName.Beige;
            Base = new Color(229, 197, 153);
            Shade1 = new Color(206, 163, 121);
            Shade2 = new Color(132, 100, 57);
            Expose1 = new Color(236, 211, 178);
            Expose2 = new Color(246, 228, 203);

            // Beige is light, so its text uses GreyDark instead of White; IsDarkText and
            // IsButtonDarkText depend on this.
            ConstrastPrimary = BaseStyles.GreyDark;
        }
    }

    #endregion
    #region Green Schema

    /// <summary>
    /// Chosen by GetSchema's secondary switch for Green and for any unmatched value.
    /// </summary>
    public class Green : ColorSchema
    {
        public Green()
        {
            Name = ColorName.Green;
            Base = new Color(121, 200, 136);
            Shade1 = new Color(99, 166, 112);
            Shade2 = new Color(53, 103, 63);
            Expose1 = new Color(164, 222, 175);
            Expose2 = new Color(184, 224, 192);

            ConstrastPrimary = BaseStyles.White;
        }
    }

    #endregion

    #region Red Schema

    /// <summary>
    /// Also FindTertiaryColor's fallback for pairs it does not list.
    /// </summary>
    public class Red : ColorSchema
    {
        public Red()
        {
            Name = ColorName.Red;
            Base = new Color(241, 105, 103);
            Shade1 = new Color(185, 77, 77);
            Shade2 = new Color(143, 54, 53);
            Expose1 = new Color(242, 136, 136);
            Expose2 = new Color(245, 170, 170);

            ConstrastPrimary = BaseStyles.White;

        }
    }

    #endregion

    #region Yellow Schema

    /// <summary>
    /// Yellow's GreyDark contrast is why all three Is...DarkText methods test for Yellow.
    /// </summary>
    public class Yellow : ColorSchema
    {
        public Yellow()
        {
            Name = ColorName.Yellow;
            Base = new Color(244, 177, 58);
            Shade1 = new Color(205, 145, 62);
            Shade2 = new Color(134, 84, 0);
            Expose1 = new Color(253, 197, 117);
            Expose2 = new Color(253, 211, 152);

            ConstrastPrimary = BaseStyles.GreyDark;
        }
    }

    #endregion
}
