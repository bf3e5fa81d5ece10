/*
 * Keeps the best results and attempt count for one level.
 */
namespace App.Core
{
	public class LevelAchievement
	{
		public int Level { get; set; }
		public int Score { get; set; }
		public int Attempts { get; set; }
		public bool Achieved { get; set; }
		public int MaxCorrectAnswers { get; set; }

		/// <summary>
		/// Score and MaxCorrectAnswers keep their maximum, Achieved stays true once set, and
		/// Attempts rises on every call; Score 40 followed by newScore 30 keeps 40.
		/// </summary>
		public void UpdateLevelCompletion (int newScore, int correctAnswers, bool succeeded)
		{
			Score = newScore > Score ? newScore : Score;
			Achieved |= succeeded;
			MaxCorrectAnswers = correctAnswers > MaxCorrectAnswers ? correctAnswers : MaxCorrectAnswers;
			Attempts++;
		}
	}
}
