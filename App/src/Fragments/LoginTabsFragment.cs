/*
 * Runs the sign-in screen as a tab host: LoginTabsFragment swaps a create-account page and a login
 * page into one container. LoginMainFragment steps through login, account options and a finished
 * page inside the login tab. The two talk only through the default MVVM Light messenger.
 * LoginMainFragment sends TabsInfo to lock the tab buttons and RegistrationInfo when sign-in is
 * done. LoginTabsFragment listens for those messages only between OnResume and OnPause, and closes
 * the flow when RegistrationInfo arrives. Activity results are passed down each child fragment
 * manager so nested pages receive them.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Activities;
using App.Core;
using App.Core.Model;
using App.Core.ViewModel;
using App.Core.Debug;
using App.Views;
using Android.Support.V4.App;
using Android.Graphics;

using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using Log = App.Core.Debug.Log;
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Helpers;
using System.Linq.Expressions;
using Android.Content.Res;
using Ixsavik.Threading;

namespace App.Fragments
{
	/// <summary>
	/// Message sent when sign-in or registration is done; its receiver closes the flow without
	/// reading IsRegistered.
	/// </summary>
	public class RegistrationInfo
	{
		public bool IsRegistered { get; set; }
	}

	/// <summary>
	/// Message asking the tab host to scroll its ScrollView to the top when NeedScroll is true.
	/// </summary>
	public class ScrollInfo
	{
		public bool NeedScroll { get; set; }
	}

	/// <summary>
	/// Message whose Enabled value false detaches the tab buttons' click handlers; a true value is
	/// ignored.
	/// </summary>
	public class TabsInfo
	{
		public bool Enabled { get; set; }
	}

	public class LoginTabsFragment : Android.Support.V4.App.Fragment
	{
		private ScrollView _scrollView;

		private LoginMainFragment _loginMainFragment;
		private CreateAccountMainFragment _createAccountMainFragment;
		private ProfileFragment _profileFragment;
		private BaseButton _registerButton;
		private BaseButton _loginButton;
		/// <summary>
		/// Page the tab host shows; the Display methods compare against it and skip a page that is
		/// already shown.
		/// </summary>
		private CurrentPage _currentPage;
		private enum CurrentPage : int {
			CREATE_ACCOUNT,
			LOGIN,
			PROFILE
		}

		/// <summary>
		/// The flag goes into Arguments, which Android keeps when it recreates the fragment, and
		/// FromProfilePage reads it back from there.
		/// </summary>
		static public LoginTabsFragment NewInstance(bool fromProfilePage)
		{
			var args = new Bundle();
			args.PutBoolean("fromProfilePage", fromProfilePage);

			LoginTabsFragment loginTabsFragment = new LoginTabsFragment();
			loginTabsFragment.Arguments = args;

			return loginTabsFragment;
		}

		public override void OnActivityResult (int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			// Hands the result to each child fragment so pages hosted in ChildFragmentManager see
			// results of activities they started; a null list means there are no children yet.
			var fragments = ChildFragmentManager.Fragments;

			if (fragments != null) 
			{
				foreach (var fragment in fragments) {
					fragment.OnActivityResult(requestCode, resultCode, data);
				}
			}
		}

		public bool FromProfilePage
		{
			// Needs the Arguments set by NewInstance; with the plain constructor Arguments is null
			// and this getter throws.
			get
			{
				return Arguments.GetBoolean("fromProfilePage");
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			View view = inflater.Inflate(Resource.Layout.RegistrationMain, container, false);

			_scrollView = view.FindViewById<ScrollView>(Resource.Id.scrollView);

			_registerButton = view.FindViewById<BaseButton>(Resource.Id.registration_register_button);
			_registerButton.Text = TogetherStrings.Localize("RegistrationTabCreateAccount");
			_loginButton = view.FindViewById<BaseButton>(Resource.Id.registration_login_button);
			_loginButton.Text = TogetherStrings.Localize("RegistrationTabLogin");

			// Child pages are created anew on each view creation, so a recreated view starts with
			// fresh pages.
			_createAccountMainFragment = new CreateAccountMainFragment();
			_loginMainFragment = new LoginMainFragment();
			_profileFragment = new ProfileFragment();

			// Set to LOGIN first because DisplayCreateAccount does nothing when the page is
			// already CREATE_ACCOUNT; this forces the first replace, so the create-account page
			// shows on open.
			_currentPage = CurrentPage.LOGIN;
			DisplayCreateAccount();

			return view;
		}

		public override void OnResume() 
		{
			base.OnResume();

			// These registrations are removed in OnPause, so messages are handled only while this
			// fragment is resumed.
			Messenger.Default.Register<RegistrationInfo>(this, HandleRegistrationInfo);
			Messenger.Default.Register<ScrollInfo>(this, HandleScrollInfo);
			Messenger.Default.Register<TabsInfo>(this, HandleTabsInfo);

			// Handlers are attached on each resume and detached in OnPause, keeping one
			// subscription per button; a TabsInfo lock therefore lasts until the next resume.
			_registerButton.Click += _registerButton_Click;
			_loginButton.Click += _loginButton_Click;
		}

		public override void OnPause()
		{
			base.OnPause();

			Messenger.Default.Unregister<RegistrationInfo>(this, HandleRegistrationInfo);
			Messenger.Default.Unregister<ScrollInfo>(this, HandleScrollInfo);
			Messenger.Default.Unregister<TabsInfo>(this, HandleTabsInfo);

			DeactivateTabs();
		}

		/// <summary>
		/// Removing a handler that is not attached does nothing in C#, so calling this from both
		/// HandleTabsInfo and OnPause leaves no extra subscriptions and raises no error.
		/// </summary>
		private void DeactivateTabs()
		{
			_registerButton.Click -= _registerButton_Click;
			_loginButton.Click -= _loginButton_Click;
		}

		private void DisplayCreateAccount()
		{
			// The current page and the button colours change only after Commit returns; if the
			// transaction throws, the exception is logged and the old state is kept.
			if (_currentPage != CurrentPage.CREATE_ACCOUNT)
			{
				try
				{
					FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
					transaction.Replace(Resource.Id.registration_main_fragment, _createAccountMainFragment);
					transaction.Commit();

					_currentPage = CurrentPage.CREATE_ACCOUNT;
					UpdateButtonState();
				}
				catch (Exception e)
				{
					Log.Report(e);
				}
			}
		}

		private void DisplayLogin()
		{
			if (_currentPage != CurrentPage.LOGIN)
			{
				try
				{
					FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
					transaction.Replace(Resource.Id.registration_main_fragment, _loginMainFragment);
					transaction.Commit();

					_currentPage = CurrentPage.LOGIN;
					UpdateButtonState();
				}
				catch (Exception e)
				{
					Log.Report(e);
				}
			}
		}

        private void DisplayProfile()
        {
			if (_currentPage != CurrentPage.PROFILE)
			{
				try
				{
					// Shows the profile in the profile_fragment container, not the tab container,
					// and skips UpdateButtonState, which has no PROFILE case. The cast expects a
					// BaseActivity host; an exception here is logged and the page stays unchanged.
					AnalyticsHelper.Instance.SendView("Profile");
					((BaseActivity)Activity).ActionBarTitle = TogetherStrings.Localize("ProfileTitle");

                    FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
					transaction.Replace(Resource.Id.profile_fragment, _profileFragment);
					transaction.Commit();

					_currentPage = CurrentPage.PROFILE;
				}
				catch (Exception e)
				{
					Log.Report(e);
				}
			}
        }

		private void _loginButton_Click(object sender, EventArgs e)
		{
			DisplayLogin();
		}

		private void _registerButton_Click (object sender, EventArgs e)
		{
			DisplayCreateAccount();
		}

		/// <summary>
		/// For CREATE_ACCOUNT the register tab gets the active gradient with white text, and login
		/// goes white with black text. For LOGIN the register tab takes the inactive gradient, and
		/// login turns blue with white text. PROFILE leaves both buttons as they are.
		/// </summary>
		private void UpdateButtonState ()
		{
			switch (_currentPage) 
			{
				case CurrentPage.CREATE_ACCOUNT:
					_registerButton.Background = Resources.GetDrawable (Resource.Drawable.button_flat_active_gradient);
					_registerButton.SetTextColor (Color.White);
					_loginButton.SetBackgroundColor (Resources.GetColor (Resource.Color.color_white));
					_loginButton.SetTextColor (Color.Black);
					break;

				case CurrentPage.LOGIN:
					_registerButton.Background = Resources.GetDrawable (Resource.Drawable.button_flat_inactive_gradient);
					_registerButton.SetTextColor (Color.Black);
					_loginButton.SetBackgroundColor (Resources.GetColor (Resource.Color.color_blue));
					_loginButton.SetTextColor (Color.White);
					break;
			}
		}

		private void HandleRegistrationInfo(RegistrationInfo info)
		{
			// Close goes through the main-thread dispatcher so it touches the activity and
			// fragment transactions on the UI thread, whatever thread sent the message.
			MainThreadHelper.Dispatcher.BeginInvoke(() => Close());
		}

        private void Close()
		{
            try
            {
                // A language change wins and restarts at the root activity, clearing the flag so
                // it is acted on once. Otherwise a flow opened from the profile shows the profile.
                // Failing both, the hosting activity is finished.
                if (AppController.Instance.LanguageHasChanged)
                {
                    AppController.Instance.ShowRootActivity(this.Activity);
                    AppController.Instance.LanguageHasChanged = false;
                }
                else if (FromProfilePage)
                {
                    DisplayProfile();
                }
                else if (Activity != null)
                {
                    Activity.Finish();
                }
            }
            catch (Exception e)
            {
                Log.Report(e);
            }
		}

		private void HandleScrollInfo(ScrollInfo info)
		{
			if (info.NeedScroll)
			{
                // _scrollView stays null until OnCreateView has run, hence the check.
                if (null != _scrollView)
				{
					_scrollView.FullScroll(FocusSearchDirection.Up);
				}
			}
		}

		private void HandleTabsInfo (TabsInfo info)
		{
			// Only disabling is handled; the tabs come back when OnResume reattaches the handlers.
			if (!info.Enabled) 
			{
				DeactivateTabs ();
			}
		}
	}


	/// <summary>
	/// Steps within the login tab: login, then account options, then a finished page, all in
	/// login_main_fragment. The child fragments are built once in the constructor, so their view
	/// models exist before OnResume subscribes to them.
	/// </summary>
	public class LoginMainFragment : Android.Support.V4.App.Fragment
	{
		public String Email { set; get; }

		private LoginFragment _loginFragment;
		private CreateAccountOptionsFragment _createAccountOptionsFragment;
		private CreateAccountFinishedFragment _createAccountFinished;

		public LoginMainFragment ()
		{
			_loginFragment = new LoginFragment ();
			_createAccountOptionsFragment = new CreateAccountOptionsFragment ();
			_createAccountFinished = new CreateAccountFinishedFragment ();
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.LoginMain, container, false);

			// Shows the login page each time the view is created, replacing whichever step was
			// shown before.
			DisplayLogin ();

			return view;
		}

		public override void OnActivityResult (int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			var fragments = ChildFragmentManager.Fragments;

			if (fragments != null) 
			{
				foreach (var fragment in fragments) {
					fragment.OnActivityResult(requestCode, resultCode, data);
				}
			}
		}

		private void DisplayLogin()
		{
			AnalyticsHelper.Instance.SendView("Login", "Login");

			FragmentTransaction transaction = ChildFragmentManager.BeginTransaction ();
			transaction.Replace (Resource.Id.login_main_fragment, _loginFragment);
			transaction.Commit ();
		}

		private void DisplayCreateAccountOptions()
		{
			AnalyticsHelper.Instance.SendView("Login", "Registration", "PartTwo");

			// Locks the tab buttons in the tab host so the user cannot leave the registration
			// steps by switching tabs.
			var tabsInfo = new TabsInfo {Enabled = false};
			Messenger.Default.Send (tabsInfo);

            FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.slide_in, Resource.Animation.slide_out);
			transaction.Replace(Resource.Id.login_main_fragment, _createAccountOptionsFragment);
			transaction.Commit();
		}

		private void DisplayCreateAccountFinished()
		{
			AnalyticsHelper.Instance.SendView("Login", "Registration", "PartThree");

			// Copies the current user's email into the finished page before it is shown.
			_createAccountFinished.Email = User.CurrentUser.Email;

			FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
			transaction.SetCustomAnimations(Resource.Animation.slide_in, Resource.Animation.slide_out);
			transaction.Replace(Resource.Id.login_main_fragment, _createAccountFinished);
			transaction.Commit();
		}

		public override void OnResume()
		{
			base.OnResume();

			// Subscriptions to the child view models' events are paired with OnPause, so
			// navigation reacts only while this page is resumed.
			_loginFragment.LoginViewModel.FacebookLoggedIn += _loginFragment_LoginViewModel_FacebookLoggedIn;
			_createAccountOptionsFragment.CreateAccountViewModel.OptionalInfosSaved += _createAccountOptionsFragment_CreateAccountViewModel_OptionalInfosSaved;
			_createAccountOptionsFragment.CreateAccountViewModel.AccountCreated += _createAccountOptionsFragment_CreateAccountViewModel_AccountCreated;
		}

		public override void OnPause()
		{
			base.OnPause();

			_loginFragment.LoginViewModel.FacebookLoggedIn -= _loginFragment_LoginViewModel_FacebookLoggedIn;
			_createAccountOptionsFragment.CreateAccountViewModel.OptionalInfosSaved -= _createAccountOptionsFragment_CreateAccountViewModel_OptionalInfosSaved;
			_createAccountOptionsFragment.CreateAccountViewModel.AccountCreated -= _createAccountOptionsFragment_CreateAccountViewModel_AccountCreated;
		}

        private void _createAccountOptionsFragment_CreateAccountViewModel_AccountCreated(object sender, EventArgs e)
        {
            DisplayCreateAccountOptions();
        }

		private void _loginFragment_LoginViewModel_FacebookLoggedIn (object sender, EventArgs e)
		{
			var registrationInfo = new RegistrationInfo {IsRegistered = true};
			Messenger.Default.Send(registrationInfo);
		}

		private void _createAccountOptionsFragment_CreateAccountViewModel_OptionalInfosSaved (object sender, EventArgs e)
		{
			// Facebook-enabled users end the flow at once through RegistrationInfo; others see the
			// finished page first.
			if (User.CurrentUser.IsFacebookEnabled)
			{
				var registrationInfo = new RegistrationInfo {IsRegistered = true};
				Messenger.Default.Send(registrationInfo);
			}
			else
			{
				DisplayCreateAccountFinished();
			}
		}
	}
}
