/*
 * Runs a three-step registration flow inside one parent fragment: account creation, optional
 * details, then an activation notice, each shown by replacing the child in fragmentContainer. The
 * parent creates all three children up front and, while resumed, listens to their view models'
 * events. AccountCreated stores the email and moves to the options step; OptionalInfosSaved either
 * finishes at once for Facebook users or shows the activation notice; FacebookLoggedIn finishes
 * immediately. Finishing means sending a RegistrationInfo with IsRegistered set through the
 * MvvmLight messenger, and the options step also sends a TabsInfo that disables tabs. Activity
 * results are passed on to the child fragments.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;

using GalaSoft.MvvmLight.Messaging;

using App.Core;
using App.Core.ViewModel;

namespace App.Fragments
{
    // -- parent
    public class CreateAccountMainFragment : Fragment
    {
        /// <summary>
        /// Email taken from the create-account view model, passed to the finished step before it is
        /// shown.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Children are created once in the constructor and reused; the event subscriptions in
        /// OnResume are made on these same instances.
        /// </summary>
        private CreateAccountFragment _createAccountFragment;
        private CreateAccountOptionsFragment _createAccountOptionsFragment;
        private CreateAccountFinishedFragment _createAccountFinished;

        public CreateAccountMainFragment()
        {
            _createAccountOptionsFragment = new CreateAccountOptionsFragment();
            _createAccountFragment = new CreateAccountFragment();
            _createAccountFinished = new CreateAccountFinishedFragment();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.CreateAccountMainFragment, container, false);

            // Each new view of the parent starts again at the first step.
            DisplayCreateAccount();

            return view;
        }

        public override void OnActivityResult(int requestCode, int resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            var fragments = this.ChildFragmentManager.Fragments;

            // Fragments can be null before any child transaction has run, and can hold a null
            // entry where a step was replaced.
            if (fragments != null)
            {
                foreach (Fragment fragment in fragments)
                {
                    if (fragment != null)
                    {
                        fragment.OnActivityResult(requestCode, resultCode, data);
                    }
                }
            }
        }

        private void DisplayCreateAccount()
        {
            AnalyticsHelper.Instance.SendView("Login", "Registration", "PartOne");
            
            FragmentTransaction transaction = this.ChildFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.fragmentContainer, _createAccountFragment);
            transaction.Commit();
        }

        private void DisplayCreateAccountOptions()
        {
            AnalyticsHelper.Instance.SendView("Login", "Registration", "PartTwo");

            // disable tabs in this stage
            TabsInfo info = new TabsInfo() { Enabled = false };
            Messenger.Default.Send(info);

            FragmentTransaction transaction = this.ChildFragmentManager.BeginTransaction();
            // The options and finished steps share this slide animation pair; the first step is
            // shown without one.
            transaction.SetCustomAnimations(Resource.Animation.slide_in_bottom, Resource.Animation.slide_in_top);
            transaction.Replace(Resource.Id.fragmentContainer, _createAccountOptionsFragment);
            transaction.Commit();
        }

        private void DisplayCreateAccountFinished()
        {
            AnalyticsHelper.Instance.SendView("Login", "Registration", "PartThree");

            // Set before the transaction so the child's OnCreateView formats its message with it.
            _createAccountFinished.Email = Email;

            FragmentTransaction transaction = this.ChildFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.slide_in_bottom, Resource.Animation.slide_in_top);
            transaction.Replace(Resource.Id.fragmentContainer, _createAccountFinished);
            transaction.Commit();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Subscribed only while resumed; OnPause removes the same handlers, so each is
            // attached once per resume.
            _createAccountFragment.CreateAccountViewModel.AccountCreated += _createAccountFragment_CreateAccountViewModel_AccountCreated;
            _createAccountFragment.CreateAccountViewModel.FacebookLoggedIn += _createAccountFragment_CreateAccountViewModel_FacebookLoggedIn;
            _createAccountOptionsFragment.CreateAccountViewModel.OptionalInfosSaved += _createAccountOptionsFragment_CreateAccountViewModel_OptionalInfosSaved;
        }

        public override void OnPause()
        {
            base.OnPause();

            _createAccountFragment.CreateAccountViewModel.AccountCreated -= _createAccountFragment_CreateAccountViewModel_AccountCreated;
            _createAccountFragment.CreateAccountViewModel.FacebookLoggedIn -= _createAccountFragment_CreateAccountViewModel_FacebookLoggedIn;
            _createAccountOptionsFragment.CreateAccountViewModel.OptionalInfosSaved -= _createAccountOptionsFragment_CreateAccountViewModel_OptionalInfosSaved;
        }

        void _createAccountFragment_CreateAccountViewModel_AccountCreated(object sender, EventArgs e)
        {
            // Read before switching steps so the finished step can show the address later.
            Email = _createAccountFragment.CreateAccountViewModel.AccountCreationInfoViewModel.Email;
            DisplayCreateAccountOptions();
        }

        void _createAccountFragment_CreateAccountViewModel_FacebookLoggedIn(object sender, EventArgs e)
        {
            RegistrationInfo info = new RegistrationInfo() { IsRegistered = true };
            Messenger.Default.Send(info);
        }

        void _createAccountOptionsFragment_CreateAccountViewModel_OptionalInfosSaved(object sender, EventArgs e)
        {
            // Facebook-enabled users skip the activation notice and finish registration directly.
            if (Core.Model.User.CurrentUser.IsFacebookEnabled)
            {
                RegistrationInfo info = new RegistrationInfo() { IsRegistered = true };
                Messenger.Default.Send(info);
            }
            else
            {
                DisplayCreateAccountFinished();
            }
        }
    }

    // -- child
    public class CreateAccountFinishedFragment : Fragment
    {
        /// <summary>
        /// Set by the parent before this fragment is shown and read once in OnCreateView.
        /// </summary>
        public string Email { get; set; }

        private Views.BaseTextView _title;
        private Views.BaseTextView _text1;
        private Views.BaseTextView _text2;
        private Button _playButton;

        public CreateAccountFinishedFragment()
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.CreateAccountFinishedFragment, container, false);

            _title = view.FindViewById<Views.BaseTextView>(Resource.Id.activate_account_title);
            _title.Text = TogetherStrings.Localize("RegistrationTitleActivate");

            _text1 = view.FindViewById<Views.BaseTextView>(Resource.Id.activate_account_text1);
            // The localized template receives the email as its first format argument.
            _text1.Text = string.Format(TogetherStrings.Localize("RegistrationMessage1Activate"), Email);

            _text2 = view.FindViewById<Views.BaseTextView>(Resource.Id.activate_account_text2);
            _text2.Text = TogetherStrings.Localize("RegistrationMessage2Activate");

            _playButton = view.FindViewById<Button>(Resource.Id.start_button);
            _playButton.Text = TogetherStrings.Localize("Ok");

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            _playButton.Click += HandlePlayButtonClick;
        }

        public override void OnPause()
        {
            base.OnPause();

            _playButton.Click -= HandlePlayButtonClick;
        }

        void HandlePlayButtonClick(object sender, EventArgs e)
        {
            // The OK button ends registration with the same message the parent sends when it
            // finishes directly.
            RegistrationInfo info = new RegistrationInfo() { IsRegistered = true };
            Messenger.Default.Send(info);
        }
    }
}
