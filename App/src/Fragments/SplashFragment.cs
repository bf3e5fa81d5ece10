/*
 * Splash-screen fragment that creates its own SplashViewModel and starts its load on a thread-pool
 * thread on each resume. When the view model reports IsReady, it asks the host SplashActivity to
 * launch the home activity; until then, the progress bar follows IsBusy. Cancelling an error also
 * goes to home, so the host activity must be a SplashActivity.
 */
using System.ComponentModel;
using System.Threading;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Core.Styles;
using App.Core.ViewModel;
using Ixsavik.Threading;
using App.Activities;

namespace App.Fragments
{
    public class SplashFragment : BaseFragment
    {
        private View _view;
        private RelativeLayout _containerView;
        private ProgressBar _progressBar;

        private SplashViewModel SplashViewModel
        {
            get { return _viewModelBase as SplashViewModel; }
        }

        public SplashFragment()
        {
            _viewModelBase = new SplashViewModel();
            // Uses the current battle schema when one is set, and the home schema otherwise.
            _baseStyles = BaseStyles.CurrentBattleSchema ?? BaseStyles.GetHomeSchema();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            _containerView = _view.FindViewById<RelativeLayout>(Resource.Id.content_layout);
            _progressBar = _view.FindViewById<ProgressBar>(Resource.Id.progress_bar);

            InitBaseStyles();

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The load runs off the UI thread and starts again on every resume.
            ThreadPool.QueueUserWorkItem(o => SplashViewModel.LoadDataCommand.Execute(null));
        }

        protected override void ViewModelToView()
        {
            base.ViewModelToView();
            UpdateIsReady();
        }

        private void UpdateIsReady()
        {
            // Ready takes priority, so IsBusy only drives the progress bar while not ready. The
            // Activity check skips the launch when the fragment has no host activity.
            if (_viewModelBase.IsReady)
            {
                if (Activity != null)
                    ((SplashActivity) Activity).LaunchHomeActivity();
            }
            else UpdateIsBusy();
        }

        private void UpdateIsBusy()
        {
            _progressBar.Visibility = _viewModelBase.IsBusy ? ViewStates.Visible : ViewStates.Gone;
        }

        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);
            if (e.PropertyName == "IsReady")
                UpdateIsReady();
            else if (e.PropertyName == "IsBusy")
                UpdateIsBusy();
        }

        protected override void HandleErrorButtonCancel()
        {
            // Cancelling an error skips ahead to the home activity instead of closing.
            if(Activity != null)
                ((SplashActivity) Activity).LaunchHomeActivity();
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.splash; }
        }
    }
}
