using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.Res;

namespace App.Views
{
	/**
    Interface to test whether a text size fits.
 */
	public interface ISizeTester
	{
		/**
         * Tests if the suggestedSize fits in the given availableSpace.
         *
         * @param suggestedSize size of text to be tested
         * @param availableSpace available space in which text must fit
         * @return reason of result
         */
		int OnTestSize(int suggestedSize, RectF availableSpace);
	}
}
