// Stand-in for Android.Views.InputMethods: the soft keyboard, which the stand-in screen does not have.
namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Search = 3
	}

	public enum HideSoftInputFlags
	{
		None = 0
	}

	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow (Java.Lang.Object windowToken, HideSoftInputFlags flags) { return false; }
	}
}
