// Stand-in for Android.App.Application: the app's process-wide context.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	public class Application : Context
	{
		static Context _context;

		public Application ()
		{
			_context = this;
		}

		public Application (IntPtr javaReference, JniHandleOwnership transfer) : this ()
		{
		}

		/// <summary>The running application, or a plain context where none was created (rule tests).</summary>
		public static Context Context {
			get { return _context ?? (_context = new Context ()); }
		}

		public override Context ApplicationContext { get { return this; } }

		public virtual void OnCreate ()
		{
		}
	}
}
