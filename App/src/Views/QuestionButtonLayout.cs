/*
 * Wraps one answer button as a table row cell. It inflates the answer choice layout, adds it as
 * its single child, sets margins and height from the button's place in the row, and binds the
 * button to its option and styles. All of this happens in the constructor, so the cell is ready
 * for a TableRow once built.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Core.Model;
using App.Core.Styles;
using Android.Util;

namespace App.Views
{
	public class QuestionButtonLayout: RelativeLayout
	{
  	  private Context _context;
  		public QuestionButton Button { get; set; }
  
  		public QuestionButtonLayout(Context context, int column, Option option, int buttonsPerRow, bool even, bool last, BaseStyles baseStyles) : base(context)
  		{
  			Initialize(context, column, option, buttonsPerRow, even, last, baseStyles);
  		}
  
  		private void Initialize(Context context, int column, Option option, int buttonsPerRow, bool even, bool last, BaseStyles baseStyles)
  		{
  			_context = context;
  			View view = (context.ApplicationContext.GetSystemService(Context.LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.items_answerChoice, null);
  			Button = view.FindViewById<QuestionButton>(Resource.Id.questionButton);
  			this.AddView(view);
  
  			// Each cell takes weight 1 in its column, so the cells of a row share its width
  			// equally.
  			this.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) { Column = column, Weight = 1 };
  
  			int outerMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, context.Resources.DisplayMetrics);
  			int middleMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, context.Resources.DisplayMetrics);
  			int buttonHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 60, context.Resources.DisplayMetrics);
  			RelativeLayout.LayoutParams viewLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
  			RelativeLayout.LayoutParams buttonLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
  			// With one button per row, the button gets 10dp on both sides at natural height.
  			// Otherwise height is 60dp and 5dp is left between neighbors. With two per row, the
  			// even cell gets 10dp left and 5dp right, and the other cell gets 5dp left and 10dp
  			// right.
  			if (buttonsPerRow == 1)
  			{
  				viewLayoutParams.LeftMargin = outerMargin;
  				viewLayoutParams.RightMargin = outerMargin;
  			}
  			else
  			{
  				viewLayoutParams.Height = buttonHeight;
  				buttonLayoutParams.Height = buttonHeight;
  				viewLayoutParams.LeftMargin = (even ? outerMargin : middleMargin);
  				viewLayoutParams.RightMargin = ((even && !last) ? middleMargin : outerMargin);
  			}
  			viewLayoutParams.TopMargin = outerMargin;
  			// A cell marked last gets 10dp of bottom padding.
  			if (last)
  			{
  				this.SetPadding(0, 0, 0, outerMargin);
  			}
  			Button.LayoutParameters = buttonLayoutParams;
  			view.LayoutParameters = viewLayoutParams;
  			Button.SetColors(baseStyles);
  			Button.Text = option.Name;
  			Button.Option = option;
  			// Only exactly two per row turns on refitting, with sizes of 17 and 13 multiplied by
  			// the scaled density (for example 34 and 26 at 2). Any other count uses a fixed size
  			// of 17.
  			if (buttonsPerRow == 2)
  			{
  				// HACK without this hack, text size will not adjust itself on portugal devices
  					Button.SetSingleLine();
  				Button.TextSize = 17 * context.Resources.DisplayMetrics.ScaledDensity;
  
  				Button.MinTextSize = 13 * context.Resources.DisplayMetrics.ScaledDensity;
  				Button.Refit = true;
  			}
  			else
  			{
  				Button.TextSize = 17;
  				Button.Refit = false;
  			}
  		}
	}
}
