/*
 * Caches the opinion questions fetched from the server in a static list that is trimmed whenever
 * it is read. Fetch replaces the cache with augmented questions, and SetAnswered records an
 * answered id in the local AnsweredOpinion table. Every read of List drops answered or expired
 * questions from the cache itself, so removed entries stay gone until the next Fetch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.Comm;
using System.Linq;
using SQLite;
using Ixsavik.Storage;

namespace App.Core.Model
{
    public class OpinionQuestion : Question
    {
        private static List<OpinionQuestion> _list;
        public DateTime? StopDate { get; set; }
        /// <summary>
        /// The getter filters before returning, so it reads the database on each access and hands
        /// back the cached list itself, not a copy.
        /// </summary>
        public static List<OpinionQuestion> List
        {
            get
            {
                Filter();
                return _list;
            }
            protected set { _list = value; }
        }


        /// <summary>
        /// A null cache becomes an empty list, and an empty one returns at once without reading the
        /// database. A question is removed when its Id matches any stored OpinionId, or when its
        /// StopDate is earlier than DateTime.Now. A question with no StopDate stays.
        /// </summary>
        private static void Filter()
        {
            if (_list == null) { _list = new List<OpinionQuestion>(); }
            if (_list.Count == 0) { return; }

            var answeredOpinions = AnsweredOpinion.GetList();

            foreach (AnsweredOpinion answered in answeredOpinions)
            {

                _list.RemoveAll(opinion =>
                    {
                        return opinion.Id == answered.OpinionId;
                    });
            }


            _list.RemoveAll(opinion =>
                {
                    if (opinion.StopDate != null)
                    {
                        return opinion.StopDate < DateTime.Now;
                    }

                    return false;
                });
        }

        /// <summary>
        /// Augment gives each opinion question its extra no-answer option and marks every option
        /// correct before the list is cached.
        /// </summary>
        public static async Task<List<OpinionQuestion>> Fetch()
        {

            var list = await Api.Instance.GetOpinionQuestions();
            foreach (var q in list)
            {
                q.Augment();
            }

            _list = list;

            return List;
        }

		/// <summary>
		/// Storing the same id twice inserts two rows, which filter the same way as one.
		/// </summary>
		public static List<OpinionQuestion> SetAnswered(int opinionId)
		{
            var savedOpinion = new AnsweredOpinion() { OpinionId = opinionId };
            savedOpinion.Save();
            return List;
		}
    }

    public class AnsweredOpinion
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int OpinionId { get; set; }

        public void Save()
        {
            SQLiteManager.SyncConnection.Insert(this);
        }

        public void Delete()
        {
            SQLiteManager.SyncConnection.Delete(this);
        }

        public static List<AnsweredOpinion> GetList()
        {
            return SQLiteManager.SyncConnection.Table<AnsweredOpinion>().ToList();
        }
    }
}
