/*
 * Fetches the user's favorite questions, wraps each in a FavoriteFurtherInfoViewModel and groups
 * them by topic name for a sectioned list. The grouped items and the topic names are exposed as
 * two parallel sequences in the same group order. LoadDataCommand performs the fetch behind an
 * IsBusy guard, and selecting an item navigates to a detail page with that item as parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Core.Comm;
using App.Core.Debug;
using App.Core.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;

namespace App.Core.ViewModel
{
    public class FavoriteFurtherInfosViewModel : ViewModelBase
    {
        private List<FavoriteQuestion> _favoriteFurtherInfosList;

        /// <summary>
        /// Each inner sequence holds one topic's items; its position matches the same index in
        /// FavoriteFurtherInfoTopics.
        /// </summary>
        public IEnumerable<IEnumerable<FavoriteFurtherInfoViewModel>> FavoriteFurtherInfos { get; private set; }
        public IEnumerable<string> FavoriteFurtherInfoTopics { get; private set; }
        private List<FavoriteQuestion> FavoriteFurtherInfosList
        {
            get { return _favoriteFurtherInfosList; }
            set
            {
                if (_favoriteFurtherInfosList != value)
                {
                    _favoriteFurtherInfosList = value;
                    
                    // GroupBy keeps groups in order of first appearance: topics A, B, A give
                    // groups A (two items) and B (one), and topics A, B.
                    var grouped =
                        _favoriteFurtherInfosList.Select(q => new FavoriteFurtherInfoViewModel(q))
                            .GroupBy(q => q.QuestionTopicName);

                    // Both properties are deferred queries over the same grouping, re-run on each
                    // enumeration, which builds new item view models each time.
                    FavoriteFurtherInfos = grouped.Select(grp => grp.AsEnumerable());
                    FavoriteFurtherInfoTopics = grouped.Select(kv => kv.Key);
                    
                    // Only FavoriteFurtherInfosList is announced, not the two grouped properties
                    // derived from it.
                    RaisePropertyChanged(() => FavoriteFurtherInfosList);
                }
            }
        }
        
        public override RelayCommand LoadDataCommand
        {
            get {
                return _loadDataCommand ?? (_loadDataCommand = new RelayCommand(
                           async () => { await ExecuteLoadFavoriteFurtherInfosAsync(); })
                       );
            }
        }

        private async Task ExecuteLoadFavoriteFurtherInfosAsync()
        {
            if (IsBusy)
            {
                // A load already in progress makes a second invocation a no-op.
                return; // Do not allow to restart if this command is already running
            }
            ErrorMessage = null;
            IsBusy = true;
            IsReady = false;
        
            try
            {
                FavoriteFurtherInfosList = await Api.Instance.GetFavoriteFurtherInfos();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            // Reached after a failure too, so the view leaves its busy state either way.
            IsReady = true;
            IsBusy = false;
        }

        private RelayCommand<FavoriteFurtherInfoViewModel> _selectFavoriteFurtherInfoCommand;

        public RelayCommand<FavoriteFurtherInfoViewModel> SelectFavoriteFurtherInfoCommand
        {
            get {
                return _selectFavoriteFurtherInfoCommand ?? (_selectFavoriteFurtherInfoCommand = new RelayCommand<FavoriteFurtherInfoViewModel>(ExecuteSelectFavoriteFurtherinfo));
            }
        }

        protected void ExecuteSelectFavoriteFurtherinfo(FavoriteFurtherInfoViewModel item)
        {
            try
            {
                // The selected item is handed to the "PageFavoriteFurtherInfo" page as its
                // navigation parameter; any failure is only logged.
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("PageFavoriteFurtherInfo",
                    item);
            }
            catch (Exception e)
            {
                Log.Report(e);
            }
        }
    }
}
