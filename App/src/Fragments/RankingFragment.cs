/*
 * Shows a ranking list for a RankingViewModel, with three filter buttons and an invite-friends
 * button. NewInstance saves the view model in the shared FragmentCache under a fixed key, and the
 * parameterless constructor reads it back, so the parameter must be saved before the fragment is
 * constructed. OnCreateView looks up and localizes the views, then InitBaseStyles colours them and
 * captures the normal and highlighted button drawables that UpdateFilter and ClearFilter swap
 * between. View-model property changes are sent to UpdateIsBusy, UpdateRanking or UpdateFilter,
 * and each filter click sets Filter and reloads.
 */
using System;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Adapters;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;
using GalaSoft.MvvmLight.Command;
using Ixsavik.Threading;
using App.Activities;
using App.Views;

namespace App.Fragments
{
    public class RankingFragment : BaseFragment
    {
        //fields for View Manipulation
        private RelativeLayout _view;
        private ListView _listView;
        private ProgressBar _progressBar;
        private BaseTextView _filterBy;
        private NormalButton _allButtonFilter;
        private NormalButton _socialButtonFilter;
        private NormalButton _nationalityButtonFilter;
        private LinearLayout _inviteFacebookFriendsLayout;
        private NormalButton _inviteFacebookFriends;
        /// <summary>
        /// Both are taken from the All button in InitBaseStyles after its colours are set, and are
        /// copied onto the three filter buttons to mark which one is selected.
        /// </summary>
        private Android.Graphics.Drawables.LayerDrawable _normalBackground, _highlightedBackground;

        public RankingViewModel RankingViewModel
        {
            // Casts the shared base field, so this gives null if the field holds another view
            // model type; the update methods check for that.
            get { return _viewModelBase as RankingViewModel; }
        }

        public static RankingFragment NewInstance(ViewModelBase viewModel)
        {
            // The view model travels through the shared cache rather than the Bundle, so the
            // Bundle stays empty and the constructor can fetch the view model under the same key.
            FragmentCache.Instance.SaveFragmentParameter("RankingViewModel", viewModel);
          
            return new RankingFragment { Arguments = new Bundle() };

        }

        public RankingFragment()
        {
            // If nothing of type RankingViewModel is stored under the key, construction fails with
            // FragmentsViewModelException.
            _viewModelBase = FragmentCache.Instance.GetFragmentParameter("RankingViewModel") as RankingViewModel;
            if (_viewModelBase == null)
            {
                throw new FragmentsViewModelException(typeof(RankingFragment).Name);
            }
            // In Individual mode the colour schema comes from the ranked model; any other mode
            // uses a fixed schema built from Color10 and Color5.
            _baseStyles = RankingViewModel.Mode == RankingViewModel.RankingMode.Individual ? RankingViewModel.Model.GetSchema() : BaseStyles.GetSchema(ColorName.Color10, ColorName.Color5);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            //Get View
            var view = base.OnCreateView(inflater, container, savedInstanceState);
      
            //Get References
            _view = view.FindViewById<RelativeLayout>(Resource.Id.main);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
            _listView = view.FindViewById<ListView>(Resource.Id.listView);
            //Remove separator
            _listView.Divider = null;

            _filterBy = view.FindViewById<BaseTextView>(Resource.Id.textViewFilterBy);
            _filterBy.Text = TogetherStrings.Localize("RankingFilterTitle");

            _allButtonFilter = view.FindViewById<NormalButton>(Resource.Id.buttonFilterAll);
            _allButtonFilter.Text = TogetherStrings.Localize("RankingFilterButtonAll");

            _socialButtonFilter = view.FindViewById<NormalButton>(Resource.Id.buttonFilterFacebookFriends);
            _socialButtonFilter.Text = TogetherStrings.Localize("RankingFilterButtonFacebook");

            _nationalityButtonFilter = view.FindViewById<NormalButton>(Resource.Id.buttonFilterMyNationality);
            _nationalityButtonFilter.Text = TogetherStrings.Localize("RankingFilterButtonMyNationality");

            _inviteFacebookFriendsLayout = view.FindViewById<LinearLayout>(Resource.Id.ranking_invite_friends);

            _inviteFacebookFriends = view.FindViewById<NormalButton>(Resource.Id.battle_fb_invite_friends_button);
            _inviteFacebookFriends.Text = TogetherStrings.Localize("BattleFacebookViewInviteFriendsButton");

            // This must come after the lookups above, because InitBaseStyles dereferences the
            // fields just assigned.
            InitBaseStyles();
            return view;
        }

        public override void InitBaseStyles()
        {
            // With no schema nothing is coloured, and the two background fields stay unset for
            // ClearFilter and UpdateFilter.
            if (_baseStyles == null)
                return;
            
            base.InitBaseStyles();
            _view.SetBackgroundColor(_baseStyles.ColorBackgroundLayer.GetValue());

            _filterBy.SetTextColor(_baseStyles.ColorText.GetValue());

            _allButtonFilter.SetColors(_baseStyles);
            _socialButtonFilter.SetColors(_baseStyles);
            _nationalityButtonFilter.SetColors(_baseStyles);
           
            _inviteFacebookFriends.SetColors(_baseStyles);

            // The buttons are coloured first, so the drawables read here reflect the current
            // schema.
            _normalBackground = _allButtonFilter.NormalBackground;
            _highlightedBackground = _allButtonFilter.HighlightedBackground;

        }


        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();
            // Each handler added here is removed in UnRegisterUIEventListeners; the two lists must
            // stay in step, or a handler could stay attached.
            _allButtonFilter.Click += _allButtonFilter_Click;
            _socialButtonFilter.Click += _socialButtonFilter_Click;
            _nationalityButtonFilter.Click += _nationalityButtonFilter_Click;
            _inviteFacebookFriends.Click += _inviteFacebookFriends_Click;
        }


        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();
            _allButtonFilter.Click -= _allButtonFilter_Click;
            _socialButtonFilter.Click -= _socialButtonFilter_Click;
            _nationalityButtonFilter.Click -= _nationalityButtonFilter_Click;
            _inviteFacebookFriends.Click -= _inviteFacebookFriends_Click;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (RankingViewModel == null)
                return;
            
