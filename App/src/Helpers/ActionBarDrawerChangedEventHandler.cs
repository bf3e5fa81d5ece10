using System;
using Java.Lang;
using Android.Support.V4.App;
using Android.Content;

namespace App.Helpers
{
	/// <summary>
	/// Action bar drawer changed event handler.
	/// </summary>
	public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
