/*
 * Drives the battle home screen: it pushes pending fights to the server, downloads the open
 * challenges and counts those flagged as new against a stored time. It can also cancel a challenge
 * and then reload. Loading and cancelling share the inherited IsBusy and IsReady flags, so only
 * one of them runs at a time. A cancel must clear IsBusy before its follow-up reload, or the
 * reload's busy guard would skip it. When JumpToResult is set above zero before a load, that
 * battle's result is opened once the list arrives.
 */
using System;
using System.Threading.Tasks;
using App.Core.Model;
using System.Collections.Generic;
using App.Core.Styles;
using System.Linq;
using App.Core.Comm;
using GalaSoft.MvvmLight.Command;

namespace App.Core.ViewModel
{
	public class BattleHomeViewModel : BattleViewModelBase
	{
		List<BattleOpenChallengeViewModel> _battlePlayerChallengeViewModels;
		int _newChallengeCount;

		public bool ScrollToChallenges { get; set; }

		public int JumpToResult{ get; set; }

		public bool IsChallengeView { get; set; }

		public BattleHomeViewModel ()
		{
			var battleStyle = BaseStyles.GetSchema (ColorName.Blue, ColorName.Red);
			BaseStyles.CurrentBattleSchema = battleStyle;
			Styles = battleStyle;
		}

		public List<BattleOpenChallengeViewModel> BattleChallengeViewModels {
			get { 
				return _battlePlayerChallengeViewModels;
			}
			set { 
				_battlePlayerChallengeViewModels = value;
				this.RaisePropertyChanged (() => this.BattleChallengeViewModels);
			}
		}

		public int NewChallengeCount {
			get {
				return _newChallengeCount;
			}
			set {
				_newChallengeCount = value;
				this.RaisePropertyChanged (() => this.NewChallengeCount);
			}
		}

		public int ChallengesCount {
			// Counts the challenges in which the current player is not the challenger, so it needs
			// a list assigned by a load.
			get{ return BattleChallengeViewModels.Where (x => !x.IsCurrentPlayerChallenger).Count (); }
		}

		public override GalaSoft.MvvmLight.Command.RelayCommand LoadDataCommand {
			get {
				return _loadDataCommand ?? (
					_loadDataCommand = new RelayCommand (async () => {
						await LoadBattleMode ();
					})
				);
			}
		}

		async Task LoadBattleMode ()
		{
			if (IsBusy) {
				return;
			}

			ErrorMessage = null;
			IsReady = false;
			IsBusy = true;

			try {
				// Non-members fail here before any network call, and the catch block clears
				// RetryCommand.
				if (!User.CurrentUser.IsValidMember) {
					throw new RegistrationRequiredException ();
				}


				//we need to save new fight if finish to wait for server reply
				await Fight.SyncAllToServer ();

				// Read once before the download, so every item is compared against the same stored
				// time when IsNewChallenged is decided.
				var lastChallengeUpdate = LocalStorageHelper.Instance.GetChallengesUpdateDateTime ();
				var uiModel = await Comm.Api.Instance.GetBattleChallenges ();

				var battleListModel = new List<BattleOpenChallengeViewModel> ();

				int newChallengeAdded = 0;

				foreach (var battle in uiModel.OrderByDescending( x => x.Created )) {
					var item = new BattleOpenChallengeViewModel (battle, lastChallengeUpdate, this);
					battleListModel.Add (item);

					if (item.IsNewChallenged)
						newChallengeAdded += 1;
				}

				// The number of new items goes to local storage and is also exposed for binding.
				// For example, three items flagged IsNewChallenged give 3.
				LocalStorageHelper.Instance.AddNewChallengesCount(newChallengeAdded);
				NewChallengeCount = newChallengeAdded;

				BattleChallengeViewModels = battleListModel;

				// One-shot: the id is handed to the navigation command and then reset to 0, so a
				// later reload does not navigate again.
				if (JumpToResult > 0) {
					NavigateBattleResultId = JumpToResult;
					NavigateToBattleResultByIdCommand.Execute (null);
					JumpToResult = 0;
				}

				IsReady = true;
				IsBusy = false;
			} catch (Exception ex) {
				IsBusy = false;
				// Clearing RetryCommand means a failed load does not leave an earlier command as
				// the retry action.
				RetryCommand = null;
				HandleException (ex);
			}
		}

		public void SetLastChallengeViewTime(){
			LocalStorageHelper.Instance.AddChallengeUpdateDateTime(DateTime.Now);
		}

		public int CancelBattleId{ get; set; }

		GalaSoft.MvvmLight.Command.RelayCommand _cancelBattleCommand;
		public GalaSoft.MvvmLight.Command.RelayCommand CancelBattleCommand { 
			get {
				if(_cancelBattleCommand == null)
				{
					_cancelBattleCommand = new RelayCommand(
						async () => {
							// The reload happens only after a successful delete. By then
							// ExecuteCancelBattleAsync has cleared IsBusy in its finally block, so
							// LoadBattleMode's guard lets the reload through.
							bool success = await ExecuteCancelBattleAsync();
							if(success)
							{
								await LoadBattleMode();
							}
						}
					);
				}

				return _cancelBattleCommand;
			}
		}

		async Task<bool> ExecuteCancelBattleAsync()
		{
			if (IsBusy) {
				return false;
			}

			ErrorMessage = null;
			IsReady = false;
			IsBusy = true;

			bool success = false;

			try
			{
				success = await Comm.Api.Instance.DeleteBattle(CancelBattleId);
				if (success)
				{
					// Kept on failure, so RetryCommand, set below to this same command, deletes
					// the same battle again.
					CancelBattleId = 0;
				}
			}
			catch (Exception ex)
			{
				RetryCommand = CancelBattleCommand;
				HandleException(ex);
			}
			finally
			{
				// Runs on success and failure alike, so the view never stays busy after a cancel
				// attempt.
				IsReady = true;
				IsBusy = false;
			}

			return success;
		}
	}
}
