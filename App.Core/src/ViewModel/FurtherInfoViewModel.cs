/*
 * Backs the screen shown after a quiz answer. It exposes the question, the user's answer, the
 * correct answer and the further-info text and link, and it builds upper-cased localized button
 * labels. Clicks on the next-question, source and share buttons raise plain events for the view to
 * handle. The favorite toggle is the only step that calls out: it saves or deletes the favorite
 * remotely, mirrors the change on the user object, then notifies the view.
 */
using System;
using System.Linq;

using App.Core.Comm;
using App.Core.Model;
using App.Core.Styles;

namespace App.Core.ViewModel
{
	public class FurtherInfoViewModel : ViewModelBase
	{
		ILocaleHelper _localeHelper;
		User _user;
		Question _question;
		string _userAnswer;
		bool _userAnswerIsCorrect;
		bool _hasMoreQuestions;
		string _feedbackText;

		public string FeedbackText { get { return _feedbackText; } }
		public BaseStyles Styles { get; private set; }

		public event EventHandler ShowSource, ShowShare, ShowNextQuestion;

		#region favorite
		GalaSoft.MvvmLight.Command.RelayCommand _toggleFavoriteCommand;

		public FurtherInfoViewModel(Question question, string userAnswer, bool answerIsCorrect, bool hasMoreQuestions, BaseStyles styles, string feedbackText, ILocaleHelper localeHelper = null, User user = null)
		{
			_question = question;
			_userAnswer = userAnswer;
			_userAnswerIsCorrect = answerIsCorrect;
			_hasMoreQuestions = hasMoreQuestions;
			_localeHelper = localeHelper ?? new DefaultLocaleHelper();
			// The user is fixed at construction; when none is passed, whoever is the current user
			// at that moment is used for every favorite check.
			_user = user ?? User.CurrentUser;
			_feedbackText = feedbackText;

			this.Styles = styles == null ? BaseStyles.GetHomeSchema() : styles;
		}

		public bool IsFavorite
		{	
			get { return _user.IsFavoriteQuestion(_question.Id); }
		}

		public string CorrectAnswer
		{
			get
			{
				// Each question type stores its correct answer in a different shape; a type other
				// than these three yields an empty string.
				switch(_question.QuestionTypeHelper)
				{
					case QuestionTypeEnum.BOOLEAN:
						string localeKey = _question.Boolean.Correct ? "QuizTrue" : "QuizFalse";
						return _localeHelper.Localize(localeKey);
					case QuestionTypeEnum.MULTIPLE:
						return _question.Options.First(q => q.IsCorrect)?.DisplayName;
					case QuestionTypeEnum.RANGE:
						return _question.Range.Correct.Value.ToString();
					default:
						return "";
				}
			}
		}

		public string QuestionStr { get { return _question.Name; } }
		public string UserAnswer { get { return _userAnswer; } }
		public bool UserAnswerIsCorrect { get { return _userAnswerIsCorrect; } }

		public string FurtherInfoText { get { return _question.FurtherInfo; } }
		public string FurtherInfoLink { get { return _question.FurtherInfoLink; } }

		public bool ShowText { get { return _question.HasFurtherInfoText(); } }
		public bool ShowLinkButton { get { return _question.HasFurtherInfoLink(); } }

		public string MainButtonText
		{
			get 
			{ 
				// With no further questions the main button leads to the results instead.
				string key = _hasMoreQuestions ? "FurtherInfoButtonNextQuestion" : "FurtherInfoButtonShowResults";
				return _localeHelper.Localize(key).ToUpper();
			}
		}

		public string SourceButtonText
		{
			get { return _localeHelper.Localize("FurtherInfoButtonLink").ToUpper(); }
		}

		public string ShareButtonText
		{
			get { return _localeHelper.Localize("FurtherInfoButtonShare").ToUpper(); }
		}

		public string ToggleFavoriteButtonText
		{
			get 
			{
				string key = IsFavorite ? "FurtherInfoUnsetFavoriteButton" : "FurtherInfoSetFavoriteButton"; 
				return _localeHelper.Localize(key).ToUpper();
			}
		}

		public string ShareContentText
		{
			get
			{
				// There are two format variants: without a link the localized text gets the
				// correct answer and the info text, otherwise it also gets the link as a third
				// argument.
				if(string.IsNullOrEmpty(FurtherInfoLink))
				{
					return string.Format(_localeHelper.Localize("FurtherInfoShareTextNoLink"), CorrectAnswer, FurtherInfoText);
				}

				return string.Format(_localeHelper.Localize("FurtherInfoShareText"), CorrectAnswer, FurtherInfoText, FurtherInfoLink);
			}
		}

		public void NextQuestionClicked()
		{
			// Each click handler raises its event only when something is subscribed; the view
			// decides what the action does.
			if(ShowNextQuestion != null)
				ShowNextQuestion(this, EventArgs.Empty);
		}

		public void SourceClicked()
		{
			if(ShowSource != null)
				ShowSource(this, EventArgs.Empty);
		}

		public void ShareClicked()
		{
			if(ShowShare != null)
				ShowShare(this, EventArgs.Empty);
		}

		public GalaSoft.MvvmLight.Command.RelayCommand ToggleFavoriteCommand
		{
			get
			{
				return _toggleFavoriteCommand ?? (_toggleFavoriteCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () => { await ExecuteToggleFavoriteAsync(); }));
			}
		}

		async System.Threading.Tasks.Task ExecuteToggleFavoriteAsync()
		{
			ErrorMessage = null;

			try
			{
				// The remote call runs first, so if it throws, the user's local favorites stay as
				// they were and IsFavorite is not re-raised.
				if(IsFavorite)
				{
					await _question.DeleteFavoriteQuestion();
					_user.RemoveFavoriteQuestion(_question.Id);
				}
				else
				{
					await _question.SaveFavoriteQuestion();
					_user.AddFavoriteQuestion(_question.Id);
				}

				RaisePropertyChanged("IsFavorite");
			}
			catch(Exception ex)
			{
				// On failure the same toggle command is offered for retry, which flips whatever
				// IsFavorite reports at that time.
				RetryCommand = ToggleFavoriteCommand;
				HandleException(ex);
			}
		}
		#endregion

	}
}
