/*
 * Shows one topic from a TopicViewModel that NewInstance puts in FragmentCache and the
 * parameterless constructor reads back, throwing when it is missing. OnCreateView looks up the
 * views, builds a LevelsAdapter for a horizontal RecyclerView, loads the topic image when there is
 * one, and styles the views last. OnResume sends analytics and runs LoadDataCommand. Changes to
 * Levels, IsBusy, IsReady and Model each go to one update method, and ViewModelToView runs all
 * four. Clicking a level passes the matching Levels entry to SelectLevelCommand.
 */
using System;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;
using Ixsavik.Toolkit;
using Ixsavik.Threading;
using App.Adapters;
using App.Views;

namespace App.Fragments
{
    /// <summary>
    /// Topic screen showing its description, an icon and a horizontal strip of selectable levels.
    /// </summary>
    public class TopicFragment : BaseFragment
    {

        /// <summary>
        /// Root layout; InitBaseStyles paints it with ColorBackground.
        /// </summary>
        private RelativeLayout _view;

        /// <summary>
        /// Content area that UpdateIsReady hides until the view model reports IsReady.
        /// </summary>
        private LinearLayout _body;
        private RecyclerView _setCollectionRecyclerView;
        private BaseTextView _textView;
        private BaseTextView _levelTitle;
        private ProgressBar _progressBar;

        /// <summary>
        /// Stays null when the topic has no image, because it is only created for that case.
        /// </summary>
        private ImageLoader _imageLoader;
        private ImageView _topicTopIconImageView;

        private LinearLayout _bottomLayout;

        /// <summary>
        /// The same adapter feeds the strip and raises the clicks; UpdateLevels swaps its Levels
        /// instead of building a new adapter.
        /// </summary>
        private LevelsAdapter _adapter;

        /// <summary>
        /// The as cast yields null for any other view model type; the null guards in the update
        /// methods rely on this.
        /// </summary>
        private TopicViewModel TopicViewModel
        {
            get { return _viewModelBase as TopicViewModel; }
        }

        /// <summary>
        /// As with RankingFragment, the model travels through FragmentCache, keyed
        /// "TopicViewModel".
        /// </summary>
        public static TopicFragment NewInstance(ViewModelBase viewModel)
        {
            FragmentCache.Instance.SaveFragmentParameter("TopicViewModel", viewModel);

            return new TopicFragment{Arguments = new Bundle()};
        }

        public TopicFragment()
        {
            // The as cast also turns a cached model of another type into null, so the throw below
            // covers a wrong type as well as a missing entry.
            _viewModelBase = FragmentCache.Instance.GetFragmentParameter("TopicViewModel") as TopicViewModel;
            if (_viewModelBase == null)
            {
                throw new FragmentsViewModelException(typeof (TopicFragment).Name);
            }
            // The null test cannot fail after the throw above; the model's own schema styles the
            // topic.
            _baseStyles = TopicViewModel != null ? TopicViewModel.Model.GetSchema() : null;
        }

        /// <summary>
        /// base.OnCreateView inflates LayoutResource. InitBaseStyles must run after every lookup
        /// here, because it colours _view, _textView, the recycler, _levelTitle and _bottomLayout.
        /// </summary>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
        
            _view = view.FindViewById<RelativeLayout>(Resource.Id.main);
            _body = view.FindViewById<LinearLayout>(Resource.Id.content_layout);

            //Get references
            var layoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false);

            // The adapter is created before the listeners are registered, which attach to its
            // ItemClick.
            _adapter = new LevelsAdapter(TopicViewModel.Levels, TopicViewModel.Model.GetSchema());
            _setCollectionRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            _setCollectionRecyclerView.SetLayoutManager(layoutManager);

            // SetMinimumWidth takes pixels, not dp, so the real width varies with screen density.
            _setCollectionRecyclerView.SetMinimumWidth(100);

            _setCollectionRecyclerView.SetAdapter(_adapter);

