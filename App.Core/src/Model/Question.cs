/*
 * Models a quiz question of type boolean, multiple, range or opinion and adapts it for display.
 * Augment reshapes boolean and opinion questions so every type offers a list of Options, and
 * ShuffleOptions reorders that list. The FurtherInfo helpers decide whether extra text or a link
 * exists. Favourites are saved and removed through the Api by Id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using RestSharp;
using App.Core.Comm;
using GalaSoft.MvvmLight.Ioc;
using Ixsavik.Storage;

namespace App.Core.Model

{
	public class Question
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public string QuestionType { get; set; }

        public string Image { get; set; }

		public string FurtherInfo { get; set; }
		public string FurtherInfoLink { get; set; }
		public List<Option> Options { get; set; }
		public QuestionRangeAnswer Range { get; set; }
        public QuestionBooleanAnswer Boolean { get; set; }

		/// <summary>
		/// Guards Augment so a second call cannot add the extra options again.
		/// </summary>
		bool _augmented = false;

		/// <summary>
		/// Boolean questions get their Options replaced by two localized options, ids -1 and -2.
		/// The first is correct when Boolean.Correct is true, the second when it is false, so
		/// Boolean must be set. Opinion questions keep their options and gain one more with id -1;
		/// then all of them, the new one included, are marked correct, so any choice counts as
		/// right. Other types are left as they came.
		/// </summary>
		public void Augment()
		{
			if(! _augmented)
			{
				_augmented = true;

                // Datenstruktur für Boolean Question und Opinion Question vereinigen
				if (QuestionType == "boolean")
				{
					Options = new List<Option>();
                    Options.Add(new Option { Id = -1, Name = TogetherStrings.Localize("QuizTrue"),  IsCorrect = Boolean.Correct});
                    Options.Add(new Option { Id = -2, Name = TogetherStrings.Localize("QuizFalse"), IsCorrect = !Boolean.Correct });
				}

                if (QuestionType == "opinion")
                {
                    if (Options == null)
                    {
                        Options = new List<Option>();   
                    }

                    Options.Add(new Option { Id = -1, Name = TogetherStrings.Localize("QuizOpinionNoAnswer"), IsCorrect = true });
					
                    foreach (var single_option in Options)
                    {
                        single_option.IsCorrect = true;
                    }
                }
                    
			}
		}
	    public async Task SaveFavoriteQuestion()
	    {
	        await Api.Instance.SaveFavoriteQuestion(this.Id);
	    }
	    public async Task DeleteFavoriteQuestion()
	    {
	        await Api.Instance.DeleteFavoriteQuestion(this.Id);
	    }

        /// <summary>
        /// Never null: a missing Name gives an empty string.
        /// </summary>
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
        /// <summary>
        /// A missing or unknown QuestionType falls back to MULTIPLE, the same as "multiple" itself.
        /// </summary>
        public QuestionTypeEnum QuestionTypeHelper
        {
            get
            {
                if (this.QuestionType == "boolean")
                {
                    return QuestionTypeEnum.BOOLEAN;
                }
                else if (this.QuestionType == "multiple")
                {
                    return QuestionTypeEnum.MULTIPLE;
                }
                else if (this.QuestionType == "range")
                {
                    return QuestionTypeEnum.RANGE;
                }
                else if (this.QuestionType == "opinion")
                {
                    return QuestionTypeEnum.OPINION;
                }
                else
                {
                    return QuestionTypeEnum.MULTIPLE;
                }
            }
        }
        /// <summary>
        /// Builds text from Name followed by each option's ToString on its own line.
        /// </summary>
        public override string ToString()
        {
            string optionsString = string.Empty;

            foreach(var o in Options)
            {
                optionsString = optionsString + o.ToString() + "\n";
            }

            return string.Format("Name={1}\n Options={2}\n",Id,this.Name, optionsString);
        }

        /// <summary>
        /// Fisher–Yates shuffle: at each position i, an element drawn from i to the end, i itself
        /// included, is swapped in, so every order is equally likely. With three options, step 0
        /// draws from 0..2, step 1 from 1..2, and step 2 only 2. A null or empty list is left
        /// alone.
        /// </summary>
        public void ShuffleOptions()
        {
            if (Options != null && Options.Count >0)
            {
                int n = Options.Count;
                var rnd = new Random();
                for (int i = 0; i < n; i++)
                {
                    var temp = Options[i];
                    var rand = rnd.Next(i, n);
                    Options[i] = Options[rand];
                    Options[rand] = temp;
                }
            }
        }

        /// <summary>
        /// Opinion questions never report further info, even when text or a link is set; blank
        /// strings count as missing.
        /// </summary>
        public bool HasFurtherInfoContent()
        {
            return (HasFurtherInfoText() || HasFurtherInfoLink()) && this.QuestionTypeHelper != QuestionTypeEnum.OPINION;
        }

        public bool HasFurtherInfoText()
        {
            return !string.IsNullOrWhiteSpace(this.FurtherInfo);
        }

        public bool HasFurtherInfoLink()
        {
            return !string.IsNullOrWhiteSpace(this.FurtherInfoLink) ;
        }
    }

    public class QuestionBooleanAnswer
    {
        public bool Correct { get; set; }
    }

	public class QuestionRangeAnswer
	{
        public float Start { get; set; }
        public float End { get; set; }
        public QuestionRangeAnswerCorrect Correct { get; set; }
	}

	public class QuestionRangeAnswerCorrect
	{
        public float Start { get; set; }
        public float End { get; set; }
        public float Value { get; set; }

	}
}
