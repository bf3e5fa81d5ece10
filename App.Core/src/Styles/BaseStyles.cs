/*
 * Builds theme objects that hold the colors, font names and font sizes the UI reads, grouped by
 * screen area. The protected constructor sets fixed defaults. GetSchema then lays three
 * ColorSchema palettes over them: the primary palette recolors backgrounds, text and form fields,
 * the secondary recolors the main buttons, and the tertiary recolors the other button set.
 * FindTertiaryColor picks the tertiary palette from the primary-secondary pair. A
 * "Primary-Secondary" string is parsed into that pair, and any string that cannot be parsed yields
 * the cached home schema. The Is...DarkText methods read back the recorded palette names to tell
 * whether text on those surfaces is dark.
 */
using System;

namespace App.Core.Styles
{
    public class BaseStyles
    {
        /// <summary>
        /// Cache for GetHomeSchema. It is built on the first call and the same object is returned
        /// to every later caller, so a change made to the returned object is seen by all of them.
        /// </summary>
        protected static BaseStyles _defaultStyles;

        /// <summary>
        /// Shared text colors: White is the contrast color of the Blue, Green and Red palettes, and
        /// GreyDark that of Yellow and Beige.
        /// </summary>
        public static readonly Color White = new Color(255, 255, 255);
        public static readonly Color GreyDark = new Color(74, 74, 74);

        /// <summary>
        /// Palette names recorded by SetPrimaryColors, SetSecondaryColors and SetTertiaryColors.
        /// The Is...DarkText methods decide text color from these names alone, not from the stored
        /// colors.
        /// </summary>
        public ColorName PrimaryName { get; set; }
        public ColorName SecondaryName { get; set; }
        public ColorName TertiaryName { get; set; }

        /// <summary>
        /// Copies of the primary palette's four tones, set by SetPrimaryColors. Expose2 is kept
        /// only here and is mapped to no other property.
        /// </summary>
        public Color Shade1 { get; set; }
        public Color Shade2 { get; set; }
        public Color Expose1 { get; set; }
        public Color Expose2 { get; set; }

        public Color ColorHeaderBackground { get; set; }
        public Color ColorSubHeaderBackground { get; set; }
        public Color ColorHeaderText { get; set; }
        public float FontSizeHeaderTitle { get; set; }
        public String FontNameHeaderTitle { get; set; }

        public Color ColorBackground { get; set; }
        public Color ColorText { get; set; }
        public Color ColorTextOverLight { get; set; }
        public Color ColorTextOverDark { get; set; }
        public float FontSizeTitle { get; set; }
        public float FontSizeSubTitle { get; set; }
        public float FontSizeText { get; set; }
        public String FontNameTitle { get; set; }
        public String FontNameSubTitle { get; set; }
        public String FontNameText { get; set; }


        public Color ColorBackgroundProfile { get; set; }
        public Color ColorBackgroundChallengeOdd { get; set; }
        public Color ColorBackgroundChallengeEven { get; set; }
        public Color ColorBackgroundCellsOdd { get; set; }
        public Color ColorBackgroundCellsEven { get; set; }

        public Color ColorNewsDate { get; set; }
        public Color ColorNewsTitle { get; set; }
        public Color ColorNewsTopicsBackground { get; set; }
        public Color ColorNewsTopicsShadow { get; set; }

        public Color ColorMenuBackground { get; set; }
        public Color ColorMenuSeparator { get; set; }
        public Color ColorMenuText { get; set; }
        public Color ColorMenuGrayText { get; set; }
        public Color ColorMenuInactiveTab { get; set; }
        public float FontSizeMenuNormal { get; set; }
        public float FontSizeMenuSmall { get; set; }
        public float MenuSeparatorHeight { get; set; }
        /// <summary>
        /// The constructor gives FontNameMenuTextCALDEZOMedium and FontNameMenuTextCALDEZORegular
        /// the same font names as FontNameSubTitle and FontNameText.
        /// </summary>
        public String FontNameMenuTextBoing { get; set; }
        public String FontNameMenuTextCALDEZOMedium { get; set; }
        public String FontNameMenuTextCALDEZORegular { get; set; }

        public Color ColorBackgroundLayer { get; set; }
        public Color ColorBackgroundOverlay { get; set; }
        public Color ColorBackgroundLine { get; set; }

        public Color ColorButtonBackground { get; set; }
        public Color ColorButtonBackgroundActive { get; set; }
        public Color ColorButtonIconBackground { get; set; }
        public Color ColorButtonIconBackgroundActive { get; set; }
        public Color ColorButtonText { get; set; }


