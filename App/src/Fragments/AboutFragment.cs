/*
 * Shows the about screen. The constructor creates an AboutViewModel, picks the home style schema
 * and reads the about configuration. OnCreateView fills the fixed contact, brand and version texts
 * as soon as the base layout is inflated. Each resume sends an analytics view and runs
 * LoadDataCommand. The view model's IsBusy, About and ErrorMessage changes then come back through
 * HandleViewModelPropertyChanged, which swaps spinner and scroll view, copies title and text, or
 * hands the message to the error view. Tapping the contact address opens a mailto intent built
 * from the same configured address.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Activities;
using App.Core;
using App.Core.Comm;
using App.Core.Config;
using App.Core.ViewModel;
using Ixsavik;
using System;
using System.ComponentModel;

namespace App.Fragments
{
    public class AboutFragment : BaseFragment
    {
        private ProgressBar _spinner;
        private ScrollView _scrollView;
        private Views.BaseTextView _descriptionTextView;
        private Views.BaseTextView _contactLabelTextView;
        private Views.BaseTextView _contactEmailTextView;
        private Views.BaseTextView _togetherBrandTextView;
        private Views.BaseTextView _appVersionTextView;

        /// <summary>
        /// Read once in the constructor; both the shown address and the mailto link in
        /// ContactEmailTextViewClicked come from it.
        /// </summary>
        protected IConfigAbout _config;

        /// <summary>
        /// Typed view of the base class's shared view model, which is the AboutViewModel set in the
        /// constructor.
        /// </summary>
        private AboutViewModel AboutViewModel
        {
            get
            {
                return _viewModelBase as AboutViewModel;
            }
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.AboutFragment; }
        }

        public AboutFragment() {
            // Assigned before OnCreate runs, so BaseFragment.OnCreate can subscribe to its
            // PropertyChanged.
            _viewModelBase = new AboutViewModel();
            _baseStyles = Core.Styles.BaseStyles.GetHomeSchema();
            _config = Config.Instance<IConfigAbout>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call inflates LayoutResource and looks up ErrorView; the lookups below
            // search the view it returns.
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            _spinner = view.FindViewById<ProgressBar>(Resource.Id.spinner);
            _scrollView = view.FindViewById<ScrollView>(Resource.Id.scrollView);
            _descriptionTextView = view.FindViewById<Views.BaseTextView>(Resource.Id.about_text);
            _contactLabelTextView = view.FindViewById<Views.BaseTextView>(Resource.Id.about_contact);
            _contactEmailTextView = view.FindViewById<Views.BaseTextView>(Resource.Id.contact_mail);
            _togetherBrandTextView = view.FindViewById<Views.BaseTextView>(Resource.Id.together_brand);
            _appVersionTextView = view.FindViewById<Views.BaseTextView>(Resource.Id.appversion_text);

            _contactLabelTextView.Text = TogetherStrings.Localize("AboutContactText");
            _contactEmailTextView.Text = _config.CaldezoContactEmail;
            _togetherBrandTextView.Text = TogetherStrings.Localize("AboutTogetherBrand");
            _appVersionTextView.Text = AboutViewModel.AppVersion;

            // Runs after the base lookup so ErrorView exists and its buttons get the home schema
            // colours.
            InitBaseStyles();

            return view;
        }

		public override void RegisterUIEventListeners ()
		{
			base.RegisterUIEventListeners ();

			// The base class calls this from OnResume and the matching removal from OnPause, so
			// the click handler is attached once per resumed period.
			_contactEmailTextView.Click += ContactEmailTextViewClicked;
		}

		public override void UnRegisterUIEventListeners ()
		{
			base.UnRegisterUIEventListeners ();

			_contactEmailTextView.Click -= ContactEmailTextViewClicked;
		}

        public override void OnResume()
        {
            base.OnResume();

			AnalyticsHelper.Instance.SendView ("About");

            // Runs after base.OnResume has activated the view model and attached listeners, so the
            // property changes caused by the load reach the views.
            AboutViewModel.LoadDataCommand.Execute(null);
        }

        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);

            if (e.PropertyName == "IsBusy")
            {
                UpdateIsBusy();
            }

            if (e.PropertyName.Equals("About"))
            {  
                UpdateAboutContent();
            }

            if (e.PropertyName == "ErrorMessage")
            {
                // Runs after the base class has already shown or hidden the error view, and copies
                // the current message into it, null included.
                ErrorView.ErrorMessage = AboutViewModel.ErrorMessage;
            }  
        }

        private void UpdateIsBusy()
        {
            // Exactly one of scroll view and spinner is visible at a time.
            if (AboutViewModel.IsBusy)
            {
                this._scrollView.Visibility = ViewStates.Gone;
                this._spinner.Visibility = ViewStates.Visible;
            }
            else
            {
                this._scrollView.Visibility = ViewStates.Visible;
                this._spinner.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Casts the hosting activity to AboutActivity, which throws InvalidCastException under any
        /// other host, and sets its action bar title from About.Title.
        /// </summary>
        private void UpdateAboutContent() {
            ((AboutActivity)Activity).ActionBarTitle = AboutViewModel.About.Title;

            this._descriptionTextView.Text = AboutViewModel.About.Text;
        }

        private void ContactEmailTextViewClicked(object sender, EventArgs e)
        {
            // Prefixes the configured address with the mailto scheme; ActionView with that data
            // lets the system choose a mail app.
            Android.Net.Uri mailUri = Android.Net.Uri.Parse("mailto:" + _config.CaldezoContactEmail);
            Intent mailIntent = new Intent(Intent.ActionView);
            mailIntent.SetData(mailUri);
            Activity.StartActivity(mailIntent);
        }
	}
}
