/*
 * A home screen header that inflates its layout into itself. Given a user, it shows the main and
 * secondary logos for the user's language and a profile button icon that reflects membership
 * validation.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using App.Core.Model;

namespace App.Views
{
	public class HomeHeader : RelativeLayout
	{
		private ImageView _mainLogo;
		private ImageView _buLogo;
		private ImageButton _profileButton;

		public HomeHeader(Context context) : base(context)
		{
			Initialize();
		}

		public HomeHeader(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}
			
		public HomeHeader(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		private void Initialize()
		{
			Inflate(Context, Resource.Layout.home_header, this);
		}
			
		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			_mainLogo = FindViewById<ImageView>(Resource.Id.mainLogoImageView);
			_buLogo = FindViewById<ImageView>(Resource.Id.buLogoImageView);
			_profileButton = FindViewById<ImageButton>(Resource.Id.profileButton);
		}
			
		/// <summary>
		/// The user must not be null. Both logos are looked up from the same language string, and
		/// the profile icon is the validated image only when IsValidMember is true.
		/// </summary>
		public void SetUser(User user)
		{
			string lang = user.Language;
			int logoId = LocalizationHelper.GetLogoImageResourceId(lang);
			_mainLogo.SetImageResource(logoId);

			int buLogoId = LocalizationHelper.GetBUImageResourceId(lang);
			_buLogo.SetImageResource(buLogoId);

			if (user.IsValidMember) 
			{
				_profileButton.SetImageResource(Resource.Drawable.member_validated);
			} else {
				_profileButton.SetImageResource(Resource.Drawable.member_not_validated);
			}
		}
	}
}
