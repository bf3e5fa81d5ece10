/*
 * Loads a ranking from the server and splits it into the top list and the list around the current
 * player. The constructor fixes the mode, which decides whether the topic's ranking or the overall
 * ranking is fetched. Filter is turned into a filter name and value for that request. Each entry
 * is wrapped in a RankViewModel that flags the current player, matched by username.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using App.Core.Model;

namespace App.Core.ViewModel
{
    /// <summary>
    /// The overall ranking, or one topic's (Individual), filtered by all players, the player's
    /// Facebook friends or the player's nationality.
    /// </summary>
    public class RankingViewModel : ViewModelBase
    {
        public enum RankingMode
        {
            Overall,
            Individual
        }

        public enum FilterTypes
        {
            All,
            Social,
            Nationality
        }

        private FilterTypes _filter;
        /// <summary>
        /// Starts as an empty list, so bindings have a list before the first load.
        /// </summary>
        private List<RankViewModel> _ranking = new List<RankViewModel>();

        public RankingViewModel()
        {
            Mode = RankingMode.Overall;
        }

        public RankingViewModel(Topic topic)
        {
            Mode = RankingMode.Individual;
            Model = topic;
        }

        public RankingMode Mode { get; private set; }
        public Topic Model { get; private set; }

        public FilterTypes Filter
        {
            get { return _filter; }
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    RaisePropertyChanged(() => Filter);
                }
            }
        }

        public List<RankViewModel> TopRanks { get; private set; } = new List<RankViewModel>();

        /// <summary>
        /// The ranks around the player. It is set after TopRanks, so its change notification covers
        /// both lists.
        /// </summary>
        public List<RankViewModel> Ranking
        {
            get { return _ranking; }
            private set
            {
                _ranking = value;
                RaisePropertyChanged(() => Ranking);
            }
        }

        public override RelayCommand LoadDataCommand
        {
            get { return _loadDataCommand ?? (_loadDataCommand = new RelayCommand(async () => await ExecuteLoadRankingAsync())); }
        }

        async Task ExecuteLoadRankingAsync()
        {
            // Overlapping loads are dropped while one is running.
            if (IsBusy)
                return;

            ErrorMessage = null;
            IsBusy = true;

            try
            {
                // FilterTypes.All sends both the filter name and the value as empty strings.
                string filterName = "", filterValue = "";
                if (Filter == FilterTypes.Social)
                {
                    filterName = "friends";
                    filterValue = "1";
                }
                else if (Filter == FilterTypes.Nationality)
                {
                    filterName = "country";
                    // A user without a country sends an empty value rather than null.
                    filterValue = CurrentUser.Country ?? "";
                }

                var ranking = Mode == RankingMode.Individual
                    ? await Model.FetchRanking(filterName, filterValue)
                    : await App.Core.Model.Ranking.FetchOverallRanking(filterName, filterValue);

                // Builds the window around the player in order: ranks above, the player's own rank
                // if present, then ranks below. For example, 2 above, the user and 2 below give a
                // list of five.
                var around = new List<UserRank>();
                // Lists missing from the server's answer count as empty, so any of the three parts
                // may be absent.
                around.AddRange(ranking.Above ?? new List<UserRank>());
                if (ranking.User != null)
                    around.Add(ranking.User);
                around.AddRange(ranking.Below ?? new List<UserRank>());

                TopRanks = ToViewModels(ranking.Top ?? new List<UserRank>());
                Ranking = ToViewModels(around);
                IsReady = true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            // Reset after failure too, since the catch absorbs the error; otherwise every later
            // load would be ignored.
            IsBusy = false;
        }

        List<RankViewModel> ToViewModels(List<UserRank> ranks)
        {
            // Ranks without a user, or a missing current user, are never marked as the player's
            // own row.
            return ranks.Select(r => new RankViewModel(r, r.User != null && CurrentUser != null && r.User.Username == CurrentUser.Username)).ToList();
        }
    }

    public class RankViewModel
    {
        public RankViewModel(UserRank model, bool isCurrentUser)
        {
            Model = model;
            IsCurrentUser = isCurrentUser;
        }

        public UserRank Model { get; private set; }
        public bool IsCurrentUser { get; private set; }
    }
}
