/*
 * Holds a Facebook access token and user id; IsValid requires both to be non-empty.
 */
namespace App.Core
{
	public class FacebookAccountInfoViewModel
	{
		public string AccessToken { get; set; }
		public string UserId { get; set;}
		public bool IsValid { get { return !string.IsNullOrEmpty(AccessToken) && !string.IsNullOrEmpty(UserId); } }
	}
}
