/*
 * Keeps battle results in the local SQLite database until the server takes them. A fight is
 * written in two steps: Save for the row, then SaveAnswers for its answers, which need the Id that
 * Save produced. LoadFights rebuilds the answer lists from the FightAnswer table by FightId and
 * the IsOpinion flag. SyncToServer and SyncAllToServer send fights through the Api. They delete
 * the local copy once the server answers Created or rejects it with a validation error, and keep
 * it for a later try on any other outcome.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;
using App.Core.Comm;
using Ixsavik.Storage;
using System.Threading.Tasks;

namespace App.Core.Model
{
    /// <summary>
    /// One player's result in a battle, queued locally until the server accepts it. Answer lists
    /// are not columns and live in the FightAnswer table.
    /// </summary>
    public class Fight
    {
        /// <summary>
        /// Stamps the local time and starts with empty lists, so SaveAnswers and Delete can
        /// enumerate them on a fight without answers.
        /// </summary>
        public Fight()
        {
            datetime = DateTime.Now;
            answers = new List<FightAnswer>();
            opinion_answers = new List<FightAnswer>();
        }

        // database propertiies
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public DateTime datetime { get; set; }

        public int battle { get; set; }

        public int score { get; set; }

        public int correct_answers { get; set; }

        public int time { get; set; }

        public bool won { get; set; }

        public int answer_bonus { get; set; }

        public int speed_bonus { get; set; }

        [Ignore]
        public List<FightAnswer> answers { get; set; }

        [Ignore]
        public List<FightAnswer> opinion_answers { get; set; }

        public static List<Fight> LoadFights()
        {
            // Runs one query for the fights, then two per fight, one for each answer kind; five
            // stored fights cost eleven queries.
            var fights = SQLiteManager.SyncConnection.Table<Fight>().ToList();

            foreach (var fight in fights)
            {
                fight.answers = SQLiteManager.SyncConnection.Table<FightAnswer>().Where(a => a.FightId == fight.Id && a.IsOpinion == false).ToList();
                fight.opinion_answers = SQLiteManager.SyncConnection.Table<FightAnswer>().Where(a => a.FightId == fight.Id && a.IsOpinion == true).ToList();
            }

            return fights;
        }

        public void Save()
        {
            // Insert assigns Id through AutoIncrement. The answers are saved by SaveAnswers once given.
            SQLiteManager.SyncConnection.Insert(this);
        }

        /// <summary>
        /// Must follow Save: each answer copies this.Id into FightId, and before the insert Id is
        /// still 0. IsOpinion is not set here, so opinion answers must already carry true or
        /// LoadFights will place them in answers. Each call inserts every answer again as new rows.
        /// </summary>
        public void SaveAnswers()
        {
            foreach (var answer in answers.Concat(opinion_answers))
            {
                answer.FightId = this.Id;
                answer.Save();
            }
        }

        /// <summary>
        /// Removes the answers held in the two lists first, then the fight row by its primary key.
        /// A fight read by LoadFights takes its stored answers with it.
        /// </summary>
        public void Delete()
        {
            foreach (var answer in answers.Concat(opinion_answers))
            {
                answer.Delete();
            }

            SQLiteManager.SyncConnection.Delete(this);
        }

        // syncronize local database with server
        public async Task SyncToServer()
        {
            // Any status other than Created, and any exception other than ApiValidationException,
            // leaves the fight stored so a later sync can send it again. The exception is
            // swallowed, so callers never see the failure.
            try
            {
                var response = await Api.Instance.SaveFight(this);

                if (response.StatusCode == System.Net.HttpStatusCode.Created)
                    this.Delete();
            }
            catch (Exception exception)
            {
                if (exception is ApiValidationException)
                    this.Delete(); //throw away invalid fights that won't be accepted after reconnect
            }
        }

        /// <summary>
        /// Applies the same handling as SyncToServer to each stored fight, one after another. The
        /// try sits inside the loop, so one failing fight does not stop the rest.
        /// </summary>
        public static async Task SyncAllToServer()
        {
            var fights = LoadFights();

            if (fights.Count > 0)
            {
                foreach (var fight in fights)
                {
                    try
                    {
                        var response = await Api.Instance.SaveFight(fight);

                        if (response.StatusCode == System.Net.HttpStatusCode.Created)
                            fight.Delete();
                    }
                    catch (Exception exception)
                    {
                        if (exception is ApiValidationException)
                            fight.Delete(); //throw away invalid fights that won't be accepted after reconnect
                    }
                }
            }
        }
    }

    public class FightAnswer
    {
        public FightAnswer()
        {
            this.IsOpinion = false;
        }

        // database propertiies
        [PrimaryKey, AutoIncrement]
        public int FightAnswerId { get; set; }

        public int FightId { get; set; }

        public bool IsOpinion { get; set; }

        /// <summary>
        /// Another name for correct: reading or setting it reads or sets correct.
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                return this.correct;
            }

            set
            {
                this.correct = value;
            }
        }

        public int question { get; set; }

        public int score { get; set; }

        public int delay_ms { get; set; }

        public bool correct { get; set; }

        public int? answer_multiple { get; set; }

        public bool? answer_boolean { get; set; }

        public float? answer_range { get; set; }

        public int? answer_opinion { get; set; }

        // save answer in local database
        public void Save()
        {
            // Each call inserts a new row with a fresh FightAnswerId.
            SQLiteManager.SyncConnection.Insert(this);
        }

        // delete answer from local database
        public void Delete()
        {
            SQLiteManager.SyncConnection.Delete(this);
        }
    }
}