        public Color ColorTertiaryButtonBackground { get; set; }
        public Color ColorTertiaryButtonBackgroundActive { get; set; }
        public Color ColorTertiaryButtonIconBackground { get; set; }
        public Color ColorTertiaryButtonIconBackgroundActive { get; set; }
        public Color ColorTertiaryButtonText { get; set; }

        public float WidthButtonBorder { get; set; }
        public float RadiusButtonBorder { get; set; }
        public float FontSizeButton { get; set; }
        public float FontSizeButtonSmall { get; set; }
        public String FontNameButton { get; set; }


        public Color ColorFormBackground { get; set; }
        public Color ColorFormBorder { get; set; }
        public Color ColorFormText { get; set; }
        public float WidthFormBorder { get; set; }
        public float FontSizeFormCaption { get; set; }
        public float FontSizeFormText { get; set; }
        public String FontNameFormCaption { get; set; }
        public String FontNameFormText { get; set; }


        public float FontSizeQuiz { get; set; }
        public float FontSizeQuizSmall { get; set; }
        public String FontNameQuiz { get; set; }
        public float FontSizeQuizResultCaption { get; set; }
        public String FontNameQuizResultCaption { get; set; }
        public float FontSizeQuizResultShout { get; set; }
        public String FontNameQuizResultShout { get; set; }


        public float FontSizeFurtherInfoTitle { get; set; }
        public float FontSizeFurtherInfoContent { get; set; }
        public Color ColorFurtherInfoNextQuestionButton { get; set; }
        public Color ColorFurtherInfoNextQuestionButtonText { get; set; }

        public Color ColorGreyButton { get; set; }
        public Color ColorGreyButtonText { get; set; }


