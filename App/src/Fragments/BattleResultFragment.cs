/*
 * Shows a finished battle's result from a BattleResultViewModel passed through FragmentCache under
 * the "BattleResultViewModel" key. The screen has buttons to play or challenge the opponent, share
 * the result, or go to battle home or home. OnResume loads data only when the view-model has no
 * Model yet. After that, IsReady, IsBusy and Model notifications show the scroll view, pick one of
 * two progress indicators, and fill in the result view and the buttons' visibility. Sharing
 * inflates a second copy of the result layout off screen, draws it into a bitmap sized from the
 * on-screen center layout, and passes it with the share message to ShareHelper.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Command;
using Ixsavik.Toolkit;
using System.ComponentModel;
using Android.Support.V4.App;
using App.Views;
using App.Activities;
using App.Core;
using Java.Lang;
using App.Core.ViewModel;
using System;
using Android.Util;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Facebook.Share;
using Xamarin.Facebook;
using Android.Graphics;

namespace App.Fragments
{
    public class BattleResultFragment : BaseFragment
    {
        /// <summary>
        /// Root scroll view. Its visibility follows IsReady, and UpdateIsBusy reads that visibility
        /// to choose a progress indicator.
        /// </summary>
        ScrollView _view;
        LinearLayout _centerLayout;
        BattleResultView _resultView;
        RelativeLayout _bottomLayout;
        NormalButton _challengeButton;
        NormalButton _shareButton;
        NormalButton _battleHomeButton;
        NormalButton _homeButton;
        View _line;
        /// <summary>
        /// Progress indicator used while the result view is Gone. _progressLayout is the overlay
        /// used once the view is visible.
        /// </summary>
        ProgressBar _progressBar;
        RelativeLayout _progressLayout;

        BattleResultViewModel BattleResultViewModel { get { return _viewModelBase as BattleResultViewModel; } }

        public static BattleResultFragment NewInstance(ViewModelBase viewModel)
        {
            // The view-model is stored before construction because the constructor reads it back
            // under the same key.
            FragmentCache.Instance.SaveFragmentParameter("BattleResultViewModel", viewModel);

            return new BattleResultFragment
            {
                Arguments = new Bundle()
            };
        }

        public BattleResultFragment()
        {
            // Throws when the cache has no BattleResultViewModel, so later members use it without
            // null checks.
            _viewModelBase = FragmentCache.Instance.GetFragmentParameter("BattleResultViewModel") as BattleResultViewModel;

            if (_viewModelBase == null)
            {
                throw new FragmentsViewModelException(typeof(BattleResultFragment).Name);
            }

            _baseStyles = BattleResultViewModel != null ? BattleResultViewModel.Styles : null;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _view = view.FindViewById<ScrollView>(Resource.Id.fragmentBattleResultView);
            _progressLayout = view.FindViewById<RelativeLayout>(Resource.Id.ProgressLayout);

            _centerLayout = view.FindViewById<LinearLayout>(Resource.Id.fragmentBattleResultCenterLayout);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            _resultView = view.FindViewById<BattleResultView>(Resource.Id.fragmentBattleResultBattleResultView);
            // The result view gets its styles and view-model before anything calls its
            // ViewModelToView.
            _resultView.BaseStyles = _baseStyles;
            _resultView.BattleResultViewModel = BattleResultViewModel;

            _bottomLayout = view.FindViewById<RelativeLayout>(Resource.Id.fragmentBattleResultBottomLayout);

            _challengeButton = view.FindViewById<NormalButton>(Resource.Id.fragmentBattleResultChallengeButton);
            // Initial label only. UpdateModel may switch it to the play text once the opponent is
            // known.
            _challengeButton.Text = TogetherStrings.Localize("BattleButtonChallenge");

            _shareButton = view.FindViewById<NormalButton>(Resource.Id.fragmentBattleResultShareButton);
            _shareButton.Text = TogetherStrings.Localize("QuizResultButtonShare");

            _battleHomeButton = view.FindViewById<NormalButton>(Resource.Id.fragmentBattleResultBattleHomeButton);
            _battleHomeButton.Text = TogetherStrings.Localize("BattleButtonToBattleHome");

            _homeButton = view.FindViewById<NormalButton>(Resource.Id.fragmentBattleResultHomeButton);
            _homeButton.Text = TogetherStrings.Localize("BattleButtonToHome");

            _line = view.FindViewById<View>(Resource.Id.fragmentBattleResultLine);

            // Runs after every lookup, because it colours all the buttons, the layouts and the
            // line.
            InitBaseStyles();

            return view;
        }

        public override void RegisterUIEventListeners()
        {
            _challengeButton.Click += HandleChallengeButtonClick;
            _battleHomeButton.Click += _battleHomeButton_Click;
            _shareButton.Click += _shareButton_Click;
            _homeButton.Click += _homeButton_Click;
        }

        public override void UnRegisterUIEventListeners()
        {
            _challengeButton.Click -= HandleChallengeButtonClick;
            _battleHomeButton.Click -= _battleHomeButton_Click;
            _shareButton.Click -= _shareButton_Click;
			_homeButton.Click -= _homeButton_Click;
        }

        public override void InitBaseStyles()
        {
            base.InitBaseStyles();
            _view.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
            _centerLayout.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());
            _bottomLayout.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
            _challengeButton.SetColors(_baseStyles);
            _battleHomeButton.SetColors(_baseStyles);
            _shareButton.SetColors(_baseStyles);
            _homeButton.SetColors(_baseStyles);
            _line.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());
        }

        public override void OnResume()
        {
            base.OnResume();

            AnalyticsHelper.Instance.SendView("Battle", "Result", "");

            // A view-model that already holds a Model is shown as it is, with no reload.
            if (BattleResultViewModel.Model == null)
            {
                BattleResultViewModel.LoadDataCommand.Execute(null);
            }
        }

        protected override void ViewModelToView()
        {
            base.ViewModelToView();
            // IsReady comes first because UpdateIsBusy reads the _view visibility that
            // UpdateIsReady sets.
            UpdateIsReady();
            UpdateIsBusy();
            UpdateModel();
        }

        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);

            if (e.PropertyName == "IsBusy")
            {
                UpdateIsBusy();
            }
            else if (e.PropertyName == "IsReady")
            {
                // An IsReady change does not re-run UpdateIsBusy. The indicator stays as chosen at
                // the last IsBusy change or full refresh.
                UpdateIsReady();
            }
            else if (e.PropertyName == "Model")
            {
                UpdateModel();
            }
        }

        void UpdateIsBusy()
        {
            // While the result view is Gone, the bare progress bar shows loading progress; once it
            // is visible, the overlay layout is used and the bare bar is hidden.
            if (_view.Visibility == ViewStates.Gone)
            {
                _progressBar.Visibility = BattleResultViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                _progressBar.Visibility = ViewStates.Gone;
                _progressLayout.Visibility = BattleResultViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        void UpdateIsReady()
        {
            _view.Visibility = BattleResultViewModel.IsReady ? ViewStates.Visible : ViewStates.Gone;
        }

        void UpdateModel()
        {
            // Nothing is filled in until a Model exists. The button and share visibilities keep
            // their layout defaults until then.
            if (BattleResultViewModel == null || BattleResultViewModel.Model == null)
            {
                return;
            }

            // Re-reads the view-model into the result view, which already holds it from
            // OnCreateView.
            _resultView.ViewModelToView();

            // The button shows when the opponent offers an action: a challenge when the opponent's
            // PlayerCanChallenge flag is set, else playing the open battle with them.
            if (BattleResultViewModel.PlayerCanExecuteAction)
            {
                _challengeButton.Visibility = ViewStates.Visible;
                _challengeButton.Text = TogetherStrings.Localize(BattleResultViewModel.Opponent.PlayerCanChallenge ? "BattleButtonChallenge" : "BattleButtonPlay");
            }
            else
            {
                _challengeButton.Visibility = ViewStates.Gone;
            }

            // Any result other than Abandoned shows both the share button and the separator line.
            // Abandoned hides both.
            if (BattleResultViewModel.PlayerBattleResult != BattleResultViewModel.BattleResult.Abandoned)
            {
                _shareButton.Visibility = ViewStates.Visible;
                _line.Visibility = ViewStates.Visible;
            }
            else
            {
                _shareButton.Visibility = ViewStates.Gone;
                _line.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Not attached to a button. HandleChallengeButtonClick calls it after setting
        /// NavigateToBattleId.
        /// </summary>
        void HandlePlayButtonClick(object sender, EventArgs e)
        {
            BattleResultViewModel.NavigateToBattleFromResultCommand.Execute(null);
        }

        void HandleChallengeButtonClick(object sender, EventArgs e)
        {
            // PlayerCanPlay takes precedence: it opens the existing battle by its id. Otherwise a
            // new challenge is set up for the opponent's username.
            if (BattleResultViewModel.Opponent.PlayerCanPlay)
            {
                BattleResultViewModel.NavigateToBattleId = BattleResultViewModel.Opponent.BattleId;
                HandlePlayButtonClick(sender, e);
                return;
            }
            BattleResultViewModel.NavigateToNewChallengeUser = BattleResultViewModel.Opponent.Username;
            BattleResultViewModel.NavigateToBattleNewChallengeFromResultCommand.Execute(null);
        }

        void _shareButton_Click(object sender, EventArgs e)
        {
            // Any failure while building the image or sharing is reported through Log.Report and
            // swallowed, so the click never crashes the screen.
            try
            {
                AnalyticsHelper.Instance.SendView("Share", "BattleResult", null);
                var shareMessage = BattleResultViewModel.PlayerBattleShareMessage;
                ShareHelper.Share(Context, CreateBitmapFromLayout(shareMessage), shareMessage);
            }
			catch(System.Exception ex)
			{
				App.Core.Debug.Log.Report(ex);
			}
        }

        void _battleHomeButton_Click(object sender, EventArgs e)
        {
            var intent = new Intent(Activity, typeof(BattleHomeActivity));
            // Tells BattleHomeActivity not to scroll to its challenges list.
            intent.PutExtra("ShouldScrollToChallengesList", false);

            TaskStackBuilder stackBuilder = TaskStackBuilder.Create(Activity);
            stackBuilder.AddParentStack(Class.FromType(typeof(BattleHomeActivity)));
            stackBuilder.AddNextIntent(intent);

            StartActivity(intent);
        }

        void _homeButton_Click(object sender, EventArgs e)
        {
            var intent = new Intent(Activity, typeof(HomeActivity));

            TaskStackBuilder stackBuilder = TaskStackBuilder.Create(Activity);
            stackBuilder.AddParentStack(Class.FromType(typeof(HomeActivity)));
            stackBuilder.AddNextIntent(intent);

            StartActivity(intent);
        }

        Bitmap CreateBitmapFromLayout(string text)
        {
            var layoutInflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
            var layout = new LinearLayout(Activity);
            // Inflated into a new LinearLayout that is never added to the window, so it must be
            // measured and laid out by hand below.
            layoutInflater.Inflate(Resource.Layout.battle_share_result, layout, true);
            layout.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());

            var resultView = layout.FindViewById<BattleResultView>(Resource.Id.fragmentBattleResultBattleResultView);
            resultView.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());
            resultView.BaseStyles = _baseStyles;
            resultView.BattleResultViewModel = BattleResultViewModel;
            resultView.AnimationDone = true;
            resultView.ViewModelToView();

            var textView = layout.FindViewById<BaseTextView>(Resource.Id.RowOffsetView);
            textView.SetTextColor(_baseStyles.ColorText.GetValue());
            textView.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());
            textView.Text = text;
            // 140 dp of extra height below the copied result, converted to pixels for this screen.
            // For example, at a density of 2.0 it becomes 280 px, so a 1000 px center layout gives
            // a 1280 px image.
            Int32 pixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 140, Resources.DisplayMetrics);
            Int32 height = _centerLayout.Height + pixels;
            // Width is copied from the on-screen center layout. If that layout has not been laid
            // out yet, the width is 0, CreateBitmap throws, and _shareButton_Click catches the
            // exception.
            var width = _centerLayout.Width;

            layout.LayoutParameters = new LinearLayout.LayoutParams(width, height);
            // Exact measure specs force every child to size against the chosen width and height
            // rather than its own wishes.
            layout.Measure(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        
            // ARGB_8888 uses 4 bytes per pixel. For example, a 1080 by 1500 image takes 6,480,000
            // bytes.
            Bitmap image = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(image);
            // Layout is called after Measure with the measured size before Draw; the detached
            // layout's own bounds are still zero.
            layout.Layout(0, 0, width, height);
            layout.Draw(canvas);

            return image;
        }

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.fragment_battle_result;
            }
        }
    }
}
