/*
 * Records how many stars a user gave a level and when that rating was last updated.
 */
using System;

namespace App.Core.Model
{
    public class LevelRating
    {
        public int Id { get; set; }

        public int User { get; set; }

        public int Level { get; set; }

        public int Stars { get; set; }

        public DateTime LastUpdate { get; set; }
    }
}