        public float FontSizePrePermissionTitle { get; set; }
        public float FontSizePrePermissionMessage { get; set; }
        public float FontSizePrePermissionNoSpam { get; set; }
        public Color ColorPrePermissionText { get; set; }
        public Color ColorPrePermissionBackground { get; set; }
        
        
        /// <summary>
        /// Protected, so instances come from GetSchema or a subclass. It sets fonts, sizes and
        /// colors to fixed values. GetSchema then overwrites the background, text, layer, line and
        /// form-background colors and both button color sets from palettes. For every other
        /// property, the values set here are what each schema keeps.
        /// </summary>
        protected BaseStyles()
        {
            //*********************************************************************************************************************
            // HEADER

            //Farben Header
            ColorHeaderBackground = new Color(59, 66, 73);            
            ColorSubHeaderBackground = new Color(85, 98, 113);
            ColorHeaderText = White;

            FontSizeHeaderTitle = 20;
            FontNameHeaderTitle = "Boing";            

            //*********************************************************************************************************************
            // Layer / Overlay Darstellung
            ColorBackgroundLayer = new Color(59, 66, 73);
            ColorBackgroundOverlay = new Color(237, 237, 237);
            ColorBackgroundLine = White;


            //*********************************************************************************************************************
            // BACKGROUNDS & TEXT
            //Farben Layout
            ColorBackground = new Color(136, 188, 206);           
            ColorText = White;
            
            // No palette touches these two, so they stay GreyDark and White in every schema,
            // whatever the primary color.
            ColorTextOverLight = GreyDark;
            ColorTextOverDark = White;
              

            FontSizeTitle = 26;
            FontSizeSubTitle = 20;
            FontSizeText = 17;

            FontNameTitle = "Boing";
            FontNameSubTitle = "JALDALINType-Medium";
            FontNameText = "JALDALINType-Regular";

            //*********************************************************************************************************************
            // PROFIL & RANKING
            ColorBackgroundProfile = new Color(85, 98, 113);
            ColorBackgroundChallengeOdd = new Color(119, 129, 141);
            ColorBackgroundChallengeEven = new Color(153, 161, 170);
            

            ColorBackgroundCellsOdd = new Color(246, 228, 203);
            ColorBackgroundCellsEven = new Color(252, 241, 225);


            //*********************************************************************************************************************
            // NEWS
            ColorNewsDate = new Color(59, 66, 73);
            ColorNewsTitle = new Color(47, 47, 47);
            ColorNewsTopicsBackground = new Color(237, 107, 109);
            ColorNewsTopicsShadow = new Color(163, 65, 65);


            //*********************************************************************************************************************
            // MENU ---------------------------------------------------------------------------
            ColorMenuBackground = new Color(42, 42, 41);
            ColorMenuSeparator = new Color(62, 62, 61);
            ColorMenuText = White;
            ColorMenuGrayText = new Color(151, 151, 151);
            ColorMenuInactiveTab = new Color(230, 230, 230);


            MenuSeparatorHeight = 2.5f;
            FontSizeMenuNormal = 20;
            FontSizeMenuSmall = 17;
            FontNameMenuTextBoing = "Boing";
            FontNameMenuTextCALDEZOMedium = "JALDALINType-Medium";
            FontNameMenuTextCALDEZORegular = "JALDALINType-Regular";

            //*********************************************************************************************************************
            // BUTTONS

            //Buttons Hauptbuttons
            ColorButtonBackground = new Color(136, 188, 206);
            ColorButtonBackgroundActive = new Color(77, 122, 132);
            ColorButtonIconBackground = new Color(136, 188, 206);
            ColorButtonIconBackgroundActive = new Color(136, 188, 206);
            ColorButtonText = new Color(23, 62, 68);

            //Button Nebenbutton
            ColorTertiaryButtonBackground = new Color(136, 188, 206);
            ColorTertiaryButtonBackgroundActive = new Color(77, 122, 132);
            ColorTertiaryButtonIconBackground = new Color(136, 188, 206);
            ColorTertiaryButtonIconBackgroundActive = new Color(136, 188, 206);
            ColorTertiaryButtonText = new Color(23, 62, 68);

            WidthButtonBorder = 2.5f;
            RadiusButtonBorder = 5;
            FontSizeButton = 17;
            FontSizeButtonSmall = 13;
            FontNameButton = "JALDALINType-Medium";

            //*********************************************************************************************************************
            // FORM FIELDS

            //Eintragfelder
            ColorFormBackground = new Color(160, 201, 216);         
            ColorFormBorder = new Color(77, 122, 132);
            ColorFormText = new Color(23, 62, 68);
            WidthFormBorder = 2;

            FontSizeFormCaption = 11;
            FontNameFormCaption = "JALDALINType-Regular";

            FontSizeFormText = 17;
            FontNameFormText = "JALDALINType-Regular";

            //*********************************************************************************************************************
            // SPIEL
            /**
             * Schriftgrösse der Frage und der Antworten
             */
            FontSizeQuiz = 20;
            FontSizeQuizSmall = 18;
            FontNameQuiz = "JALDALINType-Regular";

            //*********************************************************************************************************************
            // RESULT
            FontSizeQuizResultCaption = 40;
            FontNameQuizResultCaption = "Boing";

            FontSizeQuizResultShout = 32;
            FontNameQuizResultShout = "Boing";

            //*********************************************************************************************************************
            // FURTHER INFO
            FontSizeFurtherInfoTitle = 22;
            FontSizeFurtherInfoContent = 18;

            ColorFurtherInfoNextQuestionButton = new Color(53, 61, 67);
            ColorFurtherInfoNextQuestionButtonText = White;

            //*********************************************************************************************************************
            // GRAUE BUTTONS
            ColorGreyButton = new Color(85, 98, 112);
            ColorGreyButtonText = White;

            //*********************************************************************************************************************     
            // PRE PERMISSIONS
            FontSizePrePermissionTitle = 20;
            FontSizePrePermissionMessage = 14;
            FontSizePrePermissionNoSpam = 16;
            ColorPrePermissionText = GreyDark;
            ColorPrePermissionBackground = White;

        }


        /// <summary>
        /// A process-wide slot for a schema. This class never assigns it, so it holds null until
        /// something sets it.
        /// </summary>
        public static BaseStyles CurrentBattleSchema { get; set; }


        /// <summary>
        /// Returns the Blue-primary, Green-secondary schema, for which FindTertiaryColor picks Red.
        /// It is built once and cached in _defaultStyles, and GetSchema(string) returns this same
        /// instance for every input it rejects.
        /// </summary>
        public static BaseStyles GetHomeSchema()
        {

            if (_defaultStyles == null)
            {
                _defaultStyles = GetSchema(ColorName.Blue, ColorName.Green);
            }

            return _defaultStyles;

        }

