using System.Collections.Generic;
using SQLite;
using Ixsavik.Storage;
using App.Core.Comm;

namespace App.Core.Model

{
	/// <summary>
	/// Plain container for a quiz's questions.
	/// </summary>
	public class Quiz
	{
		public int Id { get; set; }

		public string Name { get; set; }
		public List<Question> Questions { get; set; }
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
