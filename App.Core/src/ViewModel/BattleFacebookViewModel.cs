/*
 * Loads the signed-in user's Facebook friends as player rows for a battle view and supplies the
 * upper-cased localized labels for that view. LoadDataCommand is created once and runs
 * ExecuteLoadFacebookFriendAsync. That method uses the IsBusy, IsReady and ErrorMessage state from
 * BattleViewModelBase, and every failure goes to HandleException, including a user without
 * Facebook enabled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using App.Core.Model;

namespace App.Core.ViewModel
{
	public class BattleFacebookViewModel : BattleViewModelBase
	{
		/// <summary>
		/// Replaced as a whole on each successful load, never edited in place, so bindings get one
		/// change notification per load.
		/// </summary>
		List<BattlePlayerViewModel> _battlePlayerViewModelList;

		public BattleFacebookViewModel ()
		{
		}

		public string BattleFacebookViewTitle {
			get {
				return TogetherStrings.Localize ("BattleFacebookViewTitle").ToUpperInvariant ();
			}
		}

		public string HeaderButtonLabel {
			get {
				return TogetherStrings.Localize ("BattleFacebookViewInviteFriendsButton").ToUpper ();
			}
		}

		public string HeaderSubtitle {
			get {
				return TogetherStrings.Localize ("BattleFacebookLabelChallenge").ToUpper ();
			}
		}

		public List<BattlePlayerViewModel> BattlePlayerViewModelList {
			get {
				return _battlePlayerViewModelList;
			}

			set {
				_battlePlayerViewModelList = value;
				this.RaisePropertyChanged (() => this.BattlePlayerViewModelList);
			}
		}

		public override GalaSoft.MvvmLight.Command.RelayCommand LoadDataCommand {
			get {
				return _loadDataCommand ?? (
					_loadDataCommand = new RelayCommand ( async () => {await ExecuteLoadFacebookFriendAsync();})
				);
			}
		}

		async Task ExecuteLoadFacebookFriendAsync ()
		{
			if (IsBusy) {
				return;
			}

			try {
				// This check runs before IsBusy is set, so a user without Facebook goes straight
				// to HandleException and IsReady keeps its earlier value.
				if (! CurrentUser.IsFacebookEnabled) {
					throw new FacebookRequiredException ();
				}

				ErrorMessage = null;
				IsBusy = true;
				IsReady = false;

				var facebookFriends = await Comm.Api.Instance.GetFacebookFriends ();

				var battleListModel = new List<BattlePlayerViewModel> ();
				foreach (var player in facebookFriends) {
					// Rows are built with isFacebook true, so their Text shows the friend's
					// display name rather than a status phrase.
					battleListModel.Add (Listed (new BattlePlayerViewModel (player, true)));
				}

				BattlePlayerViewModelList = battleListModel;

				IsReady = true;
			} catch (Exception ex) {
				HandleException (ex);
			}

			IsBusy = false;
		}
	}
}
