using System;
using System.Collections.Generic;
using CommonServiceLocator;

using GalaSoft.MvvmLight.Ioc;

namespace App.Core.ViewModel
{
    /// <summary>
    /// Holds the string keys that the navigation service uses to pick pages, plus the names of page
    /// parameters. Each key must match the key registered for its page. Keys must stay unique,
    /// because navigation is looked up by value.
    /// </summary>
    public class ViewModelLocator
    {
        #region Const
        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string TopicsPageKey = "PageTopics";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string TopicPageKey = "PageTopic";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string RSSFeedItemsPageKey = "PageRSSFeedItems";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string UsefulLinksPageKey = "PageUsefulLinks";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string QuizPageKey = "PageQuiz";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string QuizResultPageKey = "PageQuizResult";


        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string LoginPageKey = "PageLogin";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string RankingPageKey = "PageRanking";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string RankingTopicsPageKey = "RankingTopicsPage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string SharePageKey = "PageSharing";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string ProfilePageKey = "ProfilePage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string ProfileEditPageKey = "PageProfileEdit";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string ContributePageKey = "PageContribute";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string ChangeLanguagePageKey = "ChangeLanguagePage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string BattleHomePageKey = "BattleHomePage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string BattleMatchPageKey = "BattleMatchPage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string BattleResultPageKey = "BattleResultPage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string BattleHistoryResultKey = "BattleHistoryResultPage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string BattleSearchPageKey = "BattleSearchPage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string BattleHistoryPageKey = "BattleHistoryPage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string BattleFacebookFriendsPageKey = "BattleFacebookFriendsPage";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string FavoriteFurtherInfosPageKey = "PageFavoriteFurtherInfos";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string FavoriteFurtherInfoPageKey = "PageFavoriteFurtherInfo";

        /// <summary>
        /// 页面 Key。
        /// </summary>
        public const string AboutPageKey = "PageAbout";

        /// <summary>
        /// 页面参数。
        /// </summary>
        public const string ShouldScrollToChallengesListParam = "ShouldScrollToChallengesList";

        /// <summary>
        /// 页面参数。
        /// </summary>
        public const string BattleResultIdParam = "BattleResultId";

        /// <summary>
        /// 页面参数。
        /// </summary>
        public const string BattleHomeIsChallenge = "BattleHomeIsChallenge";
        #endregion

        /// <summary>
        /// Runs once, before the first use of the type. It sends the common service locator to the
        /// same SimpleIoc container that the view models resolve services from, so both lookups see
        /// the same registrations.
        /// </summary>
        static ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator());
        }

        /// <summary>
        /// SimpleIoc implements no IServiceLocator of CommonServiceLocator 2, so this hands its calls on.
        /// </summary>
        class SimpleIocServiceLocator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key)
            {
                return SimpleIoc.Default.GetInstance(serviceType, key);
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return SimpleIoc.Default.GetAllInstances(serviceType);
            }
        }
    }
}
