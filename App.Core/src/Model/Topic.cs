/*
 * Describes a quiz topic with its levels and style scheme, and fetches its levels, level states,
 * ranking and the topic list through the Api.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.Styles;
using App.Core.Comm;

namespace App.Core.Model

{
	public class Topic
	{
		public int Id { get; set; }

		public string Name { get; set; }

        public string Description { get; set; }

		public string Scheme { get; set; }
        public string Image { get; set; }
        public bool IsNew { get; set; }

        public List<Level> Levels { get; set; }

        public string DisplayName
        {
            get
            {
                if(this.Name != null)
                    return this.Name;
                else
                    return "";
            }
        }

		/// <summary>
		/// Turns the Scheme string into a style set through BaseStyles.
		/// </summary>
		public BaseStyles GetSchema()
		{
			return BaseStyles.GetSchema (Scheme);
		}

		// data provider methods

		public async Task<List<Level>> FetchLevels()
		{
            // Loads the whole topic again and returns only its levels; this instance's Levels is
            // not updated.
            Topic topic = await Api.Instance.GetTopic (this.Id);

            return topic.Levels;
		}

		/// <summary>
		/// Gives one state per entry of Levels, in that order, so Levels must be loaded first. A
		/// level without a server state gets a new LevelAchievement holding only its level id. For
		/// Levels 3 and 5 with a server state only for 5, the result is a blank state for 3, then
		/// the server's state for 5.
		/// </summary>
		public async Task<List<LevelAchievement>> FetchLevelStates()
		{
			var levelStates = new List<LevelAchievement> ();
			var serverLevelStates = await Api.Instance.GetLevelStates (Id);

			foreach (var level in Levels) {

				var levelState = serverLevelStates.Find (a => a.Level == level.Id) ?? new LevelAchievement ();

				levelState.Level = level.Id;

				levelStates.Add (levelState);
			}

			return levelStates;
		}

		public async Task<Ranking> FetchRanking(string filterName = "", string filterValue = "")
		{
			return await Api.Instance.GetRanking (Id, filterName, filterValue);
		}

		public static async Task<List<Topic>> FetchAll()
		{
			return await Api.Instance.GetTopics ();
		}
	}
}