        /// <summary>
        /// Expects "Primary-Secondary", with each part a ColorName matched without regard to case.
        /// For example, "red-yellow" gives a Red primary, a Yellow secondary and, through
        /// FindTertiaryColor, a Blue tertiary. A null name, a name that does not split into exactly
        /// two parts, or a part that fails to parse returns the cached home schema; otherwise each
        /// call builds a new instance.
        /// </summary>
        public static BaseStyles GetSchema(string schemaName)
        {
            if (schemaName == null)
            {
                return GetHomeSchema();
            }

            // Empty entries are kept. "" gives one empty part and is rejected at the count check.
            // "Red-" gives "Red" and "", and the empty part then fails to parse. "Blue-Green-Red"
            // gives three parts and is rejected.
            var colors = schemaName.Split(new[] { "-" }, StringSplitOptions.None);

            if (colors.Length != 2)
            {
                return GetHomeSchema();
            }

            ColorName primary;
            ColorName secondary;

            // Enum.TryParse also accepts numeric strings such as "99" even when no ColorName has
            // that value; such a value reaches the switches below and takes their default branch.
            var resultPrimary = Enum.TryParse(colors[0], true, out primary);
            var resultSecondary = Enum.TryParse(colors[1], true, out secondary);

            // Both parts must parse; if either fails, the home schema is returned even when the
            // other part is valid.
            if (!resultPrimary || !resultSecondary)
            {
                return GetHomeSchema();
            }            

            return GetSchema(primary, secondary);
        }


        /// <summary>
        /// Always builds a new instance: defaults first, then the primary, secondary and tertiary
        /// palettes in that order. Each Set...Colors call writes a separate set of properties, so
        /// the order of the three calls does not change the result.
        /// </summary>
        public static BaseStyles GetSchema(ColorName primary, ColorName secondary)
        {
            var schema = new BaseStyles();

            // Red, Green, Yellow and Beige are matched by name. Blue and any other value,
            // including an undefined number let through by parsing, take the Blue palette.
            switch (primary)
            {
                case ColorName.Red:
                    {
                        schema.SetPrimaryColors(new Red());
                        break;
                    }
                case ColorName.Green:
                    {
                        schema.SetPrimaryColors(new Green());
                        break;
                    }
                case ColorName.Yellow:
                    {
                        schema.SetPrimaryColors(new Yellow());
                        break;
                    }
                case ColorName.Beige:
                    {
                        schema.SetPrimaryColors(new Beige());
                        break;
                    }
                default:
                    {
                        schema.SetPrimaryColors(new Blue());
                        break;
                    }
            }

            // Here Green is the default instead of Blue, so any value not listed, undefined
            // numbers included, takes the Green palette.
            switch (secondary)
            {
                case ColorName.Red:
                    {
                        schema.SetSecondaryColors(new Red());
                        break;
                    }
                case ColorName.Blue:
                    {
                        schema.SetSecondaryColors(new Blue());
                        break;
                    }
                case ColorName.Yellow:
                    {
                        schema.SetSecondaryColors(new Yellow());
                        break;
                    }
                case ColorName.Beige:
                    {
                        schema.SetSecondaryColors(new Beige());
                        break;
                    }
                default:
                    {
                        schema.SetSecondaryColors(new Green());
                        break;
                    }
            }

            // FindTertiaryColor receives the original enum values, not the palettes chosen above.
            // An undefined value that fell to a default branch therefore matches no listed pair
            // and gets Red.
            schema.SetTertiaryColors(FindTertiaryColor(primary, secondary));
            
            return schema;
        }

