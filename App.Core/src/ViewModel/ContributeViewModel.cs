/*
 * Collects a user-proposed question, with an optional image path and either a username choice or
 * an email, validates it and submits it through the API. Each text setter trims its input, feeds
 * the matching SyntaxValidator and recomputes FormIsValid. The submit command's can-execute check
 * reads that flag, and a successful save raises UserQuestionSubmissionSucceed.
 */
using System;
using System.Threading.Tasks;
using App.Core.Comm;
using App.Core.Model;
using GalaSoft.MvvmLight.Command;
using Ixsavik.DataValidation;

namespace App.Core.ViewModel
{
	public class ContributeViewModel : ViewModelBase
	{
		/// <summary>
		/// Only sent for valid members; other users send their email instead.
		/// </summary>
		public bool ShowUsername = true;

		private string _questionName;
		private string _emailAdress;
		public string ImageFilePath;

		public SyntaxValidator QuestionNameValidator;
		public SyntaxValidator EmailAddressValidator;

		public bool FormIsValid;

		public string QuestionName
		{
			get {
				return _questionName;
			}
			set {
				if (value == _questionName) return;
				// The stored value is trimmed, so assigning " abc" when "abc" is stored still
				// passes the equality check and re-validates.
				string newQuestionName = value.Trim();
				_questionName = newQuestionName;
				// The validator must get the new input before CheckFormValidity reads its IsValid.
				QuestionNameValidator.Input = newQuestionName;
				CheckFormValidity();
			}
		}

		public string EmailAdress
		{
			get
			{
				return _emailAdress;
			}
			set
			{
				if (value == _emailAdress) return;
				var trimmedEmail = value.Trim();
				_emailAdress = trimmedEmail;
				EmailAddressValidator.Input = trimmedEmail;
				CheckFormValidity();
			}
		}

		public event EventHandler UserQuestionSubmissionSucceed;

	    public bool CanSubmitQuestion
	    {
	        get
	        {
                // Both validators are evaluated, then the FormIsValid set by the last setter call
                // is returned.
                EvaluateFields();
	            return FormIsValid;
	        }
	    }

	    public ContributeViewModel()
		{
			QuestionNameValidator = new SyntaxValidator();
			// The first rule rejects input that is empty or only whitespace; the second caps
			// length at 1500 characters, newlines included, so 1501 characters fail.
			QuestionNameValidator.AddRule(new SyntaxRule(@"^(?!\s*$).+", TogetherStrings.Localize("ErrorIsEmpty")));
			QuestionNameValidator.AddRule(new SyntaxRule(@"^[\s\S]{0,1500}$", TogetherStrings.Localize("ErrorTextToLong")));
			// Both validators start from an empty input so IsValid has a defined state before the
			// user types.
			QuestionNameValidator.Input = string.Empty;

			EmailAddressValidator = new SyntaxValidator();
			EmailAddressValidator.AddRule(new SyntaxRule(SyntaxRule.EMAIL_PATTERN_NAMEATSUBDOMAINDOTDOMAIN, TogetherStrings.Localize("ErrorBadEmailSyntax")));
			EmailAddressValidator.CanBeEmpty = true;
			EmailAddressValidator.Input = string.Empty;
		}

        private RelayCommand _submitUserQuestionCommand;
	    public RelayCommand SubmitUserQuestionCommand
	    {
	        get {
	            return _submitUserQuestionCommand ?? (_submitUserQuestionCommand = new RelayCommand(
				           async () => { await ExecuteSubmitUserQuestionAsync(); }, () => CanSubmitQuestion));
	        }
	    }

		private async Task ExecuteSubmitUserQuestionAsync()
		{
			if (IsBusy)
			{
				return; // Do not allow to restart if this command is already running
			}
			ErrorMessage = null;
			IsBusy = true;
			IsReady = false;

			try
			{
				UserQuestion newQuestion = new UserQuestion();
				newQuestion.Name = QuestionName;
				newQuestion.ImageFilePath = ImageFilePath;

				// Members choose whether their username is shown; non-members are identified by
				// the email they entered.
				if (CurrentUser.IsValidMember)
				{
				    newQuestion.ShowUsername = ShowUsername;
				}
				else
				{
					newQuestion.EmailAdress = EmailAdress;
				}

				await Api.Instance.SaveUserQuestion(newQuestion);
				// Busy flags are cleared before the success event so its handlers see an idle view
				// model.
				IsBusy = false;
				IsReady = true;
				UserQuestionSubmissionSucceed(this, new EventArgs());
			}
			catch (Exception ex)
			{
				IsBusy = false;
				IsReady = true;
				HandleException(ex);
			}
		}

		private void CheckFormValidity()
		{
			// The form is valid only when both validators report valid; the first failure stops
			// the check.
			if (!QuestionNameValidator.IsValid)
			{
				FormIsValid = false;
				return;
			}
			if (!EmailAddressValidator.IsValid)
			{
				FormIsValid = false;
				return;
			}
			FormIsValid = true;
		}

        private void EvaluateFields()
        {
            QuestionNameValidator.Evaluate();
            EmailAddressValidator.Evaluate();
        }
	}
}
