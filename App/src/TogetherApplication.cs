/*
 * Registers the Android application class, which on startup sets up main-thread dispatching and
 * then initializes the app controller.
 */
namespace App
{
	using System;
	using Android.Content;
	using Android.Runtime;
	using Ixsavik.Threading;
	using Views;
	using Core;

	[Android.App.Application(Name = "ch.selrora.android." + nameof(TogetherApplication))]
	class TogetherApplication : Android.App.Application
	{

		public TogetherApplication(IntPtr handle, JniHandleOwnership ownerShip) : base(handle, ownerShip)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();
			// This runs before the controller's Init, so the dispatcher owner already exists while
			// Init runs.
			MainThreadHelper.Dispatcher.Owner = new Android.OS.Handler(MainLooper);
			AppController.Instance.Init(ApplicationContext);
		}
	}
}
