/*
 * Stores solo level attempts and their answers locally and pushes every stored attempt to the
 * server. Save inserts the attempt, then links and inserts its answers through the Id that insert
 * assigned. It then calls the static SyncToServer, which loads all stored attempts, this one
 * included. Each one the server accepts with Created or rejects with a validation error is
 * deleted. Answers in both lists share the Answer table and are told apart by IsOpinion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using System.Threading.Tasks;
using Ixsavik.Storage;
using App.Core.Comm;

namespace App.Core.Model
{
	public class LevelAttempt
	{
		/// <summary>
		/// Starts with the local time and empty lists, so Save can enumerate them on an attempt
		/// without answers.
		/// </summary>
		public LevelAttempt()
		{
			datetime = DateTime.Now;
			answers = new List<Answer> ();
            opinion_answers = new List<Answer>();
		}

		// database propertiies
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public DateTime datetime { get; set; }

		public int level { get; set; }

		public int score { get; set; }

		[Ignore]
		public List<Answer> answers { get; set; }

        [Ignore]
        public List<Answer> opinion_answers { get; set; }

        public void LoadAnswers()
        {
			// An attempt not yet inserted has Id 0 and no rows to match, so the list built in code
			// is kept rather than replaced.
			if (Id == 0)
				return;
			
            answers = SQLiteManager.SyncConnection.Table<Answer>().Where(a => a.LevelAttemptId == this.Id && a.IsOpinion == false).ToList();
        }

        public void LoadOpinions()
        {
			if (Id == 0)
				return;
			
            opinion_answers = SQLiteManager.SyncConnection.Table<Answer>().Where(a => a.LevelAttemptId == this.Id && a.IsOpinion == true).ToList();
        }

		/// <summary>
		/// Reads every stored attempt and fills both of its answer lists from the Answer table.
		/// </summary>
		public static List<LevelAttempt> LoadLevelAttempts()
		{
            var levelAttempts = SQLiteManager.SyncConnection.Table<LevelAttempt>().ToList();

			foreach (var levelAttempt in levelAttempts) {
				levelAttempt.LoadAnswers();
                levelAttempt.LoadOpinions();
			}

			return levelAttempts;
		}

		/// <summary>
		/// Order matters: the insert must finish before the loops, because it sets this.Id, which
		/// each answer copies into LevelAttemptId. IsOpinion is not set here, so opinion answers
		/// must already carry true to load back into opinion_answers. The sync runs last and sends
		/// all stored attempts, not just this one.
		/// </summary>
		public async Task Save()
		{
			await SQLiteManager.AsyncConnection.InsertAsync (this);

			foreach(var answer in answers)
			{
				answer.LevelAttemptId = this.Id;

				await answer.Save ();
			}

            foreach (var answer in opinion_answers)
            {
                answer.LevelAttemptId = this.Id;

                await answer.Save();
            }

            await SyncToServer();
		}

		/// <summary>
		/// Deletes each entry of answers first, then the attempt row by its primary key.
		/// </summary>
		public async Task Delete()
		{
			foreach(var answer in answers)
			{
				await answer.Delete ();
			}

			await SQLiteManager.AsyncConnection.DeleteAsync (this);
		}

        // syncronize local database with server
        public static async Task SyncToServer()
        {
            // An attempt stays stored after any status other than Created, or any exception other
            // than ApiValidationException. Those exceptions are swallowed, so a failed upload
            // waits for the next Save or direct call.
            var attempts = LoadLevelAttempts();

            if (attempts.Count > 0)
            {
                foreach (var attempt in attempts)
                {
                    try
                    {
                        var response = await Api.Instance.SaveLevelAttempt(attempt);

                        if (response.StatusCode == System.Net.HttpStatusCode.Created)
                            await attempt.Delete();
                    }
                    catch(Exception exception)
                    {
                        if (exception is ApiValidationException)
                           await attempt.Delete(); //throw away invalid level attempts that won't be accepted after reconnect
                    } 
                }
            }
        }
	}

	public class Answer
	{
		public Answer()
		{
            this.IsOpinion = false;
		}

		// database propertiies
		[PrimaryKey, AutoIncrement]
		public int LevelAttemptAnswerId { get; set; }

		public int LevelAttemptId { get; set; }

		public bool IsOpinion { get; set; }

		public int question { get; set; }

		public int score { get; set; }

		public int delay_ms { get; set; }

		public int? answer_multiple { get; set; }

        public bool? answer_boolean { get; set; }

		public float? answer_range { get; set; }

        public int? answer_opinion { get; set; }

		// save answer in local database
		public async Task Save()
		{
			await SQLiteManager.AsyncConnection.InsertAsync (this);
		}

		// delete answer from local database
		public async Task Delete()
		{
			await SQLiteManager.AsyncConnection.DeleteAsync (this);
		}
	}
}
