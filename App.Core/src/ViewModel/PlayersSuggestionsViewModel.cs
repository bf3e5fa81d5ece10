using System.Collections.Generic;
using System.Linq;
using App.Core.Model;

namespace App.Core.ViewModel
{
    /// <summary>
    /// Two suggested opponent lists, random and top.
    /// </summary>
    public class PlayersSuggestionsViewModel
    {
        public List<BattlePlayerViewModel> Random { get; private set; }
        public List<BattlePlayerViewModel> Top { get; private set; }

        /**
         * Note: 
         * - here fromApi is allowed to be null or to contain null values so at to match the lack of that information in the API
         * - but the VM contains always non-null lists
         */
        public PlayersSuggestionsViewModel(PlayersSuggestions fromApi)
        {
            // The null-conditional covers a missing whole object as well as a missing list.
            if (fromApi?.Random == null)
            {
                Random = new List<BattlePlayerViewModel>();
            }
            else
            {
                // Null entries inside a list are passed to BattlePlayerViewModel as they are.
                Random = fromApi.Random.Select(p => new BattlePlayerViewModel(p, false)).ToList();
            }

            if (fromApi?.Top == null)
            {
                Top = new List<BattlePlayerViewModel>();
            }
            else
            {
                Top = fromApi.Top.Select(p => new BattlePlayerViewModel(p, false)).ToList();
            }
        }
    }
}
