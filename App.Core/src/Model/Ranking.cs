/*
 * Shapes a ranking as the lists Top, Above and Below plus the current user's own rank, and fetches
 * the overall ranking from the Api.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.Comm;

namespace App.Core.Model

{
    public class Ranking
    {
        public List<UserRank> Below { get; set; }
        public List<UserRank> Top { get; set; }
        public UserRank User { get; set; }
        public List<UserRank> Above { get; set; }

        /// <summary>
        /// Empty filter name and value are the defaults and are passed on to the Api unchanged.
        /// </summary>
        public static async Task<Ranking> FetchOverallRanking(string filterName = "", string filterValue = "")
        {
            return await Api.Instance.GetOverallRanking(filterName, filterValue);
        }
    }

    public class UserRank
    {
        public int Position { get; set; }
        public double Score { get; set; }
        public UserInfo User { get; set; }
    }

    public class UserInfo
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string Displayname { get; set; }
    }
}
