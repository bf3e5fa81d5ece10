/*
 * Shows a quiz round's result: a success or failure heading and hint, the count of correct answers
 * out of the total, and a circle filled to the success percentage. Styles and the view model can
 * be assigned before or after inflation. The _layoutInflated flag makes early assignments return
 * without effect, and OnFinishInflate then applies whichever of the two is already set. The
 * AnimationDone flag lets the counting and fill animation run once; any later binding writes the
 * final values directly.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Core;
using App.Core.Helpers;
using App.Core.Styles;
using App.Core.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using HockeyApp;
using Java.Lang;
using Object = Java.Lang.Object;

// ReSharper disable All

namespace App.Views
{
	public class ResultView : LinearLayout
	{
		LinearLayout _rightLayout;
		BaseTextView _succeedTitle;
		BaseTextView _succeedHint;
		LinearLayout _leftLayout;
		CircleFillView _circle;
		BaseTextView _correctAnswersValue;
		View _line3;
		BaseTextView _totalQuestions;
		private BaseStyles _baseStyles;
		private QuizResultViewModel _quizResultViewModel;
		/// <summary>
		/// Public, so a caller can set it to true beforehand and skip the animation entirely.
		/// </summary>
		public bool AnimationDone = false;
		private bool _layoutInflated;

		public ResultView(Context context) : base(context)
		{
			Initialize();
		}

		public ResultView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }

		public ResultView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

		void Initialize()
		{

		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			_succeedTitle = FindViewById<BaseTextView>(Resource.Id.succeedTitle);
			_succeedHint = FindViewById<BaseTextView>(Resource.Id.succeedHint);
			_correctAnswersValue = FindViewById<BaseTextView>(Resource.Id.correctAnswersValue);
			_line3 = FindViewById<View>(Resource.Id.line3);
			_totalQuestions = FindViewById<BaseTextView>(Resource.Id.totalQuestions);
			_circle = FindViewById<CircleFillView>(Resource.Id.circle);

			// The circle starts with no stroke and a value of zero, set without animation, so the
			// first animated fill begins from an empty circle.
			_circle.StrokeWidth = 0;

			_circle.SetValue(0, false);

			// Set before the deferred calls below, which return early while it is false.
			_layoutInflated = true;

			if (_baseStyles != null)
			{
				InitBaseStyles();
			}
			if (_quizResultViewModel != null)
			{
				ViewModelToView();

			}
		}

		public BaseStyles BaseStyles
		{
			get
			{
				return _baseStyles;
			}
			// InitBaseStyles reads _baseStyles without a null check, so both of its callers test
			// it first.
			set
			{
				_baseStyles = value;
				if (_baseStyles != null)
				{
					InitBaseStyles();
				}
			}
		}

		public void InitBaseStyles()
		{
			if (!_layoutInflated)
			{
				return;
			}

			SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());

			_succeedTitle.SetTextColor(_baseStyles.ColorTextOverDark.GetValue());
			_succeedHint.SetTextColor(_baseStyles.ColorTextOverDark.GetValue());
			_correctAnswersValue.SetTextColor(_baseStyles.ColorTextOverDark.GetValue());
			_line3.SetBackgroundColor(_baseStyles.ColorTextOverDark.GetValue());
			_totalQuestions.SetTextColor(_baseStyles.ColorTextOverDark.GetValue());

			_circle.StrokeColor = _baseStyles.ColorBackgroundLayer.GetValue();
			_circle.FillColor = _baseStyles.ColorBackground.GetValue();
		}


		/// <summary>
		/// Write-only. Each non-null assignment re-runs the binding, including before inflation,
		/// when the binding returns early.
		/// </summary>
		public QuizResultViewModel QuizResultViewModel
		{
			set
			{
				_quizResultViewModel = value;
				if (_quizResultViewModel != null)
				{
					ViewModelToView();
				}
			}
		}

		public void ViewModelToView()
		{
			if (!_layoutInflated)
			{
				return;
			}

			// The counter is reset to "0" so the animated count starts from the number on screen.
			// When AnimationDone is already true, the else branch below overwrites it with the
			// final count.
			_correctAnswersValue.Text = 0.ToString();

			_totalQuestions.Text = _quizResultViewModel.TotalQuizQuestions.ToString();

			//ask model if current round was succeeded.
			if (_quizResultViewModel.SuccessCurrentRound)
			{
				_succeedTitle.Text = TogetherStrings.Localize("QuizResultExclamationPositive");
				_succeedHint.Text = TogetherStrings.Localize("QuizResultTextPositive");
			}
			else
			{
				_succeedTitle.Text = TogetherStrings.Localize("QuizResultExclamationNegative");
				_succeedHint.Text = TogetherStrings.Localize("QuizResultTextNegative");
			}

			if (!AnimationDone)
			{
				AnimateResults();
			}
			else
			{
				_circle.SetValue(_quizResultViewModel.SucceedPercentage, false);

				_correctAnswersValue.Text = _quizResultViewModel.TotalCorrectAnswers.ToString();
			}
		}

		private int HighScoreDrawable(ColorName primaryName)
		{
			switch (primaryName)
			{
				case ColorName.PurpleColor:
					return Resource.Drawable.purple_rounded_corners;
				case ColorName.GreenColor:
					return Resource.Drawable.green_rounded_corners;
				case ColorName.PinkColor:
					return Resource.Drawable.pink_rounded_corners;
				case ColorName.OrangeColor:
					return Resource.Drawable.orange_rounded_corners;
				case ColorName.YellowColor:
					return Resource.Drawable.yellow_rounded_corners;
			}

			return Resource.Drawable.purple_rounded_corners;
		}

		/// <summary>
		/// AnimationDone is set as soon as the animations start, not when they finish, so a rebind
		/// during the animation takes the non-animated path. For example, with 7 correct answers,
		/// the label counts from 0 to 7 and then bumps, while the circle animates to
		/// SucceedPercentage.
		/// </summary>
		public void AnimateResults()
		{
			if (!AnimationDone)
			{
				AnimationHelper animationHelper = new AnimationHelper();

				animationHelper.IncrementToNumber(_correctAnswersValue, 0, _quizResultViewModel.TotalCorrectAnswers, () =>
				{
					AnimationHelper bumpAnimation = new AnimationHelper();
					bumpAnimation.Bump(_correctAnswersValue, null, 1.5f, 0.8, 0);

				}, 1.0f, 0);

				_circle.SetValue(_quizResultViewModel.SucceedPercentage, true);

				AnimationDone = true;
			}
		}
	}
}
