// Stand-in for Android.Util: display metrics of the stand-in screen, dimension units, and attribute sets.
namespace Android.Util
{
	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2
	}

	public interface IAttributeSet
	{
		int AttributeCount { get; }
		string GetAttributeValue (string namespaceUri, string attribute);
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// These are fixed values for a single screen, while Android fills them from the device's
		/// display.
		/// </summary>
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
		public float Density { get; set; } = 3;
		public float ScaledDensity { get; set; } = 3;
	}

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			return unit == ComplexUnitType.Dip ? value * metrics.Density : unit == ComplexUnitType.Sp ? value * metrics.ScaledDensity : value;
		}
	}
}
