using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using App.Core.Styles;
using App.Core.ViewModel;

namespace App.Views
{
	/// <summary>
	/// Rounded button in the scheme's button colours: Primary uses the main button colours,
	/// Secondary the tertiary ones. SetColors builds the normal and the highlighted background.
	/// </summary>
	public class NormalButton : Button
	{
		public enum Type { Primary, Secondary }

		readonly Type _type;

		public NormalButton(Context context) : this(context, Type.Primary)
		{
		}

		public NormalButton(Context context, Type type) : base(context)
		{
			_type = type;
		}

		public NormalButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public NormalButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public LayerDrawable NormalBackground { get; set; }

		public LayerDrawable HighlightedBackground { get; private set; }

		/// <summary>
		/// The player a list row's button acts on.
		/// </summary>
		public BattlePlayerViewModel BattlePlayerEventParam { get; set; }

		public void SetColors(BaseStyles styles)
		{
			bool primary = _type == Type.Primary;
			NormalBackground = CreateBackground(Context, (primary ? styles.ColorButtonBackground : styles.ColorTertiaryButtonBackground).GetValue(), styles);
			HighlightedBackground = CreateBackground(Context, (primary ? styles.ColorButtonBackgroundActive : styles.ColorTertiaryButtonBackgroundActive).GetValue(), styles);
			Background = NormalBackground;
			SetTextColor((primary ? styles.ColorButtonText : styles.ColorTertiaryButtonText).GetValue());
		}

		public bool IsButtonDarkText(BaseStyles styles)
		{
			return _type == Type.Primary ? styles.IsButtonDarkText() : styles.IsTertiaryButtonDarkText();
		}

		/// <summary>
		/// A rounded shape in one colour, with the scheme's button corner radius.
		/// </summary>
		internal static LayerDrawable CreateBackground(Context context, Android.Graphics.Color color, BaseStyles styles)
		{
			var shape = new GradientDrawable();
			shape.SetCornerRadius(TypedValue.ApplyDimension(ComplexUnitType.Dip, styles.RadiusButtonBorder, context.Resources.DisplayMetrics));
			shape.SetColor(color.ToArgb());
			return new LayerDrawable(new Drawable[] { shape });
		}
	}
}
