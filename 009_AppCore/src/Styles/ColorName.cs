namespace App.Core.Styles
{
	/// <summary>
	/// Named app theme colors.
	/// </summary>
	public enum ColorName
	{
		Blue, 
		Beige,
		Green, 
		Red, 
        Yellow
	}
}
