/*
 * Home tab with five menu buttons: single player, multiplayer, favorites, contribute and ranking.
 * Every button gets the same flat colour, a localized upper-case title and an icon. Each click is
 * forwarded to a public EventHandler field set by the host, and the tap is ignored while that
 * field is null. NewChallengeCount is read only in OnResume and shown on the multiplayer button,
 * so the host has to set it before the fragment resumes.
 */
using System;
using Android.OS;
using Android.Views;
using App.Views;
using Android.Support.V4.App;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;

namespace App.Fragments
{
	public class HomeFirstTabFragment : Fragment 
    {
        /// <summary>
        /// These are plain delegate fields, not events, so the host can assign or overwrite them
        /// directly. The click lambdas read them at tap time, so setting them after OnCreateView
        /// still works.
        /// </summary>
        public EventHandler TopicQuizButtonTapped;
        public EventHandler BattleModeButtonTapped;
        public EventHandler ContributeButtonTapped;
        public EventHandler FavoriteFurtherInfosButtonTapped;
        public EventHandler RankingButtonTapped;

		private HomeButton _topicQuizButton;
		private HomeButton _battleModeButton;
		private HomeButton _contributeButton;
		private HomeButton _favoriteFurtherInfosButton;
        private HomeButton _rankingButton;

        /// <summary>
        /// Pushed to the battle button only in OnResume. Changing it while the fragment is resumed
        /// does not update the display until the next resume.
        /// </summary>
        public int NewChallengeCount { get; set;}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_home_first_buttons, container, false);

            _topicQuizButton = view.FindViewById<HomeButton>(Resource.Id.include_home_first_tab_topic_quiz);
            _battleModeButton = view.FindViewById<HomeButton>(Resource.Id.include_home_first_tab_battle_mode);
            _favoriteFurtherInfosButton = view.FindViewById<HomeButton>(Resource.Id.fragment_home_first_buttons_favorites);
            _contributeButton = view.FindViewById<HomeButton>(Resource.Id.include_home_first_tab_contribute);
            _rankingButton = view.FindViewById<HomeButton>(Resource.Id.include_home_first_tab_ranking);

            // Passing the same colour for both gradient ends gives a flat colour.
            var homeGradient = BaseStyles.GetSchema(ColorName.gradient1First, ColorName.gradient1First);

            // All five buttons receive the same flags and a null last argument; only the title
            // differs between them.
            _topicQuizButton.BarItemView.UpdateViewContent(
                homeGradient,
                TogetherStrings.Localize("HomeButtonSinglePlayer").ToUpper(), 
                true, 
                false, 
                false,
                null);
            
            _battleModeButton.BarItemView.UpdateViewContent(
                homeGradient, 
                TogetherStrings.Localize("HomeButtonMultiPlayer").ToUpper(), 
                true, 
                false, 
                false,
                null);
            
            _favoriteFurtherInfosButton.BarItemView.UpdateViewContent(
                homeGradient, 
                TogetherStrings.Localize("HomeButtonFavoriteFurtherInfos").ToUpper(), 
                true, 
                false, 
                false,
                null);
            
            _contributeButton.BarItemView.UpdateViewContent(
                homeGradient, 
                TogetherStrings.Localize("HomeButtonContribute").ToUpper(), 
                true, 
                false, 
                false,
                null);
            
            _rankingButton.BarItemView.UpdateViewContent(
                homeGradient, 
                TogetherStrings.Localize("HomeButtonRank").ToUpper(), 
                true, 
                false, 
                false,
                null);

            _topicQuizButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_brain);
            _battleModeButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_crossswords);
            _favoriteFurtherInfosButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_star_bubble);
            _contributeButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_pencil_bubble);
            _rankingButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_star_trophy);

            // The lambdas are attached to the buttons inflated by this call. Each OnCreateView
            // inflates new buttons, so handlers never pile up on a single button.
            _topicQuizButton.Click += (sender, e) =>
            {
                if (TopicQuizButtonTapped != null)
                {
                    TopicQuizButtonTapped(sender, e);
                }
            };

            _battleModeButton.Click += (sender, e) =>
            {
                if (BattleModeButtonTapped != null)
                {
                    BattleModeButtonTapped(sender, e);
                }
            };

            _favoriteFurtherInfosButton.Click += (sender, e) =>
            {
                if (FavoriteFurtherInfosButtonTapped != null)
                {
                    FavoriteFurtherInfosButtonTapped(sender, e);
                }
            };

            _contributeButton.Click += (sender, e) =>
            {
                if (ContributeButtonTapped != null)
                {
                    ContributeButtonTapped(sender, e);
                }
            };

            _rankingButton.Click += (sender, e) =>
            {
                if (RankingButtonTapped != null)
                {
                    RankingButtonTapped(sender, e);
                }
            };

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // _battleModeButton is set in OnCreateView, which runs before OnResume in the fragment
            // lifecycle.
            _battleModeButton.BarItemView.UpdateNewChallengeCount(NewChallengeCount);
        }
	}
}
