// Stand-in for Android.Resource: the platform's own resource ids (the toolbar's up button, the content frame, dialog parts).
namespace Android
{
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Home = 16908332;
			public const int Content = 16908290;
			public const int Title = 16908310;
			public const int Message = 16908299;
			public const int List = 16908298;
			public const int Button1 = 16908313;
			public const int Button2 = 16908314;
		}
	}
}
