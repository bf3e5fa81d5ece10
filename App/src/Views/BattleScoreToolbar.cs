/*
 * Displays a two-player quiz score bar: a countdown, the question number, each side's name, score
 * and penalty bar, plus a status text shown in place of the opponent's details until the opponent
 * has played. OnFinishInflate looks up every child view by id, so the other members need the
 * layout to be inflated first, since the fields stay null until then. The caller then drives the
 * toolbar through the Update methods, passing a BaseStyles instance wherever colors depend on the
 * current theme.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Core.Styles;
using App.Core;

namespace App.Views
{
	public class BattleScoreToolbar : ScoreToolbar
	{
		TextView _countdownView;
		TextView _questionNumberView;
		TextView _userNameView;
		TextView _userScoreView;
		BattleScorePenaltyBar _userPenaltyBar;
		TextView _opponentNameView;
		TextView _opponentScoreView;
		TextView _opponentStatusView;
		BattleScorePenaltyBar _opponentPenaltyBar;
		RelativeLayout _startLayout;
		RelativeLayout _centerLayout;
		TextView _scoreTitleView;
		View _shadow;

		/// <summary>
		/// These overrides give the base toolbar this layout's question-number and user-score views
		/// under its own property names.
		/// </summary>
		protected override TextView QuestionNumberValueView { get { return _questionNumberView; } }

		protected override TextView ScoreValueView { get { return _userScoreView; } }

		/// <summary>
		/// Public so callers can reach the opponent's score view directly, which the base class
		/// does not expose.
		/// </summary>
		public TextView OpponentScoreValueView { get { return _opponentScoreView; } }

		public BattleScoreToolbar(Context context) : base(context) { }

		public BattleScoreToolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public BattleScoreToolbar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		/// <summary>
		/// Each lookup depends on the inflated layout containing a view with that id. The score
		/// title is uppercased after localization, and the user's name slot shows a localized
		/// player label rather than a real name.
		/// </summary>
		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			_shadow = FindViewById<View>(Resource.Id.shadow);
			_countdownView = FindViewById<TextView>(Resource.Id.countdown);
			_questionNumberView = FindViewById<TextView>(Resource.Id.quizStatus);
			_userNameView = FindViewById<TextView>(Resource.Id.userName);
			_userScoreView = FindViewById<TextView>(Resource.Id.userScore);
			_userPenaltyBar = FindViewById<BattleScorePenaltyBar>(Resource.Id.userPenaltyView);
			_opponentNameView = FindViewById<TextView>(Resource.Id.opponentName);
			_opponentScoreView = FindViewById<TextView>(Resource.Id.opponentScore);
			_opponentStatusView = FindViewById<TextView>(Resource.Id.opponentStatus);
			_opponentPenaltyBar = FindViewById<BattleScorePenaltyBar>(Resource.Id.opponentPenaltyView);
			_startLayout = FindViewById<RelativeLayout>(Resource.Id.startLayout);
			_centerLayout = FindViewById<RelativeLayout>(Resource.Id.centerLayout);
			_scoreTitleView = FindViewById<TextView>(Resource.Id.scoreTitle);

			_scoreTitleView.Text = TogetherStrings.Localize("QuizCaptionScore").ToUpper();
			_userNameView.Text = TogetherStrings.Localize("BattleChallengePlayer");
		}

		/// <summary>
		/// Only the countdown changes visibility here; scores and names stay as they are.
		/// </summary>
		public override void UpdateVisiblity(bool visible)
		{
			_countdownView.Visibility = ViewState(visible);
		}

		public override void UpdateColors(BaseStyles styles)
		{
			SetBackgroundColor(styles.ColorBackgroundLayer.GetValue());
			_shadow.SetBackgroundColor(styles.ColorBackgroundLine.GetValue());

			_countdownView.SetTextColor(styles.Shade1.GetValue());
			_startLayout.SetBackgroundColor(styles.Shade2.GetValue());
			_centerLayout.SetBackgroundColor(styles.Shade1.GetValue());

			_scoreTitleView.SetTextColor(styles.ColorText.GetValue());
			_userScoreView.SetTextColor(styles.ColorText.GetValue());
			_opponentScoreView.SetTextColor(styles.ColorText.GetValue());

			_userNameView.SetTextColor(styles.ColorText.GetValue());
			_opponentNameView.SetTextColor(styles.ColorText.GetValue());
			_questionNumberView.SetTextColor(styles.ColorText.GetValue());
			_opponentStatusView.SetTextColor(styles.ColorText.GetValue());

			// Both penalty bars are colored as for a count of zero correct questions.
			_userPenaltyBar.UpdatePenaltyBarColors(0, styles);
			_opponentPenaltyBar.UpdatePenaltyBarColors(0, styles);
		}

		/// <summary>
		/// When animated, the count starts from the number currently shown, so the score view's
		/// text must parse as an integer. For example, with "3" shown and score 7, it counts from 3
		/// up to 7 and then bumps the view. The style argument is not read.
		/// </summary>
		public virtual void UpdateOpponentScore(int score, BaseStyles style, bool animated = true)
		{
			if (animated)
			{
				AnimationHelper animationHelper = new AnimationHelper();
				animationHelper.IncrementToNumber(_opponentScoreView, System.Int32.Parse(_opponentScoreView.Text), score,
					() =>
					{
						AnimationHelper bumpAnimation = new AnimationHelper();
						bumpAnimation.Bump(_opponentScoreView, null, 1.5f, 0.8, 0);
					}, 0.5, 0);
			}
			else
			{
				_opponentScoreView.Text = score.ToString();
			}
		}

		public virtual void UpdateCountdown(int countdown, BaseStyles style, bool animated = true)
		{
			// The color is reset to Shade1 on every call, which undoes an earlier highlight if a
			// later value is above the threshold.
			_countdownView.Text = countdown.ToString();
			_countdownView.SetTextColor(style.Shade1.GetValue());

			// Highlighting applies only when both conditions hold. For example, countdown 6 stays
			// in Shade1 with no bump, while countdown 5 with animated true turns
			// ButtonBackground-colored and bumps.
			if (countdown <= 5 & animated)
			{
				_countdownView.SetTextColor(style.ColorButtonBackground.GetValue());
				AnimationHelper bumpAnimation = new AnimationHelper();
				bumpAnimation.Bump(_countdownView, null, 1.5f, 0.8, 0);
			}
		}

		public virtual void UpdateOpponentName(string opponentName)
		{
			_opponentNameView.Text = opponentName;
		}

		public virtual void UpdateUserPenaltyBar(int correctQuestionCount, BaseStyles styles)
		{
			_userPenaltyBar.UpdatePenaltyBarColors(correctQuestionCount, styles);
		}

		public virtual void UpdateOpponentPenaltyBar(int correctQuestionCount, BaseStyles styles)
		{
			_opponentPenaltyBar.UpdatePenaltyBarColors(correctQuestionCount, styles);
		}

		/// <summary>
		/// If the opponent has not played, their name, score and bar are hidden and the supplied
		/// text is shown instead. Once they have played, the status is cleared to an empty string
		/// and hidden.
		/// </summary>
		public virtual void UpdateOpponentStatus(bool opponentHasPlayed, string opponentHasNotPlayedStr)
		{
			ToggleOpponentViews(opponentHasPlayed);
			_opponentStatusView.Text = opponentHasPlayed ? "" : opponentHasNotPlayedStr;
		}

		/// <summary>
		/// Both bars are initialized with the same question count, so the user's and the opponent's
		/// bars match.
		/// </summary>
		public virtual void UpdateQuestionCount(int quizQuestionCount)
		{
			_userPenaltyBar.InitPenaltyView(quizQuestionCount);
			_opponentPenaltyBar.InitPenaltyView(quizQuestionCount);
		}

		void ToggleOpponentViews(bool opponentHasPlayed)
		{
			if (opponentHasPlayed)
			{
				_opponentNameView.Visibility = ViewStates.Visible;
				_opponentScoreView.Visibility = ViewStates.Visible;
				_opponentPenaltyBar.Visibility = ViewStates.Visible;
				_opponentStatusView.Visibility = ViewStates.Gone;
			}
			else
			{
				_opponentNameView.Visibility = ViewStates.Gone;
				_opponentScoreView.Visibility = ViewStates.Gone;
				_opponentPenaltyBar.Visibility = ViewStates.Gone;
				_opponentStatusView.Visibility = ViewStates.Visible;
			}
		}
	}
}