            _textView = view.FindViewById<BaseTextView>(Resource.Id.textView);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);

            _bottomLayout = view.FindViewById<LinearLayout>(Resource.Id.BottomLayout);

            _levelTitle = view.FindViewById<BaseTextView>(Resource.Id.textViewTopicLevelTitle);
            _levelTitle.Text = TogetherStrings.Localize("TopicSetTitle");

            _topicTopIconImageView = view.FindViewById<ImageView>(Resource.Id.imageTopicTopIcon);

            if (TopicViewModel != null && TopicViewModel.Model.Image != null)
            {
                // The image is loaded only when the topic has one; the icon stays empty otherwise.
                _imageLoader = new ImageLoader(Activity, 300);
                _imageLoader.DisplayImage(TopicViewModel.Model.Image, _topicTopIconImageView, -1);
            }

            InitBaseStyles();
            return view;
        }

        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();
            // Paired with the removal in UnRegisterUIEventListeners; subscribing twice without it
            // would run OnItemClick twice per click.
            _adapter.ItemClick += OnItemClick;
        }

        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();
            _adapter.ItemClick -= OnItemClick;
        }

        public override void InitBaseStyles()
        {
            // With no schema, the views keep their layout colours.
            if (_baseStyles == null)
                return;
            
            base.InitBaseStyles();

            // The root uses ColorBackground, while the level strip and bottom bar share
            // ColorBackgroundLayer.
            _view.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
            _textView.SetTextColor(_baseStyles.ColorText.GetValue());

            _setCollectionRecyclerView.SetBackgroundColor(_baseStyles.ColorBackgroundLayer.GetValue());

            _levelTitle.SetTextColor(_baseStyles.ColorText.GetValue());
            _bottomLayout.SetBackgroundColor(_baseStyles.ColorBackgroundLayer.GetValue());
        }

        public override void OnResume()
        {
            base.OnResume();

            if (TopicViewModel == null)
                return;
            
            //Analytics
            AnalyticsHelper.Instance.SendView("Quiz", TopicViewModel.Model.Name);

            // Reloads on every resume, so returning from a level refreshes the list.
            TopicViewModel.LoadDataCommand.Execute(null);
        }

        /// <summary>
        /// Levels are refreshed before busy, ready and description state, so the scroll hint is
        /// queued on the first bind.
        /// </summary>
        protected override void ViewModelToView()
        {
            if (TopicViewModel == null)
                return;
            
            UpdateLevels();
            UpdateIsBusy();
            UpdateIsReady();
            UpdateDescription();
        }

        protected override void HandleViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);
            // The names must match the view model's property names exactly; any other name only
            // reaches the base handler.
            if (e.PropertyName == "Levels")
                UpdateLevels();
            else if (e.PropertyName == "IsBusy")
                UpdateIsBusy();
            else if (e.PropertyName == "IsReady")
                UpdateIsReady();
            else if (e.PropertyName == "Model")
                UpdateDescription();
        }

        private void UpdateLevels()
        {
            if (TopicViewModel == null)
                return;
            
            // Every Levels change replays the scroll hint in AnimateSets, not only the first load.
            _adapter.Levels = TopicViewModel.Levels;
            AnimateSets();
        }

        private void UpdateIsBusy()
        {
            if (TopicViewModel == null)
                return;
            
            _progressBar.Visibility = TopicViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateIsReady()
        {
            if (TopicViewModel == null)
                return;
            
            // Gone also frees the body's layout space while loading.
            _body.Visibility = TopicViewModel.IsReady ? ViewStates.Visible : ViewStates.Gone;
        }


        private void UpdateDescription()
        {
            if (TopicViewModel == null)
                return;
            
            _textView.Text = TopicViewModel.Model.Description;
        }

        /// <summary>
        /// The position is indexed straight into Levels and so must match the adapter's current
        /// list.
        /// </summary>
        private void OnItemClick(object sender, int position)
        {
            if (TopicViewModel == null)
                return;
            
            // The level object, not its index, goes to the command; a position past the end of
            // Levels throws from the list indexer.
            TopicViewModel.SelectLevelCommand.Execute(TopicViewModel.Levels[position]);
        }

        /// <summary>
        /// Scrolls to the last level after 100 ms and back to the first after 500 ms to hint that
        /// the strip scrolls; an empty or null list skips it.
        /// </summary>
        private void AnimateSets()
        {
                if (TopicViewModel.Levels == null || TopicViewModel.Levels.Count <= 0)
                    return;

                // With 5 levels, lastPosition is 4, so the strip scrolls to index 4 and then back
                // to 0.
                var lastPosition = TopicViewModel.Levels.Count - 1;
                // Both delays count from the same moment, so the scroll back to the start begins
                // 400 ms after the scroll to the end.
                MainThreadHelper.Dispatcher.TimedInvoke(100, () => _setCollectionRecyclerView.SmoothScrollToPosition(lastPosition)); 
                MainThreadHelper.Dispatcher.TimedInvoke(500, () => _setCollectionRecyclerView.SmoothScrollToPosition(0));
        }

        /// <summary>
        /// Read by base.OnCreateView to choose the layout to inflate.
        /// </summary>
        protected override int LayoutResource
        {
            get { return Resource.Layout.topic; }
        }
    }
}
