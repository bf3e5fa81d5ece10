using System.Collections.Generic;
using SQLite;
using Ixsavik.Storage;
using App.Core.Comm;

namespace App.Core.Model

{
	/// <summary>
	/// One level of a topic: a quiz's questions, with the player's achievement and rating.
	/// </summary>
	public class Level
	{
		public int Id { get; set; }

		public string Name { get; set; }
		public List<Question> Questions { get; set; }
		public int NQuestions { get; set; }
		public LevelAchievement Achievement { get; set; }
		public LevelRating Rating { get; set; }

		/// <summary>
		/// A level without a state from the server starts with an empty achievement.
		/// </summary>
		public void InitLevelAchievement()
		{
			if (Achievement == null)
				Achievement = new LevelAchievement { Level = Id };
		}

		public LevelRating GetRating()
		{
			return Rating;
		}

        public string DisplayName
        {
            get
            {
                if (this.Name != null)
                    return this.Name;
                else
                    return "";
            }
        }
	}
}
