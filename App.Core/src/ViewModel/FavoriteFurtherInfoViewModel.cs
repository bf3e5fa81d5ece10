/*
 * Wraps one saved favorite question for display: topic, question text, a correct-answer string
 * derived from the question type, further info text and link, and localized button labels. The
 * favorite state is read live from a User, and the toggle command first updates the backend, then
 * the user's local favorite set, then notifies the view. Locale helper and user are injectable,
 * falling back to defaults.
 */
using System;
using System.Threading.Tasks;
using App.Core.Model;
using GalaSoft.MvvmLight.Command;
using System.Linq;

namespace App.Core.ViewModel
{
    public class FavoriteFurtherInfoViewModel : ViewModelBase
    {
        private ILocaleHelper _localeHelper;

        private FavoriteQuestion _question;
        private User _user;
        
        public string QuestionTopicName { get { return _question.TopicName; } }
        public string QuestionDisplayName { get { return _question.DisplayName; } }
        public string QuestionAnswer
        {
            get
            {
                // BOOLEAN gives the localized "QuizTrue" or "QuizFalse", MULTIPLE the display name
                // of the first correct option, RANGE the correct value as text (42 becomes "42"),
                // and OPINION falls through to an empty string.
                switch (_question.QuestionTypeHelper)
                {
                    case QuestionTypeEnum.BOOLEAN:
                        return _localeHelper.Localize(_question.Boolean.Correct ? "QuizTrue" : "QuizFalse");
                    
                    case QuestionTypeEnum.MULTIPLE:
                        return _question.Options.First(q => q.IsCorrect)?.DisplayName;
                    
                    case QuestionTypeEnum.RANGE:
                        return _question.Range.Correct.Value.ToString();
                    
                    default:
                        return "";
                }
            }
        }
        
        public string FurtherInfoText { get { return _question.FurtherInfo; } }
        public string FurtherInfoLink { get { return _question.FurtherInfoLink; } }

        public bool ShowText{ get { return _question.HasFurtherInfoText(); } }
        public bool ShowLinkButton{ get { return _question.HasFurtherInfoLink(); } }

        /// <summary>
        /// Button labels are localized then upper-cased on every read.
        /// </summary>
        public string SourceButtonText { get { return _localeHelper.Localize("FurtherInfoButtonLink").ToUpper(); } }
        public string ShareButtonText { get { return _localeHelper.Localize("FurtherInfoButtonShare").ToUpper(); } }
        public string ToggleFavoriteButtonText { get
        {
            // The label flips with the current favorite state, offering "unset" when the question
            // is already a favorite.
            var key = IsFavorite ? "FurtherInfoUnsetFavoriteButton" : "FurtherInfoSetFavoriteButton";
            return _localeHelper.Localize(key).ToUpper();
        } }
        
        public string ShareContentText
        {
            get
            {
                // Without a link a two-placeholder template is filled with answer and info text;
                // otherwise the link is passed as a third argument.
                if (string.IsNullOrEmpty(FurtherInfoLink))
                    return string.Format(_localeHelper.Localize("FurtherInfoShareTextNoLink"), QuestionAnswer, FurtherInfoText);
                return string.Format(_localeHelper.Localize("FurtherInfoShareText"), QuestionAnswer, FurtherInfoText, FurtherInfoLink);
            }
        }

        public bool IsFavorite
        {
            // Asked of the user on each read, so it reflects changes made by the toggle command.
            get { return _user.IsFavoriteQuestion(_question.Id); }
        }

        public FavoriteFurtherInfoViewModel(FavoriteQuestion question, ILocaleHelper localeHelper = null, User user = null)
        {
            // Defaults apply when the optional arguments are left null: DefaultLocaleHelper and
            // User.CurrentUser.
            _localeHelper = localeHelper ?? new DefaultLocaleHelper();
            _question = question;
            _user = user ?? User.CurrentUser;
        }

        private RelayCommand _toggleFavoriteCommand;

        public RelayCommand ToggleFavoriteCommand
        {
            get
            {
                return _toggleFavoriteCommand ?? (_toggleFavoriteCommand = new RelayCommand(
                           async () => { await ExecuteToggleFavoriteAsync(); })
                       );
            }
        }
        
        private async Task ExecuteToggleFavoriteAsync()
        {
            ErrorMessage = null;
            try
            {
                // The backend call runs before the local update, so a failed call leaves the
                // user's favorite set unchanged.
                if (IsFavorite)
                {
                    await _question.DeleteFavoriteQuestion();
                    _user.RemoveFavoriteQuestion(_question.Id);
                }
                else
                {
                    await _question.SaveFavoriteQuestion();
                    _user.AddFavoriteQuestion(_question.Id);
                }
                // Only IsFavorite is announced; bindings on values computed from it are not
                // notified here.
                RaisePropertyChanged("IsFavorite");
            }
            catch (Exception e)
            {
                // Retry reruns the toggle, which rereads IsFavorite, so after a failure it
                // attempts the same direction again.
                RetryCommand = ToggleFavoriteCommand;
                HandleException(e);
            }
        }
    }
}
