/*
 * Wraps one RSSFeedItem; the feed list creates one per fetched item and opens its Model.Link on
 * selection.
 */
using App.Core.Model;

namespace App.Core.ViewModel
{
    public class RSSFeedItemViewModel
        : ViewModelBase
    {
        public RSSFeedItem Model { get; set; }

        public RSSFeedItemViewModel(RSSFeedItem rssFeedItemModel)
        {
            Model = rssFeedItemModel;
        }
    }
}
