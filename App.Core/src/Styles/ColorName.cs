/*
 * Declares the theme colors the app can refer to by name, as one enum without explicit values.
 */
namespace App.Core.Styles
{
	/// <summary>
	/// Named app theme colors.
	/// </summary>
	public enum ColorName
	{
		/// <summary>
		/// Values count up from 0 in declaration order, so inserting or reordering members changes
		/// the number of each later one.
		/// </summary>
		Blue, 
		Beige,
		Green, 
		Red, 
        Yellow,
		Accent1,
		Extended1,
		FAImportance1,
		FAImportance2,
		Main1,
		PurpleColor,
		GreenColor,
		PinkColor,
		OrangeColor,
		YellowColor,
		YELLOW_MEDIUM,
		YELLOW_LIGHT,
		Battle,
		Transparent,
		Expose1,
		Primary,
		CB,
		Pure,
		Auto,
		Color10,
		Color5,
		ColorNameB,
		ColorNameE,
		BlueBattle,
		OrangeBattle,
		white,
		black,
		Orange,
		gradient0First,
		gradient1First
	}
}
