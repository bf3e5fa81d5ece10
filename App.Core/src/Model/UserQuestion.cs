/*
 * Holds a user's submitted question: its text, an email, an image path and whether to show the
 * username.
 */
namespace App.Core.Model

{
	public class UserQuestion
	{
		public string Name { get ; set ; }
		public bool ShowUsername { get; set; }
		public string EmailAdress { get; set; }
		public string ImageFilePath { get; set; }
	}
}
