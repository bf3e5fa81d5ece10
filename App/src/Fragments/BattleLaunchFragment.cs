/*
 * Plays an intro animation for a battle. A loading text and an icon start off-screen on opposite
 * sides, slide to the centre, pause, and then slide out past the opposite edges, after which
 * AnimationDone fires. The view model comes from FragmentCache, and its styles choose the text
 * colour and which icon variant to show. Each delay sleeps on a thread-pool thread and then moves
 * back to the UI thread to start the animators, and it skips the work if the fragment no longer
 * has an activity.
 */
using System;
using System.Threading;
using Android.Animation;
using Android.OS;
using Android.Views;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;
using Ixsavik.Toolkit;
using GalaSoft.MvvmLight;
using Android.Widget;
using App.Views;
using Android.Graphics.Drawables;

namespace App.Fragments
{
	public class BattleLaunchFragment : BaseFragment
	{
		public event EventHandler AnimationDone;
		/// <summary>
		/// Both values are in milliseconds: the first is the initial delay and also the length of
		/// each slide, and the second is the pause at the centre.
		/// </summary>
		const int ANIMATION_DURATION = 300;
		const int ANIMATION_BREAK = 2000;
		const string BATTLE_VIEW_MODEL_KEY = "BattleViewModelKey";

		#region UI References

		BaseTextView _battleIntroAnimationText;
		ImageView _battleIntroAnimationImage;

		#endregion

		/// <summary>
		/// Natural widths of the text and the image and the screen width, captured once in
		/// InitializeView and used for every animation target.
		/// </summary>
		int _imageWidth;
		int _textWidth;
		int _screenWidth;

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.content_battle_intro_anim;
			}
		}

		#region ViewModel

		BattleViewModel BattleViewModel
		{
			get
			{ 
				return _viewModelBase as BattleViewModel;
			}
		}

		#endregion

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The view model is handed over through FragmentCache under this key; if nothing is
			// stored there, both the view model and the styles stay null.
			_viewModelBase = FragmentCache.Instance.GetFragmentParameter(BATTLE_VIEW_MODEL_KEY) as BattleViewModel;
			_baseStyles = BattleViewModel != null ? BattleViewModel.Styles : null;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = base.OnCreateView(inflater, container, savedInstanceState);

			_battleIntroAnimationText = view.FindViewById<BaseTextView>(Resource.Id.battle_intro_anim_text);
			_battleIntroAnimationText.Text = TogetherStrings.Localize("BattleLaunchTextLoading");
			_battleIntroAnimationImage = view.FindViewById<ImageView>(Resource.Id.battle_intro_anim_image);

			InitializeView();
			PerformFirstAnimation();
			InitBaseStyles();

			return view;
		}

		void InitializeView()
		{
			// Measure(0, 0) gives each view's natural width before layout, so the centre positions
			// can be computed.
			_battleIntroAnimationText.Measure(0, 0);
			_battleIntroAnimationImage.Measure(0, 0);
			_textWidth = _battleIntroAnimationText.MeasuredWidth;
			_imageWidth = _battleIntroAnimationImage.MeasuredWidth;
			_screenWidth = Resources.DisplayMetrics.WidthPixels;

			// The text starts just past the right edge and the image a full screen width to the
			// left.
			_battleIntroAnimationText.SetX(_screenWidth);
			_battleIntroAnimationImage.SetX(-_screenWidth);
		}

		void PerformFirstAnimation()
		{
			ThreadPool.QueueUserWorkItem(_o =>
			{
				Thread.Sleep(ANIMATION_DURATION);
				if (Activity == null)
				{
					return;
				}
                
				Activity.RunOnUiThread(() =>
				{ 
					// Integer division centres each view; for example, a 1080 px screen and 400 px
					// text give 540 − 200 = 340.
					ObjectAnimator textAnim = ObjectAnimator.OfFloat(_battleIntroAnimationText, "x", (_screenWidth / 2) - (_textWidth / 2));
					ObjectAnimator imageAnim = ObjectAnimator.OfFloat(_battleIntroAnimationImage, "x", (_screenWidth / 2) - (_imageWidth / 2));

					AnimationHelper.AnimateViews(HandleFirstAnimationDone, ANIMATION_DURATION, textAnim, imageAnim);
				});
			});
		}

		public override void InitBaseStyles()
		{
			base.InitBaseStyles();

			_battleIntroAnimationText.SetTextColor(_baseStyles.ColorText.GetValue());
			Drawable drawable;
			if (_baseStyles.IsDarkText())
			{ 
				drawable = Resources.GetDrawable(Resource.Drawable.icon_battle_load);  
				// 255 × 0.65 truncates to an alpha of 165, which dims the dark icon.
				drawable.Alpha = (int)(255 * .65);
			}
			else
			{  
				drawable = Resources.GetDrawable(Resource.Drawable.icon_battle_load_white);
			}

			_battleIntroAnimationImage.SetImageDrawable(drawable);
		}

		void PerformSecondAnimation()
		{ 
			// Moving to minus its own width puts the text fully past the left edge, while the
			// image exits past the right edge.
			ObjectAnimator textAnim = ObjectAnimator.OfFloat(_battleIntroAnimationText, "x", -_textWidth);
			ObjectAnimator imageAnim = ObjectAnimator.OfFloat(_battleIntroAnimationImage, "x", _screenWidth + _imageWidth);

			AnimationHelper.AnimateViews(AnimationDone, ANIMATION_DURATION, textAnim, imageAnim);
		}
 
		void HandleFirstAnimationDone(object sender, EventArgs e)
		{
			ThreadPool.QueueUserWorkItem(_o =>
			{
				Thread.Sleep(ANIMATION_BREAK);
				if (Activity == null)
				{
					return;
				}

				Activity.RunOnUiThread(() =>
				{ 
					PerformSecondAnimation();
				}); 
			});
		}


		void HandleSecondAnimationDone(object sender, EventArgs e)
		{
			if (AnimationDone != null)
			{
				AnimationDone(this, e);
			}
		}
	}
}
