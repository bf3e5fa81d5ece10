/*
 * Loads typefaces from the app's assets by file name and keeps them in a static dictionary, so
 * each name is created only once per process.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace App.Helpers
{
    public class FontCache
    {
        public static Dictionary<string, Typeface> fontMap = new Dictionary<string, Typeface>();

        public static Typeface GetFont(Context context, string fontName)
        {
            if (fontMap.ContainsKey(fontName))
            {
                return fontMap[fontName];
            }

            // On a miss the typeface is created from assets. The cache is keyed by the exact
            // fontName string.
            Typeface font = Typeface.CreateFromAsset(context.Assets, fontName);

            fontMap.Add(fontName, font);

            return font;
        }
    }
}
