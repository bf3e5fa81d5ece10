/*
 * Lets the user search for battle opponents: a text field triggers a player search, and a
 * RecyclerView shows results or downloaded suggestions according to the view model's Mode.
 * Property changes from the view model push results, suggestions and mode into the adapter and
 * toggle the progress layout. A scroll listener, attached in OnResume and cleared in OnPause, asks
 * the view model for more results when the list scrolls past its last result, until IsLast is set.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using App.Adapters;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;

namespace App.Fragments
{
	public class BattleSearchFragment : BaseFragment
	{
		private RelativeLayout _progressBarLayout;

    RecyclerView _battleSearchResultsView;
    private LinearLayoutManager _battleSearchResultsManager;
    private BattlePlayerSearchAdapter _battleSearchResultsAdapter;

    private BaseEditText _searchText;

		protected override int LayoutResource
		{
			get { return Resource.Layout.BattleSearch; }
		}

		private BattleSearchViewModel _battleSearchViewModel
		{
			get { return _viewModelBase as BattleSearchViewModel;	}
		}

		public BattleSearchFragment()
		{
			_viewModelBase = new BattleSearchViewModel();
			// The style schema here is fixed instead of being taken from the view model.
			_baseStyles = BaseStyles.GetSchema(ColorName.Primary, ColorName.CB);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			view.SetBackgroundColor(_baseStyles.Expose2.GetValue());

			_progressBarLayout = view.FindViewById<RelativeLayout>(Resource.Id.ProgressLayout);
      _searchText = view.FindViewById<BaseEditText>(Resource.Id.BattleSearchTextView);
      _searchText.Hint = _battleSearchViewModel.SearchViewSearchPlaceholder;
      _searchText.SetHintTextColor(_baseStyles.ColorText.GetValue());

      _battleSearchResultsView = view.FindViewById<RecyclerView>(Resource.Id.BattleSearchResultsView);
      _battleSearchResultsManager = new LinearLayoutManager(this.Context, LinearLayoutManager.Vertical, false);
      _battleSearchResultsView.SetLayoutManager(_battleSearchResultsManager);
      _battleSearchResultsAdapter = new BattlePlayerSearchAdapter(_baseStyles);
      _battleSearchResultsView.SetAdapter(_battleSearchResultsAdapter);

      InitBaseStyles();
      return view;
		}

    /// <summary>
    /// Has no reference to the fragment instance, so it receives the view model, adapter and layout
    /// manager it reads through its constructor.
    /// </summary>
    private class RecyclerViewScrollListener : RecyclerView.OnScrollListener
    {
      private BattleSearchViewModel _battleSearchViewModel;
      private LinearLayoutManager _battleSearchResultsManager;
      private BattlePlayerSearchAdapter _battleSearchResultsAdapter;

      public RecyclerViewScrollListener(BattleSearchViewModel battleSearchVM, BattlePlayerSearchAdapter recyclerViewAdapter, LinearLayoutManager recyclerViewManager)
      {
        _battleSearchViewModel = battleSearchVM;
        _battleSearchResultsAdapter = recyclerViewAdapter;
        _battleSearchResultsManager = recyclerViewManager;
      }

      /// <summary>
      /// Does nothing once the view model reports the last page or while there are no results. A
      /// further search runs only when the last visible position reaches or passes the result
      /// count: with 20 results at positions 0 to 19, an item at position 20 or later must be
      /// visible.
      /// </summary>
      public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
      {
        if (_battleSearchViewModel.IsLast == true || _battleSearchResultsAdapter.BattlePlayerSearchList.Count == 0)
          return;

        if (_battleSearchResultsManager.FindLastVisibleItemPosition() >= _battleSearchResultsAdapter.BattlePlayerSearchList.Count)
          _battleSearchViewModel.SearchBattlePlayerCommand.Execute(null);

        base.OnScrolled(recyclerView, dx, dy);
      }
    }

    public override void OnResume()
    {
      base.OnResume();

      // A new listener is added on each resume; OnPause clears all listeners, so they do not pile
      // up across resumes.
      _battleSearchResultsView.AddOnScrollListener(new RecyclerViewScrollListener(_battleSearchViewModel, _battleSearchResultsAdapter, _battleSearchResultsManager));

      AnalyticsHelper.Instance.SendView("Battle", "Search", "");

      _searchText.ClearFocus();

      // Runs the search again with whatever text the field holds, then requests suggestions.
      this.PerformBattlePlayerSearch();

      _battleSearchViewModel.DownloadSuggestionsCommand.Execute(null);
    }

    public override void OnPause()
    {
      base.OnPause();

      _battleSearchResultsView.ClearOnScrollListeners();
    }

    public override void RegisterUIEventListeners()
		{
			base.RegisterUIEventListeners ();

      this._searchText.EditorAction += this.HandleSearch;
		}

		public override void UnRegisterUIEventListeners()
		{
			base.UnRegisterUIEventListeners ();

      this._searchText.EditorAction -= this.HandleSearch;
		}

		/// <summary>
		/// Only the keyboard's search action is consumed; other editor actions stay unhandled, so
		/// their default behavior still runs.
		/// </summary>
		private void HandleSearch(object sender, TextView.EditorActionEventArgs e)
		{
			e.Handled = false;

			if (e.ActionId == ImeAction.Search)
			{ 
        this.PerformBattlePlayerSearch();

				e.Handled = true;
			}
		}

		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged (sender, e);

			if (e.PropertyName == "IsBusy")
			{
				if (_battleSearchViewModel.IsBusy)
				{
					_progressBarLayout.Visibility = ViewStates.Visible;
          // Any ongoing scroll is stopped while the progress layout is shown.
          _battleSearchResultsView.StopScroll();
				}
				else
				{
					_progressBarLayout.Visibility = ViewStates.Gone;
				}
			}

			if (e.PropertyName == "BattlePlayers")
			{
        _battleSearchResultsAdapter.BattlePlayerSearchList = _battleSearchViewModel.BattlePlayers;
			}

      if (e.PropertyName == "Suggestions")
      {
        _battleSearchResultsAdapter.BattlePlayerSuggestionRandomList = _battleSearchViewModel.Suggestions.Random;
        _battleSearchResultsAdapter.BattlePlayerSuggestionTopList = _battleSearchViewModel.Suggestions.Top;
      }

      if (e.PropertyName == "Mode")
      {
          _battleSearchResultsAdapter.ViewMode = _battleSearchViewModel.Mode;
      }
		}

		/// <summary>
		/// Text of three or more characters is sent as the search term; shorter text such as "ab"
		/// resets the search through InitSearch instead. Either way the soft keyboard is hidden and
		/// the list jumps back to its first position.
		/// </summary>
		private void PerformBattlePlayerSearch()
		{
      if (this._searchText.Text.Length > 2)
      {
        _battleSearchViewModel.SetSearchText(this._searchText.Text);
        _battleSearchViewModel.SearchBattlePlayerCommand.Execute(null);

        InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
        imm.HideSoftInputFromWindow(_searchText.WindowToken, HideSoftInputFlags.None);
      }
      else
      {
        _battleSearchViewModel.InitSearch();

        InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
        imm.HideSoftInputFromWindow(_searchText.WindowToken, HideSoftInputFlags.None);
      }

      _battleSearchResultsView.ScrollToPosition(0);
		}
	}
}
