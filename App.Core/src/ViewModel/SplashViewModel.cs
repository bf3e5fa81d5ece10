/*
 * Runs the startup load: it sets up the current user, then, for valid members, fetches battle
 * challenges and counts those that are new for this player. IsReady marks the load as done and
 * blocks any repeat run. It stays false only after a failure other than an ApiConnectionException,
 * which lets LoadDataCommand try again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.Comm;
using App.Core.Model;

namespace App.Core.ViewModel
{
	public class SplashViewModel : ViewModelBase
	{
		private int _newChallengesCount;
		public int NewChallengesCount
		{
			get { return _newChallengesCount; }
			set
			{
				_newChallengesCount = value;
				RaisePropertyChanged(() => NewChallengesCount);
			}
		}
		
		public override GalaSoft.MvvmLight.Command.RelayCommand LoadDataCommand {
			get {
				return 
					_loadDataCommand 
                        ?? (_loadDataCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () => await ExecuteLoadUser()));
			}
		}

		protected async Task ExecuteLoadUser()
        {
			if(IsBusy || IsReady)
                return;

			ErrorMessage = null;
			IsReady = false;

			IsBusy = true;

			// Load user
			IsReady = false;

			try
            {
				CurrentUser = await User.InitUser();

				await LoadBattleModeAsync();
			}
            catch (System.Exception ex)
            {
				HandleException(ex);
			}
            finally
            {
				IsBusy = false;
			}
		}
		
		private async Task LoadBattleModeAsync()
        {
            if (IsReady)
                return;

            ErrorMessage = null;

            try
            {
                if (!User.CurrentUser.IsValidMember)
                {
                    IsReady = true;
                    return;
                }

                ErrorMessage = null;

                IsBusy = true;

                List<Battle> battles = await Comm.Api.Instance.GetBattleChallenges();
                int newChallengesCount = 0;

                foreach (Battle item in battles)
                {
                    // A challenge counts as new when the player did not open it and it was created
                    // after the stored challenges-update time.
                    if (item.OpponentOpener.Id != item.Player.Id && item.Created > LocalStorageHelper.Instance.GetChallengesUpdateDateTime())
                        newChallengesCount++;
                }

                // The count goes to local storage and is also exposed to the view.
                LocalStorageHelper.Instance.AddNewChallengesCount(newChallengesCount);
                NewChallengesCount = newChallengesCount;

                IsReady = true;
            }
            catch (System.Exception e)
            {
				// A connection failure still completes the splash, without setting an error
				// message.
				if (e is ApiConnectionException)
                {
                    IsReady = true;
                    return;
                }

                HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
	}
}
