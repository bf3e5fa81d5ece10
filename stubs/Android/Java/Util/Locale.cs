// Stand-in for Java.Util.Locale: the machine's culture, written like Java's "en_US".
using System.Globalization;

namespace Java.Util
{
	public class Locale
	{
		readonly string _name;

		public Locale (string name)
		{
			_name = name;
		}

		public static Locale Default {
			get { return new Locale (CultureInfo.CurrentCulture.Name.Replace ("-", "_")); }
		}

		public override string ToString ()
		{
			return _name;
		}
	}
}