        /// <summary>
        /// Picks the tertiary palette from a fixed table of primary-secondary pairs, and each
        /// listed pair gets a color different from both of its members. Pairs not listed, such as
        /// Yellow with Beige or a color paired with itself, fall through to Red; for Red with Red
        /// that repeats a color. It never returns Beige, and IsTertiaryButtonDarkText relies on
        /// that.
        /// </summary>
        private static ColorSchema FindTertiaryColor(ColorName primary, ColorName secondary)
        {
            if (primary == ColorName.Blue && secondary == ColorName.Beige)
            {
                return new Red();
            }

            if (primary == ColorName.Blue && secondary == ColorName.Green)
            {
                return new Red();
            }

            if (primary == ColorName.Blue && secondary == ColorName.Red)
            {
                return new Yellow();
            }

            if (primary == ColorName.Blue && secondary == ColorName.Yellow)
            {
                return new Red();
            }

            if (primary == ColorName.Beige && secondary == ColorName.Blue)
            {
                return new Red();
            }

            if (primary == ColorName.Beige && secondary == ColorName.Green)
            {
                return new Yellow();
            }

            if (primary == ColorName.Beige && secondary == ColorName.Red)
            {
                return new Green();
            }

            if (primary == ColorName.Beige && secondary == ColorName.Yellow)
            {
                return new Blue();
            }

            if (primary == ColorName.Green && secondary == ColorName.Blue)
            {
                return new Yellow();
            }

            if (primary == ColorName.Green && secondary == ColorName.Beige)
            {
                return new Red();
            }

            if (primary == ColorName.Green && secondary == ColorName.Red)
            {
                return new Yellow();
            }

            if (primary == ColorName.Green && secondary == ColorName.Yellow)
            {
                return new Blue();
            }

            if (primary == ColorName.Red && secondary == ColorName.Blue)
            {
                return new Yellow();
            }

            if (primary == ColorName.Red && secondary == ColorName.Beige)
            {
                return new Green();
            }

            if (primary == ColorName.Red && secondary == ColorName.Green)
            {
                return new Blue();
            }

            if (primary == ColorName.Red && secondary == ColorName.Yellow)
            {
                return new Blue();
            }

            if (primary == ColorName.Yellow && secondary == ColorName.Blue)
            {
                return new Red();
            }

            if (primary == ColorName.Yellow && secondary == ColorName.Green)
            {
                return new Red();
            }

            if (primary == ColorName.Yellow && secondary == ColorName.Red)
            {
                return new Blue();
            }

            return new Red();
        }


        /// <summary>
        /// Base becomes the screen background and ConstrastPrimary the text on it. Shade1 and
        /// Shade2 become the layer and line colors, Expose1 the form-field background, and all four
        /// tones are also kept in Shade1 through Expose2. Only these properties change, so fonts
        /// and other colors keep their constructor values.
        /// </summary>
        public void SetPrimaryColors(ColorSchema schema)
        {
            PrimaryName = schema.Name;
            ColorBackground = schema.Base;
            ColorText = schema.ConstrastPrimary;

            ColorBackgroundLayer = schema.Shade1;
            ColorBackgroundLine = schema.Shade2;

            ColorFormBackground = schema.Expose1;

            Shade1 = schema.Shade1;
            Shade2 = schema.Shade2;
            Expose1 = schema.Expose1;
            Expose2 = schema.Expose2;
        }


        /// <summary>
        /// Recolors the main buttons. Base is the resting background; Shade1 serves as both the
        /// pressed background and the icon background; Shade2 is the pressed icon background;
        /// ConstrastPrimary is the label. Expose1 and Expose2 are not used.
        /// </summary>
        public void SetSecondaryColors(ColorSchema schema)
        {
            SecondaryName = schema.Name;
            ColorButtonBackground = schema.Base;
            ColorButtonBackgroundActive = schema.Shade1;

            ColorButtonIconBackground = schema.Shade1;
            ColorButtonIconBackgroundActive = schema.Shade2;
            ColorButtonText = schema.ConstrastPrimary;
        }

        /// <summary>
        /// The same mapping as SetSecondaryColors, applied to the tertiary button properties.
        /// </summary>
        public void SetTertiaryColors(ColorSchema schema)
        {
            TertiaryName = schema.Name;
            ColorTertiaryButtonBackground = schema.Base;
            ColorTertiaryButtonBackgroundActive = schema.Shade1;

            ColorTertiaryButtonIconBackground = schema.Shade1;
            ColorTertiaryButtonIconBackgroundActive = schema.Shade2;
            ColorTertiaryButtonText = schema.ConstrastPrimary;
        }

        /// <summary>
        /// True for the two palettes whose ConstrastPrimary is GreyDark, meaning ColorText is dark.
        /// It reads PrimaryName, not ColorText, so the answer matches the text color only when both
        /// were set by the same SetPrimaryColors call.
        /// </summary>
        public bool IsDarkText()
        {
            return PrimaryName == ColorName.Yellow || PrimaryName == ColorName.Beige;
        }

        /// <summary>
        /// The same test on SecondaryName, which matches whether ColorButtonText is GreyDark.
        /// </summary>
        public bool IsButtonDarkText()
        {
            return SecondaryName == ColorName.Yellow || SecondaryName == ColorName.Beige;

        }
        /// <summary>
        /// Tests only for Yellow because FindTertiaryColor never returns Beige, so among the
        /// tertiary palettes GetSchema builds, Yellow is the only one with GreyDark text.
        /// </summary>
        public bool IsTertiaryButtonDarkText()
        {
            return TertiaryName == ColorName.Yellow;
        }

    }
}
