/*
 * Counts a topic's levels by quiz status from the wrapped TopicViewModel, one property per counted
 * status.
 */
using System;
using GalaSoft.MvvmLight;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using App.Core;

namespace App.Core.ViewModel
{
    /// <summary>
    /// CLOSED exists here but no count property reads it.
    /// </summary>
    public enum QuizStatus {NOT_STARTED, ATTEMPTED, COMPLETED, CLOSED};
    
    public class TopicCompletionViewModel : ViewModelBase
    {
        private TopicViewModel _topicVM;

        public TopicCompletionViewModel(TopicViewModel topicVM)
        {
            _topicVM = topicVM;
        }

        public int CompletedLevels
        {
            get {return LevelCount(QuizStatus.COMPLETED); }
        }

        public int AttemptedLevels
        {
            get {return LevelCount(QuizStatus.ATTEMPTED); }
        }

        public int NotStartedLevels
        {
            get {return LevelCount(QuizStatus.NOT_STARTED); }
        }

        private int LevelCount(QuizStatus quizStatus)
        {
            // If Levels is null the null-conditional yields null and the result falls back to 0.
            return _topicVM.Levels
                ?.Count(quiz => quiz.Status == quizStatus)
                ?? 0;
        }
    }
}
