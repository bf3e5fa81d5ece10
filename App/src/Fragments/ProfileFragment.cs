/*
 * Shows the signed-in user's profile as a username header, four caption and value boxes and an
 * email line, all read from a ProfileViewModel. OnResume reloads the data each time the fragment
 * comes to the foreground. Both ViewModelToView and a CurrentUser property change copy the view
 * model's overview strings into the text views through UpdateUser. OnStart sizes the username and
 * email containers from the screen width, and the edit button runs ShowProfileEditingCommand.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Core;
using System.ComponentModel;
using Android.App;
using App.Core.ViewModel;
using App.Core.Styles;
using App.Helpers;
using App.Views;

namespace App.Fragments
{

    public class ProfileFragment : BaseFragment
    {
        int _screenWidth;
        int _screenHeight;

        LinearLayout _usernameContainer;

        RelativeLayout _emailContainer;

        BaseTextView _usernameValue;

        BaseTextView _ageTitle;
        BaseTextView _ageValue;

        BaseTextView _languageTitle;
        BaseTextView _languageValue;

        BaseTextView _nationalityTitle;
        BaseTextView _nationalityValue;

        BaseTextView _zipTitle;
        BaseTextView _zipValue;

        BaseTextView _emailTitle;
        BaseTextView _emailValue;

        BaseButton _editButton;

        #region Getters & Setters
        public ProfileViewModel ProfileViewModel
        {
            get
            {
                return _viewModelBase as ProfileViewModel;
            }
        }

        protected override int LayoutResource => Resource.Layout.profile;
        #endregion

        /// <summary>
        /// Each instance creates its own ProfileViewModel and picks the yellow and blue style
        /// schema.
        /// </summary>
        public ProfileFragment()
        {
            _viewModelBase = new ProfileViewModel();
            _baseStyles = BaseStyles.GetSchema(ColorName.Yellow, ColorName.Blue);
        }

        #region LifeCycle

        /// <summary>
        /// Runs after OnCreateView has looked up the containers. Both get a height of half the
        /// screen width in pixels, so a 1080 px wide screen gives 540 px, and integer division
        /// drops the half pixel on odd widths.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            DisplayMetrics metrics = Resources.DisplayMetrics;
            _screenWidth = metrics.WidthPixels;
            _screenHeight = metrics.HeightPixels;

            _usernameContainer.LayoutParameters.Height = _screenWidth / 2;
            _emailContainer.LayoutParameters.Height = _screenWidth / 2;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            _usernameContainer = view.FindViewById<LinearLayout>(Resource.Id.usernameContainer);
            _emailContainer = view.FindViewById<RelativeLayout>(Resource.Id.emailContainer);

            _usernameValue = view.FindViewById<BaseTextView>(Resource.Id.usernameValue);
 
            _ageTitle = view.FindViewById<BaseTextView>(Resource.Id.ageTitle);
            _ageValue = view.FindViewById<BaseTextView>(Resource.Id.ageValue);

            _languageTitle = view.FindViewById<BaseTextView>(Resource.Id.languageTitle);
            _languageValue = view.FindViewById<BaseTextView>(Resource.Id.languageValue);

            _nationalityTitle = view.FindViewById<BaseTextView>(Resource.Id.nationalityTitle);
            _nationalityValue = view.FindViewById<BaseTextView>(Resource.Id.nationalityValue);

            _zipTitle = view.FindViewById<BaseTextView>(Resource.Id.zipTitle);
            _zipValue = view.FindViewById<BaseTextView>(Resource.Id.zipValue);

            _emailTitle = view.FindViewById<BaseTextView>(Resource.Id.emailTitle);
            _emailValue = view.FindViewById<BaseTextView>(Resource.Id.emailValue);

            _editButton = view.FindViewById<BaseButton>(Resource.Id.profileEditButton);
            _editButton.Text = TogetherStrings.Localize("ProfileButtonEdit");

            InitBaseStyles();

            return view;
        }
        #endregion

        #region MVVM
        /// <summary>
        /// The edit button's click is the only subscription, and UnRegisterUIEventListeners removes
        /// that same handler.
        /// </summary>
        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();
            _editButton.Click += _editButton_Click;

        }

        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();
            _editButton.Click -= _editButton_Click;
        }

        /// <summary>
        /// Sends a "Profile" analytics view and runs LoadDataCommand on every resume, not only the
        /// first, so returning to this screen reloads the data.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            AnalyticsHelper.Instance.SendView("Profile", null, null);
            ProfileViewModel.LoadDataCommand.Execute(null);
        }

        void _editButton_Click(object sender, EventArgs e)
        {
            ProfileViewModel.ShowProfileEditingCommand.Execute(null);

        }
        protected override void ViewModelToView()
        {
            base.ViewModelToView();
            UpdateUser();
        }
        /// <summary>
        /// The views are named after age, language, nationality and zip, but they show whatever
        /// captions and contents the view model gives for boxes one to four, in that order.
        /// </summary>
        private void UpdateUser()
        {
            _usernameValue.Text = ProfileViewModel.OverviewUsername;
            _ageTitle.Text = ProfileViewModel.OverviewBoxOneCaption;
            _ageValue.Text = ProfileViewModel.OverviewBoxOneContent;
            _languageTitle.Text = ProfileViewModel.OverviewBoxTwoCaption;
            _languageValue.Text = ProfileViewModel.OverviewBoxTwoContent;
            _nationalityTitle.Text = ProfileViewModel.OverviewBoxThreeCaption;
            _nationalityValue.Text = ProfileViewModel.OverviewBoxThreeContent;
            _zipTitle.Text = ProfileViewModel.OverviewBoxFourCaption;
            _zipValue.Text = ProfileViewModel.OverviewBoxFourContent;
            _emailTitle.Text = ProfileViewModel.OverviewEmailCaption;
            _emailValue.Text = ProfileViewModel.OverviewEmail;
            // When an email is present, the value gets 20 sp text and the bold font from
            // FontCache; otherwise the layout's own styling remains.
            if (ProfileViewModel.HasEmail)
            {
                _emailValue.SetTextSize(ComplexUnitType.Sp, 20);
                _emailValue.SetTypeface(FontCache.GetFont(Activity, "fonts/boing_bold.ttf"), TypefaceStyle.Normal);
            }

        }

        /// <summary>
        /// Only a CurrentUser change refreshes the text; every other property name is left to the
        /// base handler.
        /// </summary>
        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);
            if (e.PropertyName == "CurrentUser")
            {
                UpdateUser();
            }
        }

        #endregion

    }
}
