/*
 * Describes a player in battle lists, with win and loss counts and a BattleAction string that the
 * flag properties turn into what the player may do.
 */
namespace App.Core.Model
{
    public class BattlePlayer
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Displayname { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int FightsWon { get; set; }
        public int FightsLost { get; set; }
        public string BattleAction { get; set; }
        public int BattleId { get; set; }

        /// <summary>
        /// Each flag compares with one exact, case-sensitive string; any other value, null
        /// included, leaves all three false.
        /// </summary>
        public bool PlayerCanChallenge
        {
            get { return this.BattleAction == "new";}
        }

        public bool PlayerCanPlay
        {
            get { return this.BattleAction == "existing"; }
        }

        public bool PlayerMustWait
        {
            get { return this.BattleAction == "forbidden"; }
        }

        /// <summary>
        /// True for "new" or "existing", false for "forbidden" or any other value.
        /// </summary>
        public bool BattleActionExists
        {
            get { return PlayerCanPlay || PlayerCanChallenge; }
        }
    }
}