            //Analytics
            AnalyticsHelper.Instance.SendView("Ranking", RankingViewModel.Mode == RankingViewModel.RankingMode.Individual ? RankingViewModel.Model.Name : "Overall");

            //Retry connection if last time we failed somehow
            if (_viewModelBase != null)
            {
                // A pending retry takes precedence over a normal load. It runs once and is cleared
                // so the next resume loads normally, and the return skips LoadDataCommand.
                if (_viewModelBase.RetryCommand != null)
                {
                    _viewModelBase.RetryCommand.Execute(null);
                    _viewModelBase.RetryCommand = null;
                    return;
                }
                _viewModelBase.LoadDataCommand.Execute(null);
            }
        }


        protected override void HandleViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);
            // Each named property refreshes only its own part of the view; any other name is left
            // to the base handler.
            if (e.PropertyName == "IsBusy")
                UpdateIsBusy();
            else if (e.PropertyName == "Ranking")
                UpdateRanking();
            else if (e.PropertyName == "Filter")
                UpdateFilter();
        }

        protected override void ViewModelToView()
        {
            if (RankingViewModel == null)
                return;

            (Activity as BaseActivity).ActionBarTitle = RankingViewModel.Mode == RankingViewModel.RankingMode.Individual ? RankingViewModel.Model.Name : TogetherStrings.Localize("RankingTopicsOverallItemTitle");

            UpdateIsBusy();
            UpdateRanking();
            UpdateFilter();
        }

        public override void ShowErrorMessage(App.Core.Model.StatusMessage message)
        {
            if (ErrorView == null)
                return;

            // Converts 120 dp to pixels for the screen density, so at a density of 2.0 this gives
            // 240 px; that value becomes the error view's top margin.
            var px = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 120, Activity.Resources.DisplayMetrics);
            var layoutParams = ErrorView.LayoutParameters as RelativeLayout.LayoutParams;
            layoutParams.SetMargins(0, px, 0, 0);

            base.ShowErrorMessage(message);
        }

        private void UpdateIsBusy()
        {
            if (RankingViewModel == null)
                return;
            
            _progressBar.Visibility = RankingViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateRanking()
        {
            if (RankingViewModel == null)
                return;
            
            // A new adapter is built on every change, from both TopRanks and Ranking plus the
            // current styles.
            _listView.Adapter = new RanksAdapter(Activity, RankingViewModel.TopRanks, RankingViewModel.Ranking, _baseStyles);
        }

        private void UpdateFilter()
        {
            if (RankingViewModel == null)
                return;
            
            //SwitchButtons
            ClearFilter();
            
            switch (RankingViewModel.Filter)
            {
                case RankingViewModel.FilterTypes.All:
                    _allButtonFilter.Background = _highlightedBackground;
                    // Both the shown background and the button's stored NormalBackground are set
                    // to the highlight, not only the one currently displayed.
                    _allButtonFilter.NormalBackground = _highlightedBackground;
                    break;
                case RankingViewModel.FilterTypes.Social:
                    _socialButtonFilter.Background = _highlightedBackground;
                    _socialButtonFilter.NormalBackground = _highlightedBackground;
                    // The invite layout is visible only while the Social filter is selected.
                    _inviteFacebookFriendsLayout.Visibility = ViewStates.Visible;
                    break;
                case RankingViewModel.FilterTypes.Nationality:
                    _nationalityButtonFilter.Background = _highlightedBackground;
                    _nationalityButtonFilter.NormalBackground = _highlightedBackground;
                    break;
            }
        }

        private void ClearFilter()
        {
            _socialButtonFilter.NormalBackground = _normalBackground ;
            _socialButtonFilter.Background = _normalBackground;
            _allButtonFilter.NormalBackground = _normalBackground;
            _allButtonFilter.Background = _normalBackground;
            _nationalityButtonFilter.NormalBackground = _normalBackground;
            _nationalityButtonFilter.Background = _normalBackground;
            _inviteFacebookFriendsLayout.Visibility = ViewStates.Gone;
        }

        private void _nationalityButtonFilter_Click(object sender, EventArgs e)
        {
            // Filter is set before the load runs, so the load sees the new value. The same order
            // applies in the other two filter handlers.
            RankingViewModel.Filter = RankingViewModel.FilterTypes.Nationality;
            RankingViewModel.LoadDataCommand.Execute(null);
        }

        private void _allButtonFilter_Click(object sender, EventArgs e)
        {
            RankingViewModel.Filter = RankingViewModel.FilterTypes.All;
            RankingViewModel.LoadDataCommand.Execute(null);
        }

        private void _socialButtonFilter_Click(object sender, EventArgs e)
        {
            RankingViewModel.Filter = RankingViewModel.FilterTypes.Social;
            RankingViewModel.LoadDataCommand.Execute(null);
        }

        private void _inviteFacebookFriends_Click(object sender, System.EventArgs e)
        {
            // Delegates to the inherited HandleButtonInviteFriends.
            HandleButtonInviteFriends();
        }

        protected override void HandleErrorButtonCancel()
        {
            // Cancelling the error closes the whole host activity rather than only this fragment.
            Activity.Finish();
        }

        protected override int LayoutResource
        {
            // The layout must contain every id looked up in OnCreateView.
            get { return Resource.Layout.ranking; }
        }
    }
}
