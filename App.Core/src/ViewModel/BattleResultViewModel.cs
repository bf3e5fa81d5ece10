/*
 * Turns one Battle into scores, percentages, outcomes and uppercase localized labels for the
 * battle result display. It is built either from a Battle already in hand, which makes it ready at
 * once, or from an id, in which case LoadDataCommand fetches the Battle through Comm.Api and sets
 * Model, raising a change for it. Every derived property reads Model again on each get and caches
 * nothing, so none of them works until Model is set. The outcome properties drive the text ones:
 * PlayerBattleResult picks the title, prefix, history score text and share message.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using App.Core.Model;
using System.Linq.Expressions;


namespace App.Core.ViewModel
{
	/// <summary>
	/// Scores and outcome of one battle, built either from a loaded Battle or from an id that
	/// LoadDataCommand fetches.
	/// </summary>
	public class BattleResultViewModel : BattleViewModelBase
	{
		Battle _model;

		/// <summary>
		/// Non-zero only for instances built from an id; 0 tells LoadBattleResultAsync to skip the
		/// fetch.
		/// </summary>
		public int BattleResultId{ get; set; }

		public BattleResultViewModel (Battle model)
		{
			Model = model;
			// A model passed in is complete, so the view is ready without a load.
			IsReady = true;
		}


		/// <summary>
		/// IsReady stays false and Model stays null until LoadDataCommand has fetched the battle
		/// for this id.
		/// </summary>
		public BattleResultViewModel (int resultId)
		{
			BattleResultId = resultId;
		}

		public Battle Model{
			get {
				return _model;
			}
			set {
				
				// Raises the notification only when the new value differs by !=, so setting the
				// same battle again changes nothing visible.
				if (_model != value) {
					_model = value;
					RaisePropertyChanged ("Model");
				}

			}
		}

		public override GalaSoft.MvvmLight.Command.RelayCommand LoadDataCommand {
			get {
				return _loadDataCommand ?? (
					_loadDataCommand = new RelayCommand ( async () => { await LoadBattleResultAsync();})
				);
			}
		}

		async Task LoadBattleResultAsync()
		{
			// An id of 0 means the model was given directly, so there is nothing to fetch.
			if (BattleResultId == 0) {
				return;
			}

			try
			{
				IsBusy = true;
				Model = await Comm.Api.Instance.GetBattle(BattleResultId,"");
				IsReady = true;
			}
			catch (Exception ex)
			{
				// A retry repeats the same fetch, because BattleResultId is unchanged after a
				// failure.
				RetryCommand = LoadDataCommand;
				HandleException(ex);
			}

			// Cleared on both paths; after a failure Model and IsReady keep their earlier values.
			IsBusy = false;
		}

		/// <summary>
		/// Read from the model on every get; while Model is null, as before a fetch completes, this
		/// and the other Model-based getters throw.
		/// </summary>
		public int TotalNumberOfQuestions {
			get {
				return Model.n_questions ;
			}
		}

		/// <summary>
		/// Missing player results give 0 here and in the score and percentage getters, rather than
		/// throwing.
		/// </summary>
		public int PlayerCorrectQuestions {
			get {
				if (Model.PlayerResults == null) {
					return 0;
				}

				return Model.PlayerResults.correct_answers ;
			}
		}

		public int PlayerScore {
			get {
				if (Model.PlayerResults == null) {
					return 0;
				}

				// Shown score is base score plus both bonuses, e.g. 80 + 10 + 5 = 95.
				return  Model.PlayerResults.score + Model.PlayerResults.answer_bonus + Model.PlayerResults.speed_bonus;
			}
		}

		public int PlayerSucceedPercentage {
			get {

				if (Model.PlayerResults == null) {
					return 0;
				}

				// Truncated to a whole percent, e.g. 7 of 9 gives 77; with 0 questions the float
				// result is NaN or infinity before the cast.
				return (int)((float)PlayerCorrectQuestions / TotalNumberOfQuestions * 100f);
			}
		}

		/// <summary>
		/// Returns the model's player as is, with no null check.
		/// </summary>
		public BattlePlayer Player {
			get {
				return Model.Player;
			}
		}

		public bool PlayerHasSpeedBonus {
			get {
				return Model.PlayerResults != null && Model.PlayerResults.speed_bonus > 0;
			}
		}

		public enum BattleResult
		{
			Won,
			Lost,
			Waiting,
			Abandoned
		}

		public BattleResult PlayerBattleResult {
			get {
				// The player's outcome is Waiting until the opponent has results, even if the
				// player's own result is already won.
				if (!HasOpponentResult) {
					return BattleResult.Waiting;
				}

				// Missing player results count as a loss once the opponent has finished.
				if (Model.PlayerResults != null && Model.PlayerResults.won) {
					return BattleResult.Won;
				} else {
					return BattleResult.Lost;
				}
			}
		}

		/// <summary>
		/// False when there is no opponent; otherwise the opponent's own BattleActionExists flag
		/// decides.
		/// </summary>
		public bool PlayerCanExecuteAction{
			get {
				return Opponent != null && Opponent.BattleActionExists;
			}
		}

		/// <summary>
		/// Any outcome other than Won or Lost falls through to the waiting title.
		/// </summary>
		public string  PlayerBattleResultTitle {
			get {
				if (PlayerBattleResult == BattleResult.Won) {
					return TogetherStrings.Localize ("BattleResultPlayerTitleWon").ToUpper ();
				}

				if (PlayerBattleResult == BattleResult.Lost) {
					return TogetherStrings.Localize ("BattleResultPlayerTitleLost").ToUpper ();
				}

				return TogetherStrings.Localize ("BattleResultPlayerTitleWaiting").ToUpper ();
			}
		}

		public string  PlayerBattleResultTitlePrefix {
			get {

				if (PlayerBattleResult == BattleResult.Waiting) {
					return TogetherStrings.Localize ("BattleResultPlayerTitlePrefixWaiting").ToUpper ();
				} else {
					return TogetherStrings.Localize ("BattleResultPlayerTitlePrefix").ToUpper ();
				}
			}
		}

		/// <summary>
		/// Both formats get the player's score first and the opponent's second, e.g. a win of 95 to
		/// 70 fills them as 95 and 70.
		/// </summary>
		public string  PlayerBattleHistoryScoreText {
			get {
				if (PlayerBattleResult == BattleResult.Won) {
					return string.Format(TogetherStrings.Localize ("BattleResultHistoryTextWon"), PlayerScore, OpponentScore);
				}
					
				if (PlayerBattleResult == BattleResult.Lost) {
					return string.Format(TogetherStrings.Localize ("BattleResultHistoryTextLost"), PlayerScore, OpponentScore);
				}

				// Waiting battles have no score text.
				return "";
			}
		}

		/// <summary>
		/// Stays empty for Waiting; the won message gets the player's score and the opponent's
		/// name, the lost message only the name.
		/// </summary>
		public string  PlayerBattleShareMessage {
			get {

				string text = "";
				if (PlayerBattleResult == BattleResult.Won) {
						Console.WriteLine (TogetherStrings.Localize ("SocialMessageBattleResultWon"));
					// Opponent must be set here; a null Opponent throws.
					text = string.Format (TogetherStrings.Localize ("SocialMessageBattleResultWon"),PlayerScore.ToString(),Opponent.Displayname.ToString());
				} 

				if (PlayerBattleResult == BattleResult.Lost) {
						Console.WriteLine (TogetherStrings.Localize ("SocialMessageBattleResultLost"));
					text = string.Format (TogetherStrings.Localize ("SocialMessageBattleResultLost"),Opponent.Displayname.ToString());
				}

				return text;
			}
		}

		public string PlayerBattleResultSpeedBonus {
			get {
				return TogetherStrings.Localize ("BattleResultBonusSpeed").ToUpper ();
			}
		}

		/// <summary>
		/// These labels are localized and uppercased on every get, with ToUpper following the
		/// current culture's casing rules.
		/// </summary>
		public string PlayerBattleResultActionPlay {
			get {
				return TogetherStrings.Localize ("BattleButtonPlay").ToUpper ();
			}
		}
		public string PlayerBattleResultActionChallenge {
			get {
				return TogetherStrings.Localize ("BattleButtonChallenge").ToUpper ();
			}
		}
		public string PlayerBattleResultActionForbidden{
			get {
				return TogetherStrings.Localize ("BattleNoAction").ToUpper ();
			}
		}

		/// <summary>
		/// An opponent can be set while HasOpponentResult is still false, which means they have not
		/// played yet.
		/// </summary>
		public bool HasOpponent {
			get {
				return Model.Opponent != null;
			}
		}

		public bool HasOpponentResult {
			get {
				return Model.OpponentResults != null;
			}
		}

		public int OpponentCorrectQuestions {
			get {
				if (Model.OpponentResults == null) {
					return 0;
				}

				return Model.OpponentResults.correct_answers ;
			}
		}

		/// <summary>
		/// Same truncation as the player's percentage, e.g. 4 of 9 gives 44.
		/// </summary>
		public int OpponentSucceedPercentage {
			get {
				if (Model.OpponentResults == null) {
					return 0;
				}

				return  (int)((float)OpponentCorrectQuestions / TotalNumberOfQuestions * 100f);
			}
		}

		/// <summary>
		/// Same sum of score and both bonuses as PlayerScore, so the two totals compare directly.
		/// </summary>
		public int OpponentScore {
			get {
				if (Model.OpponentResults == null) {
					return 0;
				}

				return Model.OpponentResults.score + Model.OpponentResults.answer_bonus + Model.OpponentResults.speed_bonus;
			}
		}

		public BattlePlayer Opponent {
			get {
				return Model.Opponent;
			}
		}

		public bool OpponentHasSpeedBonus {
			get {
				return Model.OpponentResults != null && Model.OpponentResults.speed_bonus > 0;
			}
		}

		public BattleResult OpponentBattleResult {
			get {
				if (!HasOpponentResult) {
					return BattleResult.Waiting;
				}

				// Only reached when OpponentResults is non-null, so no null check is needed.
				if (Model.OpponentResults.won) {
					return BattleResult.Won;
				} else {
					return BattleResult.Lost;
				}
			}
		}


		/// <summary>
		/// Empty while the opponent has no results, whereas the player title falls back to a
		/// waiting text.
		/// </summary>
		public string  OpponentBattleResultTitle {
			get {
				if (OpponentBattleResult == BattleResult.Won) {
					return TogetherStrings.Localize ("BattleResultOpponentTitleWon").ToUpper ();
				}

				if (OpponentBattleResult == BattleResult.Lost) {
					return TogetherStrings.Localize ("BattleResultOpponentTitleLost").ToUpper ();
				}

				return "";
			}
		}

		public string OpponentBattleResultSpeedBonus {
			get {
				return TogetherStrings.Localize ("BattleResultBonusSpeed").ToUpper ();
			}
		}

		/// <summary>
		/// Not uppercased, unlike the other labels in this class.
		/// </summary>
		public string OpponentBattleResultTextWaiting {
			get {
				return TogetherStrings.Localize ("BattleResultTextWaiting");
			}
		}
	}
}
