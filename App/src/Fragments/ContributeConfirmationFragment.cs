/*
 * Shows a localized title, description and confirm button, styled with the home schema, and closes
 * its hosting activity when the button is tapped. Views are looked up and filled in OnCreateView,
 * while the click handler is attached and detached through the base class's register and
 * unregister hooks.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;

using App.Views;

namespace App.Fragments
{
    /// <summary>
    /// Confirmation screen with no view model. Its only action closes the hosting activity.
    /// </summary>
    public class ContributeConfirmationFragment : BaseFragment
    {
        private BaseTextView _titleTextView;
        private BaseTextView _descriptionTextView;

        private Button _confirmButton;

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.Fragment_ContributeConfirmation;
            }
        }

        public ContributeConfirmationFragment()
        {
            // Styles are chosen in the constructor so they are already set when InitBaseStyles
            // runs in OnCreateView.
            _baseStyles = Core.Styles.BaseStyles.GetHomeSchema();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            _titleTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeConfirmationTitleTextView);
            _titleTextView.Text = Core.TogetherStrings.Localize("ContributeConfirmationTitle");

            _descriptionTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeConfirmationDescriptionTextView);
            _descriptionTextView.Text = Core.TogetherStrings.Localize("ContributeConfirmationDescription");

            _confirmButton = (Button)view.FindViewById(Resource.Id.ContributeConfirmationConfirmButton);
            _confirmButton.Text = Core.TogetherStrings.Localize("ContributeConfirmationButtonTitle");

            InitBaseStyles();

            return view;
        }

        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();

            // This needs the button found in OnCreateView, so registration must come after the
            // view is created.
            _confirmButton.Click += ConfirmationButtonClicked;
        }

        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();

            // Removing the same method reference detaches it; without this, a later registration
            // would add a second handler and Finish would run twice per tap.
            _confirmButton.Click -= ConfirmationButtonClicked;
        }

        private void ConfirmationButtonClicked(object sender, EventArgs e)
        {
            // This finishes the whole hosting activity, not just this fragment, so the user
            // returns to the screen that launched it.
            Activity.Finish();
        }
    }
}
