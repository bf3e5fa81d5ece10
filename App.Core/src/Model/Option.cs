namespace App.Core.Model
{
	/// <summary>
	/// One answer of a question.
	/// </summary>
	public class Option
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public bool IsCorrect { get; set; }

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
