namespace App.Views
{
	public static class ColorExtensions
	{
		/// <summary>
		/// The platform colour for a scheme colour, fully opaque.
		/// </summary>
		public static Android.Graphics.Color GetValue(this App.Core.Styles.Color color)
		{
			return new Android.Graphics.Color(color.R, color.G, color.B);
		}
	}
}
