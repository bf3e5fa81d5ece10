/*
 * Fetches the player's battle history, orders it newest first and exposes it as result rows.
 * Constructing it applies a red-and-green style schema both globally and to this view model.
 * ExecuteLoadHistoryAsync returns early while busy and also after any successful load, because
 * IsReady then stays true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Core.Styles;

namespace App.Core.ViewModel
{
	public class BattleHistoryViewModel : BattleViewModelBase
	{
		List<BattleResultViewModel> _battles;

		public BattleHistoryViewModel ()
		{
			_battles = new List<BattleResultViewModel> ();
			var battleStyle = BaseStyles.GetSchema (ColorName.Red, ColorName.Green);
			BaseStyles.CurrentBattleSchema = battleStyle;
			Styles = battleStyle;
		}

		public List<BattleResultViewModel> Battles {
			get {  return _battles; }
			set {
				// A change notification is raised only when a different list instance is assigned.
				if (_battles != value) {
					_battles = value;
					this.RaisePropertyChanged (() => this.Battles);
				}
			
			}
		}

		public override GalaSoft.MvvmLight.Command.RelayCommand LoadDataCommand {
			get {
				return _loadDataCommand = new GalaSoft.MvvmLight.Command.RelayCommand ( async () => {await ExecuteLoadHistoryAsync();});
			}
		}

		async Task ExecuteLoadHistoryAsync()
		{
			if (IsBusy || IsReady) {
				return;
			}

			ErrorMessage = null;
			IsBusy = true;
			IsReady = false;

			try
			{
				var uiModel = await Comm.Api.Instance.GetBattleHistory();
				var battleListModel = new List<BattleResultViewModel>();

				// by default, sort by created
				if (uiModel.Count > 0)
				{

					// Example: battles created at times 1, 3 and 2 come out in the order 3, 2, 1.
					var sort = uiModel.OrderByDescending(x => x.Created);
					foreach (var battle in sort)
					{
						battleListModel.Add(new BattleResultViewModel(battle));
					}
				}

			// An empty response still assigns an empty list and marks the view ready.
			Battles = battleListModel;
				IsReady = true;
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}

			IsBusy = false;
		}
	}
}
