/*
 * Backs the player search screen: it shows downloaded suggestions until a query is set, then
 * fetches results page by page and appends each page to one growing list. A SearchState object
 * holds the current query, the offset of the next page and the first/last flags. SetSearchText
 * replaces that object and empties the results. SearchPlayers compares references to notice that
 * the query changed while a request was pending. The page size comes from IConfigSearch, read once
 * at construction. Both downloads share the inherited busy and ready flags, and on failure each
 * sets its own command as RetryCommand.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using App.Core.Model;
using System.Linq.Expressions;
using Ixsavik;
using App.Core.Config;

namespace App.Core.ViewModel
{
	public class BattleSearchViewModel : BattleViewModelBase
	{
		IConfigSearch _configSearch;

		/// <summary>
		/// Suggestions is the starting mode, and a search chooses between the other two from the
		/// result count.
		/// </summary>
		public enum ViewMode
		{
			Suggestions,
			NoResults,
			Results
		}

		public BattleSearchViewModel ()
		{
			_configSearch = Ixsavik.Config.Instance<IConfigSearch> ();
			InitSearch();
		}

		public string SearchViewTitle { 
			get { 
				return TogetherStrings.Localize ("BattleSearchTitle").ToUpperInvariant ();
			}
		}

		public string SearchViewSearchPlaceholder { 
			get { 
				return TogetherStrings.Localize ("BattleSearchViewUserSearchPlaceholder");
			}
		}

		public string SearchViewNoResultsTitle { 
			get { 
				return TogetherStrings.Localize ("BattleSearchViewNoResultSubTitle").ToUpperInvariant ();
			}
		}

		ViewMode _mode;
		public ViewMode Mode {
			get {
				return _mode;
			}
			private set {
				if (_mode != value) {
					_mode = value;
					this.RaisePropertyChanged (() => this.Mode);
				}
			}
		}

		PlayersSuggestionsViewModel _suggestions;
		public PlayersSuggestionsViewModel Suggestions {
			get {
				return _suggestions;
			}

			set {
				_suggestions = value;
				this.RaisePropertyChanged (() => this.Suggestions);
			}
		}


		RelayCommand _downloadSuggestionsCommand;
		public RelayCommand DownloadSuggestionsCommand {
			get {

				if (_downloadSuggestionsCommand == null) {
					_downloadSuggestionsCommand = new RelayCommand (
						async () => {await DownloadSuggestions();}
					);
				}

				return _downloadSuggestionsCommand;
			}
		}

		async Task DownloadSuggestions ()
		{
			try {

				if (IsBusy) {
					return;
				}

				ErrorMessage = null;
				IsReady = false;
				IsBusy = true;

				var uimodel = await Comm.Api.Instance.GetPlayersSuggestions();
				Suggestions = new PlayersSuggestionsViewModel (uimodel);
				// Every row of both suggestion lists goes through Listed, just as search result
				// rows do.
				Suggestions.Random.ForEach (row => Listed (row));
				Suggestions.Top.ForEach (row => Listed (row));

				IsReady = true;
			} catch (Exception ex) {
				RetryCommand = DownloadSuggestionsCommand;

				HandleException (ex);
			}

			IsBusy = false;
		}

		SearchState _searchState;

		public void SetSearchText (string searchText)
		{
			// A new instance is created instead of resetting fields, so a request started under
			// the old query can detect the change by reference.
			_searchState = new SearchState (searchText);
			BattlePlayers = new List<BattlePlayerViewModel> ();
		}

		// internal result list for pagination
		List<BattlePlayerViewModel> _battlePlayers;
		public List<BattlePlayerViewModel> BattlePlayers {
			get { 
				return _battlePlayers ?? new List<BattlePlayerViewModel>();
			}
			set { 
				_battlePlayers = value;
				this.RaisePropertyChanged (() => this.BattlePlayers);
			}
		}

		// is the result display is the firstest?
		public bool IsFirst { get { return _searchState.IsFirst; } }

		// is the result is the latest?
		public bool IsLast { get { return _searchState.IsLast; } }

		// search command
		RelayCommand _searchBattlePlayerCommand;
		public RelayCommand SearchBattlePlayerCommand {
			get {
				return _searchBattlePlayerCommand ?? (
					_searchBattlePlayerCommand = new RelayCommand (async () => {
						await SearchPlayers();
					})
				);
			}

			set {
				_searchBattlePlayerCommand = value;
			}
		}

		async Task SearchPlayers()
		{
			try {
				if (IsBusy) {
					return;
				}

				// An empty query, as left by InitSearch, makes the search command do nothing.
				if (string.IsNullOrEmpty(_searchState.Query)) {
					return;
				}

				ErrorMessage = null;
				IsReady = false;
				IsBusy = true;

				// A snapshot of the state, compared after the await with whatever _searchState is
				// at that point.
				var searchState = _searchState;
				var uimodel = await Comm.Api.Instance.SearchBattlePlayer (searchState.Query, _configSearch.PageSize.ToString(), searchState.Offset.ToString());
				// A page of a query that was replaced meanwhile is dropped, and the new query, which
				// was refused while this one was busy, is asked for now.
				if (searchState != _searchState) {
					IsBusy = false;
					await SearchPlayers ();
					return;
				}
				BattlePlayers = computeResult (uimodel);

				// The count covers all pages so far, so a later empty page does not switch the
				// mode back to NoResults.
				if (BattlePlayers.Count > 0) {
					Mode = ViewMode.Results;
				}else{
					Mode = ViewMode.NoResults;
				}

				IsReady = true;

			} catch (Exception ex) {
				RetryCommand = SearchBattlePlayerCommand;

				HandleException (ex);
			}

			IsBusy = false;
		}

		List<BattlePlayerViewModel> computeResult(List<Model.BattlePlayer> result)
		{
			// After any page arrives, IsFirst is false.
			_searchState.IsFirst = false;

			// Paging example with PageSize 20: a first page of 20 rows leaves IsLast false and
			// Offset at 20. A second page of 7 rows then sets IsLast and Offset becomes 27. A
			// first page of 0 rows sets IsLast at once.
			if (result.Count < _configSearch.PageSize) {
				// we reach the end
				_searchState.IsLast = true;
			}
			_searchState.Offset += result.Count;

			// Appends to the list already held and returns it. The setter call in SearchPlayers
			// therefore reassigns the same list and raises the change notification.
			var current = BattlePlayers;

			foreach (var item in result) {
				current.Add (Listed (new BattlePlayerViewModel(item)));
			}

			return current;
		}

		class SearchState
		{
			public SearchState(string query)
			{
				Query = query;
				Offset = 0;
				IsLast = false;
				IsFirst = true;
			}

			public String Query { get; private set; }
			public int Offset { get; set; }

			public bool IsFirst { get; set; }
			public bool IsLast { get; set; }
		}


		public void InitSearch(){

			// Resets to suggestions mode with an empty query and an empty result list, so
			// SearchPlayers does nothing until SetSearchText supplies text.
			Mode = ViewMode.Suggestions;
			_searchState = new SearchState (string.Empty);
			SetSearchText ("");
		}

	}
}
