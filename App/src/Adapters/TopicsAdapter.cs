/*
 * Fills a list of topic bars, each a BarItem view, from a sequence of topic view models, with a
 * possible leading overall-ranking row. The mode passed at construction decides the layout. In
 * Quiz mode each row maps directly to a topic and also shows completion data and the new marker.
 * In other modes row 0 is the overall row and the topics are shifted down by one. Topic images
 * load through an ImageLoader created for each adapter, and rows without an image URL have their
 * icon cleared.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using Ixsavik.Toolkit;
using System;
using System.Linq;
using System.Collections.Generic;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Core.Model;
using App.Views;

namespace App.Adapters
{
    /// <summary>
    /// In Ranking mode, row 0 is an extra overall ranking row and topics start at row 1.
    /// </summary>
    class TopicsAdapter : BaseAdapter
    {
        Activity _context;
        IEnumerable<TopicViewModel> _topics;
        TopicsViewModel.TopicsMode _mode;
        ImageLoader _imageLoader;

        /// <summary>
        /// These are view-type values, so each one must stay below ViewTypeCount for the modes in
        /// which it is returned.
        /// </summary>
        const int TYPE_TOPIC = 0;
        const int TYPE_OVERALL_RANKING = 1;

        public TopicsAdapter(Activity context, IEnumerable<TopicViewModel> topics, TopicsViewModel.TopicsMode mode)
        {
            _context = context;
            _topics = topics;
            _mode = mode;
            _imageLoader = new ImageLoader(context, 300);
        }

        /// <summary>
        /// Ranking mode can return both view types, so it declares 2. Every other mode declares 1.
        /// </summary>
        public override int ViewTypeCount
        {
            get
            {
                return _mode == TopicsViewModel.TopicsMode.Ranking ? 2 : 1;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Any mode other than Quiz treats row 0 as the overall row, so Count must add
            // that row in the same modes.
            if (_mode != TopicsViewModel.TopicsMode.Quiz)
            {
                if (position == 0)
                {
                    return TYPE_OVERALL_RANKING;
                }
            }
            return TYPE_TOPIC;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position < 0)
            {
                return null;
            }

            // The content is filled only when the inflated view is a BarItem. Any other view is
            // returned as it came.
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.TopicItemView, parent, false);

            if (view is BarItem barItemView)
            {
                var type = GetItemViewType(position);
                if (type == TYPE_TOPIC)
                {
                    TopicViewModel topic = null;
                    TopicCompletionViewModel topicCompletion = null;
                    var realPosition = 0;
                    var isTopicNew = false;
                    if (_mode == TopicsViewModel.TopicsMode.Quiz)
                    {
                        realPosition = position;
                        // ElementAt uses the indexer when the sequence is a list. On other
                        // sequences it enumerates from the start for every row.
                        topic = _topics.ElementAt(realPosition);
                        topicCompletion = topic.CompletionViewModel;
                        isTopicNew = topic.Model.IsNew;
                    }
                    else
                    {
                        // Shifts by one to skip the overall row; completion data and the new flag
                        // are shown only in Quiz mode.
                        realPosition = position - 1;
                        topic = _topics.ElementAt(realPosition);
                    }
                    var schema = topic.Model.GetSchema();
                    var imageUrl = topic.Model.Image;
                    // A missing name becomes an empty title. Other names are upper-cased with the
                    // invariant culture.
                    var title = topic.Model.Name?.ToUpperInvariant() ?? string.Empty;
                    barItemView.UpdateViewContent(schema, title, true, true, isTopicNew, topicCompletion);

                    if (imageUrl != null)
                    {
                        // The icon drawable is passed as the image loader's fallback image.
                        _imageLoader.DisplayImage(imageUrl, barItemView.IconImageView, Resource.Drawable.icon);
                    }
                    else
                    {
                        // Resource id 0 clears the icon, so a recycled bar does not keep the
                        // previous topic's image.
                        barItemView.IconImageView.SetImageResource(0);
                    }
                }
                else if (type == TYPE_OVERALL_RANKING)
                {
                    // The overall row always uses the same yellow schema and a localized title in
                    // upper case. It passes false where topic rows pass true.
                    var schema = BaseStyles.GetSchema(ColorName.YELLOW_MEDIUM, ColorName.YELLOW_LIGHT);
                    barItemView.UpdateViewContent(schema, "RankingTopicsOverallItemTitle".Localize().ToUpper(), false, true, false);
                }
            }

            return view;
        }

        public override int Count
        {
            get
            {
                if (_mode == TopicsViewModel.TopicsMode.Ranking)
                {
                    if (_topics == null)
                    {
                        return 0;
                    }
                    // The extra one is the overall-ranking row at position 0. Count() on a
                    // sequence that is not a collection enumerates it on every call.
                    return _topics.Count() + 1;
                }
                
                if (_topics == null)
                {
                    return 0;
                }
                return _topics.Count();
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Declares stable ids even though the id is just the row position.
        /// </summary>
        public override bool HasStableIds => true;
    }
}
