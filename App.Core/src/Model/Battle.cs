/*
 * Holds a two-player battle with its questions, the opener and closer players and the fight result
 * of each. The computed properties sort those two slots into the current user and the other player
 * by comparing each slot's Username with User.CurrentUser. That user is read afresh on every
 * access, so the same Battle answers differently if the current user changes. Every getter checks
 * the opener slot before the closer slot.
 */
using System;
using System.Collections.Generic;
using App.Core.Comm;
using App.Core.Styles;

namespace App.Core.Model
{
    public class Battle
    {
        /// <summary>
        /// Starts with an empty question list so callers can add to Questions without a null check.
        /// </summary>
        public Battle()
        {
            this.Questions = new List<Question>();
        }

        public int Id { get; set; }
        public DateTime Created { get; set; }
        public List<Question> Questions { get; set; }
        public int n_questions { get; set; }

        public BattlePlayer OpponentOpener { get; set; }
        public BattlePlayer OpponentCloser { get; set; }
        public Fight FightOpener { get; set; }
        public Fight FightCloser { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Returns the first filled slot whose Username differs from the current user's; if the
        /// current user is the opener, this is the closer. Null when neither filled slot belongs to
        /// someone else.
        /// </summary>
        public BattlePlayer Opponent
        {
            get 
            { 
                var currentUser = User.CurrentUser;

                if (this.OpponentOpener != null && this.OpponentOpener.Username != currentUser.Username)
                {
                    return OpponentOpener;
                }
                else if (this.OpponentCloser != null && this.OpponentCloser.Username != currentUser.Username)
                {
                    return OpponentCloser;
                }

                return null;
            }
        }

        /// <summary>
        /// Makes the same slot choice as Opponent and returns the fight paired with that slot:
        /// FightOpener for the opener, FightCloser for the closer. This keeps it consistent with
        /// Opponent.
        /// </summary>
        public Fight OpponentResults
        {
            get 
            { 
                var currentUser = User.CurrentUser;

                if (this.OpponentOpener != null && this.OpponentOpener.Username != currentUser.Username)
                {
                    return FightOpener;
                }
                else if (this.OpponentCloser != null && this.OpponentCloser.Username != currentUser.Username)
                {
                    return FightCloser;
                }

                return null;
            }
        }

        /// <summary>
        /// Unlike the other getters this never returns null. When the current user fills neither
        /// slot, it builds a fresh player whose Username and Displayname are both the current
        /// username. That object is not stored, so each access builds another.
        /// </summary>
        public BattlePlayer Player
        {
            get
            {
				var currentUser = User.CurrentUser;

                if (this.OpponentOpener != null && this.OpponentOpener.Username == currentUser.Username)
                {
                    return OpponentOpener;
                }
                else if (this.OpponentCloser != null && this.OpponentCloser.Username == currentUser.Username)
                {
                    return OpponentCloser;
                }

                return new BattlePlayer() {Username = currentUser.Username, Displayname = currentUser.Username};
            }
        }

        /// <summary>
        /// Fight of the slot whose Username matches the current user. Null when the user fills
        /// neither slot, even though Player still returns an object then.
        /// </summary>
        public Fight PlayerResults
        {
            get 
            { 
                var currentUser = User.CurrentUser;

                if (this.OpponentOpener != null && this.OpponentOpener.Username == currentUser.Username)
                {
                    return FightOpener;
                }
                else if (this.OpponentCloser != null && this.OpponentCloser.Username == currentUser.Username)
                {
                    return FightCloser;
                }

                return null;
            }
        }
    }
}
