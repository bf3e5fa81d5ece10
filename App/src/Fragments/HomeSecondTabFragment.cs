/*
 * Home tab with three buttons for useful links, a video and news, built the same way as the first
 * tab. Each inflated button gets a flat colour, a localized upper-case title and an icon, and each
 * tap is forwarded to a public EventHandler field that stays null until the host sets it. Unlike
 * the first tab, it has no counter and does nothing in OnResume.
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
	public class HomeSecondTabFragment : Fragment 
    {
        public EventHandler UsefulLinksButtonTapped;
        public EventHandler TamaVideoButtonTapped;
        public EventHandler NewsButtonTapped;

		private HomeButton _usefulLinksButton;
		private HomeButton _tamaVideoButton;
		private HomeButton _newsButton;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_home_second_buttons, container, false);

            _usefulLinksButton = view.FindViewById<HomeButton>(Resource.Id.fragment_home_second_buttons_useful_links);
            _tamaVideoButton = view.FindViewById<HomeButton>(Resource.Id.fragment_home_second_buttons_tama_video);
            _newsButton = view.FindViewById<HomeButton>(Resource.Id.fragment_home_second_buttons_news);

            // gradient0First at both ends gives a flat colour, different from the first tab's
            // gradient1First.
            var homeGradient = BaseStyles.GetSchema(ColorName.gradient0First, ColorName.gradient0First);
            // All three buttons receive the same flags and a null last argument; only the title
            // and gradient source are set per button.
            _usefulLinksButton.BarItemView.UpdateViewContent(
                homeGradient,
                TogetherStrings.Localize("HomeButtonUsefulLinks").ToUpper(), 
                true, 
                false, 
                false,
                null);

            _tamaVideoButton.BarItemView.UpdateViewContent(
                homeGradient, 
                TogetherStrings.Localize("HomeButtonTamaVideo").ToUpper(), 
                true, 
                false, 
                false,
                null);

            _newsButton.BarItemView.UpdateViewContent(
                homeGradient, 
                TogetherStrings.Localize("HomeButtonNews").ToUpper(), 
                true, 
                false, 
                false,
                null);

            // Icons are set after UpdateViewContent, directly on each button's icon view.
            _usefulLinksButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_oren);
            _tamaVideoButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_film_bubble);
            _newsButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_book_bubble);

            // The field is checked at tap time rather than when the lambda is added, so a handler
            // assigned after the view is created still receives taps. While it is null, a tap does
            // nothing.
            _usefulLinksButton.Click += (sender, e) =>
            {
                if (UsefulLinksButtonTapped != null)
                {
                    UsefulLinksButtonTapped(sender, e);
                }
            };

            _tamaVideoButton.Click += (sender, e) =>
            {
                if (TamaVideoButtonTapped != null)
                {
                    TamaVideoButtonTapped(sender, e);
                }
            };

            _newsButton.Click += (sender, e) =>
            {
                if (NewsButtonTapped != null)
                {
                    NewsButtonTapped(sender, e);
                }
            };

            return view;
        }
	}
}
