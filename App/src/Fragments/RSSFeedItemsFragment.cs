/*
 * Lists RSS feed items in a RecyclerView and opens item URLs in WebBrowserHelper. NewInstance
 * saves the given view model in FragmentCache under "RSSFeedItemsViewModel", and the constructor
 * reads it back and throws if it is missing. The fragment therefore has to be created after that
 * key is saved. One adapter is created in OnCreateView, and its items are swapped on RSSFeedItems
 * notifications. Item clicks go to SelectRSSFeedItemCommand, while URLs raised by the view model
 * through OpenItemEvent are opened by the web helper.
 */
using System.ComponentModel;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Content.Res;

using Ixsavik;
using Ixsavik.Toolkit;

using App.Core;
using App.Core.Comm;
using App.Core.ViewModel;


using App.Adapters;
using App.Core.Styles;

namespace App.Fragments
{
	public class RSSFeedItemsFragment: BaseFragment
	{
		private RecyclerView _recyclerView;
		private ProgressBar _spinner;
		private RSSFeedItemsAdapter _rssFeedItemsAdapter;
		private RecyclerView.LayoutManager _layoutManager;

		private WebBrowserHelper _webHelper;

		#region Properties

		private RSSFeedItemsViewModel RSSFeedItemsViewModel => _viewModelBase as RSSFeedItemsViewModel;

		#endregion

		#region Factory methods

		public static RSSFeedItemsFragment NewInstance(ViewModelBase viewModel)
		{
			// The view model is handed over through the cache, not the Bundle, so the
			// parameterless constructor can find it.
			FragmentCache.Instance.SaveFragmentParameter("RSSFeedItemsViewModel", viewModel);

			return new RSSFeedItemsFragment {Arguments = new Bundle()};
		}

		#endregion

		public RSSFeedItemsFragment()
		{
			_viewModelBase = FragmentCache.Instance.GetFragmentParameter("RSSFeedItemsViewModel") as RSSFeedItemsViewModel;

			if (_viewModelBase == null)
			{
				throw new FragmentsViewModelException(typeof(RSSFeedItemsFragment).Name);
			}

			// A fixed Pure/Auto schema is used here instead of the home schema of the other list
			// screens.
			_baseStyles = BaseStyles.GetSchema(ColorName.Pure, ColorName.Auto);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);
			_recyclerView = view.FindViewById<RecyclerView>(Resource.Id.rssFeedItemslist);
			_spinner = view.FindViewById<ProgressBar>(Resource.Id.spinner);

			// A LinearLayoutManager lays the items out as a single scrolling list.
			_layoutManager = new LinearLayoutManager(Activity);
			_recyclerView.SetLayoutManager(_layoutManager);

			_webHelper = new WebBrowserHelper(Activity, _baseStyles);

			// The adapter starts with whatever list the view model holds now, possibly before any
			// load has run; UpdateRSSFeedItems replaces it later.
			_rssFeedItemsAdapter = new RSSFeedItemsAdapter(Activity, RSSFeedItemsViewModel.RSSFeedItems);
			_recyclerView.SetAdapter(_rssFeedItemsAdapter);

			InitBaseStyles();

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Both the analytics view and the data load happen on every resume, and the label
			// comes from the view model so one fragment can report different feeds.
			AnalyticsHelper.Instance.SendView(RSSFeedItemsViewModel.AnalyticsLabel);
			RSSFeedItemsViewModel.LoadDataCommand.Execute(null);
		}

		public override void RegisterUIEventListeners()
		{
			base.RegisterUIEventListeners();

			_rssFeedItemsAdapter.ItemClick += OnItemClick;

			// Removed again in UnRegisterUIEventListeners, so the view model's event stops
			// reaching this fragment once listeners are unregistered.
			RSSFeedItemsViewModel.OpenItemEvent += HandleOpenItemEvent;
		}

		public override void UnRegisterUIEventListeners()
		{
			base.UnRegisterUIEventListeners();

			_rssFeedItemsAdapter.ItemClick -= OnItemClick;

			RSSFeedItemsViewModel.OpenItemEvent -= HandleOpenItemEvent;
		}

		protected override void ViewModelToView()
		{
			UpdateIsBusy();
			UpdateRSSFeedItems();
		}

		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);

			switch (e.PropertyName)
			{
				case "IsBusy":
					UpdateIsBusy();
					break;

				case "RSSFeedItems":
					UpdateRSSFeedItems();
					break;

				case "ErrorMessage":
					ErrorView.ErrorMessage = RSSFeedItemsViewModel.ErrorMessage;
					break;
			}
		}

		private void UpdateIsBusy()
		{
			_spinner.Visibility = RSSFeedItemsViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
		}

		private void UpdateRSSFeedItems()
		{
			// The adapter receives the view model's list itself, so adapter positions line up with
			// indexes into RSSFeedItems.
			_rssFeedItemsAdapter.RSSFeedItems = RSSFeedItemsViewModel.RSSFeedItems;
		}

		#region Click event handlers

		private void OnItemClick(object sender, int position)
		{
			// The clicked position indexes the view model's list directly, which relies on the
			// adapter holding that same list.
			RSSFeedItemsViewModel.SelectRSSFeedItemCommand.Execute(RSSFeedItemsViewModel.RSSFeedItems[position]);
		}

		private void HandleOpenItemEvent(object sender, string url)
		{
			_webHelper.OpenUrl(url);
		}

		#endregion

		protected override int LayoutResource => Resource.Layout.RSSFeedItems;
	}
}
