/*
 * A primary-styled button whose icon sits either before its text or above it, chosen when it is
 * built. SetupContent applies padding for that position, then colors, the icon and the label.
 */
using System;
using Android.Content;
using Android.Support.V4.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;
using App.Core.Styles;

namespace App.Views
{
	public class FurtherInfoButton : NormalButton
	{
		public enum FurtherInfoButtonDrawablePosition { Start, Top }
		protected const int VERTICAL_MARGIN = 10;
		protected const int LEADING_MARGIN_WITH_DRAWABLE = 15;
		protected const int TOP_MARGIN_WITH_DRAWABLE = 17;
		protected FurtherInfoButtonDrawablePosition _drawablePosition;



		public FurtherInfoButton(Context context, FurtherInfoButtonDrawablePosition drawablePosition) : base(context, NormalButton.Type.Primary)
		{
			Initialize (drawablePosition);
		}

		public FurtherInfoButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize ();
		}

		public FurtherInfoButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize ();
		}

		/// <summary>
		/// Buttons inflated from XML take the default Start position, since their constructors pass
		/// none.
		/// </summary>
		protected void Initialize(FurtherInfoButtonDrawablePosition drawablePosition  = FurtherInfoButtonDrawablePosition.Start)
		{
			_drawablePosition = drawablePosition;
		}

		public void SetupContent(BaseStyles styles, string label, Drawable icon)
		{
			DefinePaddings ();
			SetColors (styles);
			SetDrawable (icon);

			Text = label;
		}

		/// <summary>
		/// The relative compound drawable setter resolves "start" by layout direction, so a start
		/// icon moves to the right in right-to-left layouts on its own.
		/// </summary>
		public void SetDrawable(Drawable drawable)
		{
			if (_drawablePosition == FurtherInfoButtonDrawablePosition.Start) {
				SetCompoundDrawablesRelativeWithIntrinsicBounds (drawable, null, null, null);
			} else {
				SetCompoundDrawablesRelativeWithIntrinsicBounds (null, drawable, null, null);
			}
		}

		/// <summary>
		/// SetPadding takes absolute left, top, right and bottom values, so the leading padding has
		/// to be moved by hand. In right-to-left languages 15dp goes on the right, otherwise on the
		/// left, with 10dp top and bottom. Top placement uses 17dp above and 10dp below.
		/// </summary>
		protected void DefinePaddings ()
		{
			// for languages displayed from right to left, the image is displayed on the right side
			if (_drawablePosition == FurtherInfoButtonDrawablePosition.Start) {
				if (LocalizationHelper.IsRTL ()) {
					SetPadding (0, GetPxSizeForDp (VERTICAL_MARGIN), GetPxSizeForDp (LEADING_MARGIN_WITH_DRAWABLE), GetPxSizeForDp (VERTICAL_MARGIN));
				} else {
					SetPadding (GetPxSizeForDp (LEADING_MARGIN_WITH_DRAWABLE), GetPxSizeForDp (VERTICAL_MARGIN), 0 , GetPxSizeForDp (VERTICAL_MARGIN));
				}
			} else {
				SetPadding (0, GetPxSizeForDp (TOP_MARGIN_WITH_DRAWABLE), 0, GetPxSizeForDp (VERTICAL_MARGIN));
			}
		}

		private int GetPxSizeForDp (int dpSize) 
		{
			float scale = Resources.DisplayMetrics.Density;
			// Uses the screen density and rounds to nearest, e.g. 15dp at 2.5 gives 37.5 + 0.5 = 38px.
			return (int) (dpSize * scale + 0.5f);
		}
	}
}
