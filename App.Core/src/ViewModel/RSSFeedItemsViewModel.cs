/*
 * Loads and lists either a news feed or a video feed, chosen by RSSFeedContentType at
 * construction. LoadDataCommand takes the feed URL and parsing mode from configuration, fetches
 * and parses the items, wraps each one and publishes the list. A reload within five minutes of the
 * last success is skipped. Selecting an item raises OpenItemEvent with the item's link on the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Ixsavik.Threading;

using App.Core.Model;
using App.Core.Config;

using App.Core.RSSFeedItems;

namespace App.Core.ViewModel
{
    public class RSSFeedItemsViewModel
        : ViewModelBase
    {
        #region Members
        public event EventHandler<string> OpenItemEvent;

        List<RSSFeedItemViewModel> _RSSFeedItems;

        /// <summary>
        /// UTC time of the last successful load; its default value lets the first load pass the
        /// five-minute check.
        /// </summary>
        DateTime _lastLoadedTime;

        GalaSoft.MvvmLight.Command.RelayCommand<RSSFeedItemViewModel> _selectRSSFeedItemCommand;
        #endregion

        #region Constructor
		public RSSFeedItemsViewModel (RSSFeedType rssFeedContentType)
		{
            RSSFeedContentType = rssFeedContentType;
		}
		#endregion

        #region Getters and Setters
        public string NavigationTitle
        {
            get
            {
                // Any value other than NewsFeedItem falls back to the video title, as
                // AnalyticsLabel and the loader do.
                switch (RSSFeedContentType)
                {
                    case RSSFeedType.NewsFeedItem:
                        return TogetherStrings.Localize("NewsFeedTitle").ToUpper();

                    case RSSFeedType.TamaVideo:
                    default:
                        return TogetherStrings.Localize("TamaVideosTitle").ToUpper();
                }
            }
        }

		public string AnalyticsLabel
		{
			get
			{
				switch (RSSFeedContentType)
				{
					case RSSFeedType.NewsFeedItem:
						return "News";

					case RSSFeedType.TamaVideo:
					default:
						return "TamaVideos";
				}
			}
		}

        public List<RSSFeedItemViewModel> RSSFeedItems 
        { 
            get
            {
                return _RSSFeedItems;
            }
            set 
            {
                // A notification is raised only when a different list instance is assigned.
                if(_RSSFeedItems != value)
                {
                    _RSSFeedItems = value;
                    RaisePropertyChanged(() => RSSFeedItems);
                }
            }
        }

        public RSSFeedType RSSFeedContentType;
        #endregion       

		#region Command
		public enum RSSFeedType
        {
            NewsFeedItem = 0,
            TamaVideo = 1
        }

		public override GalaSoft.MvvmLight.Command.RelayCommand LoadDataCommand
		{
			get
			{
				return
					_loadDataCommand
						?? (_loadDataCommand
							= new GalaSoft.MvvmLight.Command.RelayCommand(async () => await ExecuteLoadFeedItemsAsync()));
			}
		}

		private async Task ExecuteLoadFeedItemsAsync()
		{
			// Skips while a load is running and within five minutes of the last success; a failed
			// load leaves the timestamp unchanged, so it can be retried at once.
			if (IsBusy)
				return;

            if ((DateTime.UtcNow - _lastLoadedTime).TotalMinutes  < 5)
                return;

            ErrorMessage = null;

            IsBusy = true;
			IsReady = false;

			try
			{
                string feedUrl;
                RSSFeedItemParser.RSSFeedParsing parsingMode;
                IConfigRSSFeedItems rssFeedConfig = Ixsavik.Config.Instance<IConfigRSSFeedItems>();

                switch (RSSFeedContentType)
                {
                    case RSSFeedType.NewsFeedItem:
                        // News feeds depend on language: the current user's language is the key
                        // into both the URL map and the parsing-mode map, while the video feed has
                        // one URL and a fixed parsing mode.
                        string languageUsed = CurrentUser.GetLanguage();

                        feedUrl = rssFeedConfig.NewsUrls[languageUsed];
                        parsingMode = rssFeedConfig.NewsParsingModes[languageUsed];

                        break;

                    case RSSFeedType.TamaVideo:
                    default:
                        feedUrl = rssFeedConfig.TamaVideoUrl;
                        parsingMode = RSSFeedItemParser.RSSFeedParsing.SwissInfo;

                        break;
                }

                List<RSSFeedItem> fetchedFeedItemModelList = await RSSFeedItem.FetchAll(feedUrl, parsingMode);

                // A null result becomes an exception so the catch below reports it like any other
                // failure.
                if (fetchedFeedItemModelList == null)
                    throw new RSSFeedItemsParsingException();


                List<RSSFeedItemViewModel> fetchedFeedItemViewModelList = new List<RSSFeedItemViewModel>();

                foreach (RSSFeedItem itemModel in fetchedFeedItemModelList)
                    fetchedFeedItemViewModelList.Add(new RSSFeedItemViewModel(itemModel));

                // The timestamp and the list change only after every item is wrapped, so a failure
                // leaves the previous list in place.
                _lastLoadedTime = DateTime.UtcNow;
                RSSFeedItems = fetchedFeedItemViewModelList;
            }
			catch (Exception e)
			{
				HandleException(e);
			}

			// Reached after success and failure alike, so the view leaves its busy state either
			// way.
			IsReady = true;
			IsBusy = false;
		}

		public GalaSoft.MvvmLight.Command.RelayCommand<RSSFeedItemViewModel> SelectRSSFeedItemCommand
		{
			get
			{
				return
					_selectRSSFeedItemCommand
						?? (_selectRSSFeedItemCommand
							= new GalaSoft.MvvmLight.Command.RelayCommand<RSSFeedItemViewModel>(async (parameter) => await ExecuteSelectRSSFeedItem(parameter)));
			}
		}

		private async Task ExecuteSelectRSSFeedItem(RSSFeedItemViewModel item)
		{
			if (OpenItemEvent != null)
				MainThreadHelper.Dispatcher.BeginInvoke(() => OpenItemEvent(this, item.Model.Link));
		}
        #endregion
    }
} 
