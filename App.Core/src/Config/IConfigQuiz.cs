/*
 * Read-only integer quiz settings: a countdown, a success bound and a feedback list size.
 */
namespace App.Core.Config
{
    public interface IConfigQuiz
    {
        int Countdown { get; }
        int SuccessBound { get; }
        int FeedbackTextListSize { get; }
    }
}
