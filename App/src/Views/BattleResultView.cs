/*
 * Shows the result of a two-player battle: the player's outcome image and title, score, correct
 * answers and a success circle, with the opponent's figures in a second column that is replaced by
 * a waiting message until the player's result is known. Rendering needs three things that can
 * arrive in any order: inflation (OnFinishInflate), the BaseStyles setter and the view model
 * setter. Each arrival calls InitBaseStyles and/or ViewModelToView, and those return early until
 * their prerequisites exist. ViewModelToView fills labels and visibility, resets the counters to
 * zero, then either starts AnimateResults or writes final numbers directly when AnimationDone is
 * already true.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using GalaSoft.MvvmLight.Helpers;

using App.Core;
using App.Core.ViewModel;
using App.Core.Styles;

namespace App.Views
{
	public class BattleResultView : LinearLayout
	{
		private LinearLayout _topLayout;
		private ImageView _resultImageView;
		private BaseTextView _resultTitle;
		private BaseTextView _resultTitlePrefix;

		private LinearLayout _rightLayout;
		private BaseTextView _scoreTitle;
		private BaseTextView _scoreValue;
		private BaseTextView _speedBonus;
		private View _verticalLine;

		private LinearLayout _leftLayout;
		private BaseTextView _correctAnswersValue;
		private View _line3;
		private BaseTextView _totalQuestions;
		private CircleFillView _circle;

		private BaseStyles _baseStyles;

		private LinearLayout _opponentLayout;
		private BaseTextView _opponentResultTitle;
		private BaseTextView _opponentResultTitlePrefix;
		private BaseTextView _opponentScoreTitle;
		private BaseTextView _opponentScoreValue;
		private BaseTextView _opponentSpeedBonus;
		private View _opponentVerticalLine;
		private BaseTextView _opponentCorrectAnswersValue;
		private View _opponentLine3;
		private BaseTextView _opponentTotalQuestions;
		private CircleFillView _opponentCircle;
		private BaseTextView _resultTextWaiting;

		private BattleResultViewModel _battleResultViewModel;
		/// <summary>
		/// Becomes true only in OnFinishInflate, after all child lookups, and is the guard both
		/// InitBaseStyles and ViewModelToView check first.
		/// </summary>
		private bool _layoutInflated;

		/// <summary>
		/// Set by AnimateResults; once true, ViewModelToView writes final numbers without
		/// animating. It is a public field, so a caller can set it before binding to skip the
		/// animation.
		/// </summary>
		public bool AnimationDone = false;

		public BattleResultView(Context context) : base(context) {
			Initialize();
		}

		public BattleResultView(Context context, IAttributeSet attrs) : base(context, attrs) {
			Initialize();
		}

		public BattleResultView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
			Initialize();
		}

		private void Initialize() {

		}

		/// <summary>
		/// Captures every child by its Resource.Id and sets the two localized points captions, then
		/// applies any styles or view model that were assigned before inflation.
		/// </summary>
		protected override void OnFinishInflate() {
			base.OnFinishInflate();

			// find child view

			_topLayout = FindViewById<LinearLayout>(Resource.Id.line1);
			_resultImageView = FindViewById<ImageView>(Resource.Id.result_image);
			_resultTitle = FindViewById<BaseTextView>(Resource.Id.result_title);
			_resultTitlePrefix = FindViewById<BaseTextView>(Resource.Id.result_title_prefix);

			_rightLayout = FindViewById<LinearLayout>(Resource.Id.result_stats_second);
			_scoreTitle = FindViewById<BaseTextView>(Resource.Id.result_score_title);
			_scoreTitle.Text = TogetherStrings.Localize("QuizResultPoints");
			_scoreValue = FindViewById<BaseTextView>(Resource.Id.result_score_value);
			_verticalLine = FindViewById<View>(Resource.Id.result_vertical_line);

			_leftLayout = FindViewById<LinearLayout>(Resource.Id.result_stats_first);
			_correctAnswersValue = FindViewById<BaseTextView>(Resource.Id.result_correct_answers_value);
			_line3 = FindViewById<View>(Resource.Id.result_line_3);
			_totalQuestions = FindViewById<BaseTextView>(Resource.Id.result_total_questions);
			_circle = FindViewById<CircleFillView>(Resource.Id.result_circle);
			// Both circles start at 0, so that AnimateResults later moves them from empty to the
			// percentage.
			_circle.StrokeWidth = 0;
			_circle.SetValue(0, false);

			_speedBonus = FindViewById<BaseTextView>(Resource.Id.result_speed_bonus);

			_opponentLayout = FindViewById<LinearLayout>(Resource.Id.battle_column2);
			_opponentResultTitle = FindViewById<BaseTextView>(Resource.Id.result_title2);
			_opponentResultTitlePrefix = FindViewById<BaseTextView>(Resource.Id.result_title_prefix2);
			_opponentScoreTitle = FindViewById<BaseTextView>(Resource.Id.result_score_title2);
			_opponentScoreTitle.Text = TogetherStrings.Localize("QuizResultPoints");
			_opponentScoreValue = FindViewById<BaseTextView>(Resource.Id.result_score_value2);
			_opponentVerticalLine = FindViewById<View>(Resource.Id.result_vertical_line2);
			_opponentCorrectAnswersValue = FindViewById<BaseTextView>(Resource.Id.result_correct_answers_value2);
			_opponentLine3 = FindViewById<View>(Resource.Id.result_line_3_2);
			_opponentTotalQuestions = FindViewById<BaseTextView>(Resource.Id.result_total_questions2);
			_opponentCircle = FindViewById<CircleFillView>(Resource.Id.result_circle2);
			_opponentCircle.StrokeWidth = 0;
			_opponentCircle.SetValue(0, false);
			_opponentSpeedBonus = FindViewById<BaseTextView>(Resource.Id.result_speed_bonus2);

			_resultTextWaiting = FindViewById<BaseTextView>(Resource.Id.result_text_waiting);

			// Set only after every child has been looked up, so InitBaseStyles and ViewModelToView
			// never touch a field that is still null, and before they are called, so they apply.
			_layoutInflated = true;

			// Setters called before inflation stored their value but rendered nothing, because
			// _layoutInflated was false, so the deferred work is done here.
			if (_baseStyles != null) {
				InitBaseStyles();
			}

			if (_battleResultViewModel != null) {
				ViewModelToView();
			}
		}

		public BaseStyles BaseStyles {
			get {
				return _baseStyles;
			}
			// Applies colours, then re-renders content, since ViewModelToView returns early while
			// _baseStyles is null. Assigning null stores it but leaves the current colours on
			// screen.
			set {
				_baseStyles = value;
				if (_baseStyles != null) {
					InitBaseStyles();
					ViewModelToView();
				}
			}
		}

		/// <summary>
		/// Only inflation is checked here, so _baseStyles must already be non-null when this is
		/// called directly. The two columns swap roles: the player area uses ColorBackgroundLayer
		/// with Shade2 separators and circle stroke, while the opponent column uses Shade2 with
		/// ColorBackgroundLayer separators and stroke, so lines contrast with their own column.
		/// </summary>
		public void InitBaseStyles() {
			if (!_layoutInflated) {
				return;
			}

			// player section

			this.SetBackgroundColor(_baseStyles.ColorBackgroundLayer.GetValue());

			_resultTitle.SetTextColor(_baseStyles.ColorText.GetValue());
			_resultTitlePrefix.SetTextColor(_baseStyles.ColorText.GetValue());

			_scoreTitle.SetTextColor(_baseStyles.ColorText.GetValue());
			_scoreValue.SetTextColor(_baseStyles.ColorText.GetValue());

			_verticalLine.SetBackgroundColor(_baseStyles.Shade2.GetValue());

			_correctAnswersValue.SetTextColor(_baseStyles.ColorText.GetValue());
			_line3.SetBackgroundColor(_baseStyles.ColorText.GetValue());
			_totalQuestions.SetTextColor(_baseStyles.ColorText.GetValue());
			_circle.StrokeColor = _baseStyles.Shade2.GetValue();
			_circle.FillColor = _baseStyles.Expose2.GetValue();

			_speedBonus.SetTextColor(_baseStyles.ColorText.GetValue());

			// opponent section

			_opponentLayout.SetBackgroundColor(_baseStyles.Shade2.GetValue());

			_opponentResultTitle.SetTextColor(_baseStyles.ColorText.GetValue());
			_opponentResultTitlePrefix.SetTextColor(_baseStyles.ColorText.GetValue());
			_opponentScoreTitle.SetTextColor(_baseStyles.ColorText.GetValue());
			_opponentScoreValue.SetTextColor(_baseStyles.ColorText.GetValue());
			_opponentVerticalLine.SetBackgroundColor(_baseStyles.ColorBackgroundLayer.GetValue());
			_opponentCorrectAnswersValue.SetTextColor(_baseStyles.ColorText.GetValue());
			_opponentLine3.SetBackgroundColor(_baseStyles.ColorText.GetValue());
			_opponentTotalQuestions.SetTextColor(_baseStyles.ColorText.GetValue());
			_opponentCircle.StrokeColor = _baseStyles.ColorBackgroundLayer.GetValue();
			_opponentCircle.FillColor = _baseStyles.Expose2.GetValue();
			_opponentSpeedBonus.SetTextColor(_baseStyles.ColorText.GetValue());

			// waiting text

			_resultTextWaiting.SetTextColor(_baseStyles.ColorText.GetValue());
			_resultTextWaiting.SetBackgroundColor(_baseStyles.Shade2.GetValue());
		}

		/// <summary>
		/// Write-only; assigning null stores it, after which ViewModelToView returns early and the
		/// view keeps what it last showed.
		/// </summary>
		public BattleResultViewModel BattleResultViewModel {
			set {
				_battleResultViewModel = value;
                if (_battleResultViewModel != null)
                {
                    ViewModelToView();
                }
			}
		}

		/// <summary>
		/// Renders only when the layout is inflated, the styles are set and both the view model and
		/// its Model exist. Otherwise it returns and leaves the view unchanged.
		/// </summary>
		public void ViewModelToView() {
			if (!_layoutInflated || _baseStyles == null || _battleResultViewModel == null || _battleResultViewModel.Model == null) {
				return;
			}


			_resultTextWaiting.Text = _battleResultViewModel.OpponentBattleResultTextWaiting;

			// For example, PlayerBattleResult == Waiting shows the waiting text and hides the
			// whole opponent column; Won, Lost or any other value does the reverse.
			var showWaitingForOpponent = _battleResultViewModel.PlayerBattleResult == BattleResultViewModel.BattleResult.Waiting;
			_resultTextWaiting.Visibility = showWaitingForOpponent ? ViewStates.Visible : ViewStates.Gone;
			_opponentLayout.Visibility = showWaitingForOpponent ? ViewStates.Gone : ViewStates.Visible;

			// player section

			var drawableId = 0;
			// Every result other than Lost or Won, including Waiting, gets the tie image.
			if (_battleResultViewModel.PlayerBattleResult == BattleResultViewModel.BattleResult.Lost) {
				// IsDarkText selects the _dark drawable variant for each outcome, so the image
				// matches the text colour of the current styles.
				drawableId = _baseStyles.IsDarkText() ? Resource.Drawable.result_battle_lose_dark : Resource.Drawable.result_battle_lose;
			} else if (_battleResultViewModel.PlayerBattleResult == BattleResultViewModel.BattleResult.Won) {
				drawableId = _baseStyles.IsDarkText() ? Resource.Drawable.result_battle_win_dark : Resource.Drawable.result_battle_win;
			} else {
				drawableId = _baseStyles.IsDarkText() ? Resource.Drawable.result_battle_tie_dark : Resource.Drawable.result_battle_tie;
			}
			_resultImageView.SetImageResource(drawableId);

			_resultTitle.Text = _battleResultViewModel.PlayerBattleResultTitle;
			_resultTitlePrefix.Text = _battleResultViewModel.PlayerBattleResultTitlePrefix;

			// opponent section

			_opponentResultTitlePrefix.Text = _battleResultViewModel.Opponent != null ? _battleResultViewModel.Opponent.Displayname : string.Empty;
			_opponentResultTitle.Text = _battleResultViewModel.OpponentBattleResultTitle;

			// initial values

			_totalQuestions.Text = _battleResultViewModel.TotalNumberOfQuestions.ToString();
			_opponentTotalQuestions.Text = _battleResultViewModel.TotalNumberOfQuestions.ToString();

			_scoreValue.Text = 0.ToString();
			_correctAnswersValue.Text = 0.ToString();

			_opponentScoreValue.Text = 0.ToString();
			_opponentCorrectAnswersValue.Text = 0.ToString();

			// Each speed bonus label is hidden with Gone unless its flag is set, but its text is
			// assigned either way.
			_speedBonus.Visibility = _battleResultViewModel.PlayerHasSpeedBonus ? ViewStates.Visible : ViewStates.Gone;
			_speedBonus.Text = _battleResultViewModel.PlayerBattleResultSpeedBonus;
			_opponentSpeedBonus.Visibility = _battleResultViewModel.OpponentHasSpeedBonus ? ViewStates.Visible : ViewStates.Gone;
			_opponentSpeedBonus.Text = _battleResultViewModel.OpponentBattleResultSpeedBonus;

			// animate screen or show proper values if animation already done

			if (!AnimationDone) {
				AnimateResults();
			} else {
				_scoreValue.Text = _battleResultViewModel.PlayerScore.ToString();
				_correctAnswersValue.Text = _battleResultViewModel.PlayerCorrectQuestions.ToString();
				_circle.SetValue(_battleResultViewModel.PlayerSucceedPercentage, false);

				_opponentScoreValue.Text = _battleResultViewModel.OpponentScore.ToString();
				_opponentCorrectAnswersValue.Text = _battleResultViewModel.OpponentCorrectQuestions.ToString();
				_opponentCircle.SetValue(_battleResultViewModel.OpponentSucceedPercentage, false);
			}
		}

		/// <summary>
		/// Dereferences _battleResultViewModel without a null check, so a direct call needs the
		/// view model set and the layout inflated. It starts animations only once per instance,
		/// guarded by AnimationDone.
		/// </summary>
		public void AnimateResults() {
			if (!AnimationDone) {
				// animation for player and opponent

				var animationCorrectValue = new AnimationHelper();
				// Counts the label up from 0 to the target, and the callback passed in bumps that
				// same label.
				animationCorrectValue.IncrementToNumber(_correctAnswersValue, 0, _battleResultViewModel.PlayerCorrectQuestions, () => {
					new AnimationHelper().Bump(_correctAnswersValue);
				});
				_circle.SetValue(_battleResultViewModel.PlayerSucceedPercentage, true);
				_opponentCircle.SetValue(_battleResultViewModel.OpponentSucceedPercentage, true);

				var animationScoreValue = new AnimationHelper();
				// The score counters pass extra arguments 1 and 0.2 that the correct-answer
				// counters leave at their defaults.
				animationScoreValue.IncrementToNumber(_scoreValue, 0, _battleResultViewModel.PlayerScore, () => {
					new AnimationHelper().Bump(_scoreValue);
				}, 1, 0.2);
				var animationSpeedBonus = new AnimationHelper();
				// The bump is started even when the speed bonus label is Gone.
				animationSpeedBonus.Bump(_speedBonus);

				var animationCorrectValueOpponent = new AnimationHelper();
				animationCorrectValueOpponent.IncrementToNumber(_opponentCorrectAnswersValue, 0, _battleResultViewModel.OpponentCorrectQuestions, () => {
					new AnimationHelper().Bump(_opponentCorrectAnswersValue);
				});
				_opponentCircle.SetValue(_battleResultViewModel.OpponentSucceedPercentage, true);

				var animationScoreValueOpponent = new AnimationHelper();
				animationScoreValueOpponent.IncrementToNumber(_opponentScoreValue, 0, _battleResultViewModel.OpponentScore, () => {
					new AnimationHelper().Bump(_opponentScoreValue);
				}, 1, 0.2);
				var animationSpeedBonusOpponent = new AnimationHelper();
				animationSpeedBonusOpponent.Bump(_opponentSpeedBonus);

				// Set as soon as the animations are started, not when they finish, so a render
				// that arrives meanwhile writes the final values directly.
				AnimationDone = true;
			}
		}
	}
}
