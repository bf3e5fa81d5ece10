/*
 * Wraps one BattlePlayer model as a list row and turns its play and challenge flags into button
 * visibility, button caption and status text. The isFacebook flag decides whether the row shows
 * the friend's display name or a status phrase chosen from those flags.
 */
namespace App.Core.ViewModel
{
	public class BattlePlayerViewModel : BattleViewModelBase
	{
		Model.BattlePlayer _battlePlayer;
		bool _isFacebook;

		public BattlePlayerViewModel (Model.BattlePlayer battlePlayer, bool isFacebook = false)
		{
			_battlePlayer = battlePlayer;
			_isFacebook = isFacebook;
		}

		public int BattleId{ get { return _battlePlayer.BattleId; } }

		public string Username {
			get {
				return _battlePlayer.Username;
			}
		}

		public string FightWon {
			get {
				return _battlePlayer.FightsWon.ToString ();
			}
		}

		public string FightLost {
			get {
				return _battlePlayer.FightsLost.ToString ();
			}
		}

		/// <summary>
		/// For non-Facebook rows, PlayerMustWait wins over PlayerCanPlay, and a player matching
		/// neither gets the search subtitle.
		/// </summary>
		public string Text {
			get {
				if (_isFacebook) {
					return _battlePlayer.Displayname;
				} else {
					if (_battlePlayer.PlayerMustWait) {
						return TogetherStrings.Localize ("BattleFacebookWaitingCommentText");
					} else {
						if (_battlePlayer.PlayerCanPlay) {
							return TogetherStrings.Localize ("BattleChallengeLabelChallenged");
						} else {
							// player can challenge
							return TogetherStrings.Localize ("BattleSearchViewPlayerSubtitle");
						}
					}
				}
			}
		}

		public bool DisplayPlayButton {
			get{ return _battlePlayer.PlayerCanPlay; }
		}

		public bool DisplayChallengeButton {
			get { return _battlePlayer.PlayerCanChallenge; }
		}

		public bool DisplayFacebookWaitingComment {
			// True only for Facebook rows whose player can neither play nor challenge.
			get{ return _isFacebook && !DisplayChallengeButton && !DisplayPlayButton; }
		}

		public string ButtonTitle {
			get {
				// Challenge takes precedence: a player with both flags set gets the challenge
				// caption, and a player with neither gets an empty caption.
				if (DisplayChallengeButton) {
					return TogetherStrings.Localize ("BattleButtonChallenge").ToUpperInvariant ();
				} else {
					if (DisplayPlayButton) {
						return TogetherStrings.Localize ("BattleButtonPlay").ToUpperInvariant ();
					} else {
						return string.Empty;
					}
				}
			}
		}

		public string FacebookWaitingComment {
			get {
				return TogetherStrings.Localize ("BattleFacebookWaitingCommentText");
			}
		}
	}
}
