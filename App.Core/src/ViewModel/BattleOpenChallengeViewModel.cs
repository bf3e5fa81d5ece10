/*
 * Presents one open battle challenge in a list: it reads the Battle model for opponent, timing and
 * challenger role, turns elapsed time into localized labels, and passes navigate or cancel
 * requests to the parent BattleHomeViewModel by setting an id on it and running its command.
 * Elapsed time is measured against a clock value fixed when the object is built.
 */
using System;
using App.Core.Model;
using App.Core;

namespace App.Core.ViewModel
{
	public class BattleOpenChallengeViewModel
	{
		private Battle _battle;
		/// <summary>
		/// Seven days; a challenger may cancel their own challenge only once this much time has
		/// passed since it was created.
		/// </summary>
		private static readonly TimeSpan _timeAllowedToDelete = new TimeSpan(7, 0, 0, 0);
		private DateTime _lastLoadingTimestamp;
		private BattleHomeViewModel _parentViewModel;
		private DateTime _currentTime;
		private ILocaleHelper _localeHelper;

		public BattleOpenChallengeViewModel(Battle battle, DateTime lastLoadingTimestamp, BattleHomeViewModel parentViewModel, DateTime? currentTime = null, ILocaleHelper localeHelper = null)
		{
			_battle = battle;
			_lastLoadingTimestamp = lastLoadingTimestamp;
			_parentViewModel = parentViewModel;
			// The clock is captured once here, so every elapsed-time label and cancel check uses
			// this instant, not the time the property is read.
			_currentTime = currentTime ?? DateTime.Now;
			_localeHelper = localeHelper ?? new DefaultLocaleHelper();
		}

		public int BattleId
		{
			get { return _battle.Id; }
		}

		public DateTime ChallengeTime
		{
			get { return _battle.Created; }
		}

		public string OpponentName
		{
			get
			{			
				return _battle.Opponent == null ? _localeHelper.Localize("BattleChallengeLabelWaitingPlayer") : _battle.Opponent.Displayname;
			}
		}

		public string OpponentFightWon
		{
			get
			{
				return _battle.Opponent == null ? "?" : _battle.Opponent.FightsWon.ToString();
			}
		}

		public string OpponentFightLost
		{
			get
			{
				return _battle.Opponent == null ? "?" : _battle.Opponent.FightsLost.ToString();
			}
		}

		public string EllapsedTimeText
		{
			get
			{
				// No closing opponent yet means the challenge is shown as a random one.
				if (_battle.OpponentCloser == null)
				{
					return _localeHelper.Localize("BattleChallengeLabelRandom");
				}
				else
				{
					return FormatEllapsedTimeWithOpponentText();
				}
			}
		}

		public bool IsCurrentPlayerChallenger
		{
			get
			{
				return _battle.OpponentOpener.Id == _battle.Player.Id;
			}
		}

		public bool CanCancelBattle
		{
			get
			{
				TimeSpan ellapsedTime = GetEllapsedTime();

				// A challenged player can always reject, but the challenger must wait; for
				// example, created 6 days 23 hours ago gives false, exactly 7 days gives true.
				if (!IsCurrentPlayerChallenger)
				{
					return true;
				}

				return ellapsedTime >= _timeAllowedToDelete;
			}
		}

		public string CancelButtonValue
		{
			get
			{
				if (CanCancelBattle)
				{
					return LoggedInPlayerIsChallenger(_battle) ? _localeHelper.Localize("BattleButtonCancel") : _localeHelper.Localize("BattleButtonReject");
				}

				return "";
			}
		}

		public bool IsNewChallenged
		{
			get  
			{
				return _battle.Created > _lastLoadingTimestamp && !IsCurrentPlayerChallenger;
			}
		}

		private TimeSpan GetEllapsedTime()
		{
			return _currentTime - _battle.Created;
		}

		private string FormatEllapsedTimeWithOpponentText()
		{
			TimeSpan ellapsedTime = GetEllapsedTime();

			bool userIsChallenger = LoggedInPlayerIsChallenger(_battle);

			// Days, then whole hours, pick the label: 1 day 3 hours gives the day label with 1, 2
			// hours 30 minutes the hour label with 2, and 45 minutes a "now" label.
			if (ellapsedTime.Days == 0)
			{
				if (ellapsedTime.Hours > 0) // X heures
				{
					return string.Format(userIsChallenger ? _localeHelper.Localize("BattleChallengeLabelChallengerHour") : _localeHelper.Localize("BattleChallengeLabelChallengedHour"), ellapsedTime.Hours);
				}
				else if (!userIsChallenger) // Moins d'une heure
				{
					return _localeHelper.Localize("BattleChallengeLabelChallengedNow");
				}
				else
				{
					return _localeHelper.Localize("BattleChallengeLabelChallengerNow");
				}
			}
			else // X jours
			{
				return string.Format(userIsChallenger ? _localeHelper.Localize("BattleChallengeLabelChallengerDay") : _localeHelper.Localize("BattleChallengeLabelChallengedDay"), ellapsedTime.Days);
			}
		}
		private bool LoggedInPlayerIsChallenger(Battle battle)
		{
			return battle.OpponentOpener == battle.Player;
		}

		public void NavigateToBattle(int battleId)
		{
			// The id is stored on the parent before its command runs with a null parameter, so the
			// id is the only way this call says which battle is meant.
			_parentViewModel.NavigateToBattleId = battleId;
			_parentViewModel.NavigateToBattleCommand.Execute(null);
		}

		public void CancelBattle(int battleId)
		{
			_parentViewModel.CancelBattleId = battleId;
			_parentViewModel.CancelBattleCommand.Execute(null);
		}
	}
}
