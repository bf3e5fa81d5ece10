/*
 * Holds two lists of battle players, named Random and Top.
 */
using System.Collections.Generic;

namespace App.Core.Model
{
   public class PlayersSuggestions
    {
        public List<BattlePlayer> Random { get; set; }
        public List<BattlePlayer> Top { get; set; }
    }
}
