/*
 * Hosts a two-step contribution flow in one child container: the form is shown first, and when it
 * raises its completion event the confirmation replaces it. OnCreate must set up the form before
 * the view is built or listeners are registered, because both use that field directly. On save,
 * the form is written to the bundle only while it is still attached, so the step on screen decides
 * what a later restore can find.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using App.Core;
using App.Core.Debug;
using App.Core.ViewModel;

namespace App.Fragments
{
    public class ContributeFragment : BaseFragment
    {
        private const string FORM_FRAGMENT_KEY = "fragment_form";

        private ContributeFormFragment _formFragment;

        private ContributeConfirmationFragment _confirmationFragment;

        protected override int LayoutResource
        {
            get { return Resource.Layout.fragment_contribute; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The confirmation is never restored from saved state. A new instance is made on every
            // create, so it carries nothing over.
            _confirmationFragment = new ContributeConfirmationFragment();

            if (savedInstanceState == null)
            {
                _formFragment = new ContributeFormFragment();
            }
            else
            {
                // No form was saved once the confirmation had replaced it; a new form is shown then.
                _formFragment = (ContributeFormFragment) ChildFragmentManager.GetFragment(savedInstanceState, ContributeFragment.FORM_FRAGMENT_KEY) ?? new ContributeFormFragment();
            }
        }

        /// <summary>
        /// Saves a reference to the form child so OnCreate can look it up again under
        /// FORM_FRAGMENT_KEY, while the form is still in the child manager.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // PutFragment needs a fragment that this child manager currently holds. Once
            // DisplayConfirmation has swapped the form out, the form is no longer added, and it is
            // skipped here.
            if (_formFragment.IsAdded)
            {
                ChildFragmentManager.PutFragment(outState, ContributeFragment.FORM_FRAGMENT_KEY, _formFragment);
            }
        }

        //Analytics
        public override void OnResume()
        {
            base.OnResume();
            AnalyticsHelper.Instance.SendView("Contribute");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            try
            {
                // Replace removes whatever child is in the container, so the form ends up as the
                // only child there. Commit can throw, for example once state has been saved. The
                // failure is logged, and the view is still returned without the form.
                var transaction = ChildFragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.activity_base_container, _formFragment);
                transaction.Commit();
            }
            catch (Exception exception)
            {
                Log.Report(exception);
            }

            return view;
        }

        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();
            // Every add here is paired with the removal below. Adding twice without removing would
            // make one completion run DisplayConfirmation twice.
            _formFragment.FormSuccessfullyCompleted += FormSuccessfullyCompleted;
        }

        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();
            _formFragment.FormSuccessfullyCompleted -= FormSuccessfullyCompleted;
        }

        private void DisplayConfirmation()
        {
            try
            {
                var transaction = ChildFragmentManager.BeginTransaction();
                // Once this swap runs, the form is detached from the child manager, which is why
                // OnSaveInstanceState no longer saves it.
                transaction.Replace(Resource.Id.activity_base_container, _confirmationFragment);
                transaction.Commit();
            }
            catch (Exception exception)
            {
                Log.Report(exception);
            }
        }

        private void FormSuccessfullyCompleted(object sender, EventArgs e)
        {
            DisplayConfirmation();
        }
    }
}
