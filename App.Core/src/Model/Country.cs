/*
 * Loads the country list for a language from a bundled JSON asset and returns it sorted for
 * display.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using GalaSoft.MvvmLight.Ioc;
using Ixsavik.Language;
using RestSharp;

namespace App.Core.Model
{
    public class Country
    {

        /// <summary>
        /// An empty or blank lang falls back to Locale's culture name; lang "fr" reads
        /// countries_fr.json. The Android Context comes from the SimpleIoc container, so it must be
        /// registered before this runs.
        /// </summary>
        public static Dictionary<string, string> GetList(string lang = "")
        {
			if (string.IsNullOrWhiteSpace (lang))
				lang = Locale.Instance.CultureInfo.Name;

            string file = "countries_";
            file += lang;
            file += ".json";

            string result = "";
			using (var reader = new StreamReader(SimpleIoc.Default.GetInstance<Context>().Assets.Open(file)))
            {
                result = reader.ReadToEnd();
            }

            // OrderByDescending on a bool puts true ahead of false, so key XX comes first, then
            // CH, then the rest by name. For {AT:Austria, CH:Switzerland, XX:Other} the order is
            // XX, CH, AT.
            return RestSharp.SimpleJson.DeserializeObject<Dictionary<string,string>>(result).OrderByDescending(o=>o.Key == "XX").ThenByDescending(o=>o.Key == "CH").ThenBy(x=>x.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }
}
