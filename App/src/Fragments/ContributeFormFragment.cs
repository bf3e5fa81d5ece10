/*
 * Form for submitting a user question with an optional image. Valid members see a switch for
 * showing their username; everyone else sees an email field instead. Field values go into a
 * ContributeViewModel when a field's focus changes or the switch toggles. Images come back from
 * ImagePickerHelper through OnActivityResult, are read into bytes and saved with FileHelper, and
 * the saved path is stored on the view model. Submit runs the view model's command, and its
 * success event is passed on through FormSuccessfullyCompleted. While IsBusy is true, a spinner
 * shows and user interaction is blocked.
 */
using System;
using System.ComponentModel;
using System.IO;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Core.ViewModel;
using App.Helpers;
using App.Views;

namespace App.Fragments
{
    public class ContributeFormFragment : BaseFragment
    {
        /// <summary>
        /// Same values as Android's RESULT_OK (-1) and RESULT_CANCELED (0), compared against the
        /// raw resultCode.
        /// </summary>
        private const int ACTIVITY_RESULT_OK = -1;
        private const int ACTIVITY_RESULT_NOT_OK = 0;

        private BaseTextView _headerTextView;

        private BaseTextView _questionLabelTextView;
        private BaseEditText _questionField;

        private LinearLayout _imagePicker;
        private ImageView _imagePickerImageView;
        private BaseTextView _imagePickerTitleTextView;
        private BaseTextView _imagePickerDescriptionTextView;

        private View _divider;

        private LinearLayout _showUsernameField;
        private BaseTextView _showUsernameTitleTextView;
        private BaseTextView _showUsernameDescriptionTextView;
        private Android.Support.V7.Widget.SwitchCompat _showUsernameSwitch;

        private BaseTextView _emailAddressLabelTextView;
        private BaseEditText _emailAddressField;

        private Button _submitButton;

        private ProgressBar _spinner;

        /// <summary>
        /// Raised with the view model's event args after a submission succeeds. It is a public
        /// field, so owners subscribe to it directly.
        /// </summary>
        public EventHandler FormSuccessfullyCompleted;

        /// <summary>
        /// Bundle keys written in OnSaveInstanceState and read back in OnCreateView.
        /// </summary>
        private const string QUESTION_KEY = "question";
        private const string EMAIL_ADDRESS_KEY = "email_address";
        private const string SHOW_USERNAME_KEY = "show_username";

        /// <summary>
        /// The constructor always sets a ContributeViewModel, so this cast yields that instance.
        /// </summary>
        public ContributeViewModel ContributeViewModel
        {
            get
            {
                return _viewModelBase as ContributeViewModel;
            }
        }

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.Fragment_ContributeForm;
            }
        }

        /// <summary>
        /// The view model exists from construction, so OnCreateView can read CurrentUser straight
        /// away.
        /// </summary>
        public ContributeFormFragment()
        {
            _viewModelBase = new ContributeViewModel();
            _baseStyles = Core.Styles.BaseStyles.GetHomeSchema();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            _headerTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeHeaderTextView);
            _headerTextView.Text = Core.TogetherStrings.Localize("ContributeHeaderText");

            _questionLabelTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeQuestionLabelTextView);
            _questionLabelTextView.Text = Core.TogetherStrings.Localize("ContributeQuestionLabel");
            _questionField = (BaseEditText)view.FindViewById(Resource.Id.ContributeQuestionEditText);
            _questionField.Hint = Core.TogetherStrings.Localize("ContributeQuestionPlaceholder");

            _imagePicker = (LinearLayout)view.FindViewById(Resource.Id.ContributeImageLayout);
            _imagePickerImageView = (ImageView)view.FindViewById(Resource.Id.ContributeImageImageView);
            _imagePickerTitleTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeImageTitleTextView);
            _imagePickerTitleTextView.Text = Core.TogetherStrings.Localize("ContributeImageTitle");
            _imagePickerDescriptionTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeImageDescriptionTextView);
            _imagePickerDescriptionTextView.Text = Core.TogetherStrings.Localize("ContributeImageDescription");

            _divider = view.FindViewById(Resource.Id.ContributeDivider);

            _showUsernameField = (LinearLayout)view.FindViewById(Resource.Id.ContributeShowUsernameLayout);
            _showUsernameSwitch = (Android.Support.V7.Widget.SwitchCompat)view.FindViewById(Resource.Id.ContributeShowUsernameSwitch);
            _showUsernameTitleTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeShowUsernameTitleTextView);
            _showUsernameTitleTextView.Text = Core.TogetherStrings.Localize("ContributeShowUsernameTitle");
            _showUsernameDescriptionTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeShowUsernameDescriptionTextView);
            _showUsernameDescriptionTextView.Text = Core.TogetherStrings.Localize("ContributeShowUsernameDescription");

            _emailAddressLabelTextView = (BaseTextView)view.FindViewById(Resource.Id.ContributeEmailAddressLabelTextView);
            _emailAddressLabelTextView.Text = Core.TogetherStrings.Localize("ContributeEmailAddressTitle");
            _emailAddressField = (BaseEditText)view.FindViewById(Resource.Id.ContributeEmailAddressEditText);
            _emailAddressField.Hint = Core.TogetherStrings.Localize("ContributeEmailAddressPlaceholder");

            _submitButton = (Button)view.FindViewById(Resource.Id.ContributeSubmitButton);
            _submitButton.Text = Core.TogetherStrings.Localize("ContributeSubmitButtonTitle");

            _spinner = view.FindViewById<ProgressBar>(Resource.Id.Progress);

            // Members choose whether their username is shown; non-members give an email address
            // instead.
            if (ContributeViewModel.CurrentUser.IsValidMember)
            {
                _showUsernameField.Visibility = ViewStates.Visible;

                _emailAddressLabelTextView.Visibility = ViewStates.Gone;
                _emailAddressField.Visibility = ViewStates.Gone;
            }
            else
            {
                _showUsernameField.Visibility = ViewStates.Gone;

                _emailAddressLabelTextView.Visibility = ViewStates.Visible;
                _emailAddressField.Visibility = ViewStates.Visible;
            }

            // Saved values go back into the view model rather than into the widgets.
            if (savedInstanceState != null)
            {
                ContributeViewModel.QuestionName = savedInstanceState.GetString(QUESTION_KEY);
                ContributeViewModel.EmailAdress = savedInstanceState.GetString(EMAIL_ADDRESS_KEY);
                ContributeViewModel.ShowUsername = savedInstanceState.GetBoolean(SHOW_USERNAME_KEY);
            }

            InitBaseStyles();

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Reads from the widgets, not the view model. The view model only updates on focus
            // change, so text typed without leaving a field would otherwise be lost.
            outState.PutString(QUESTION_KEY, _questionField.Text);
            outState.PutString(EMAIL_ADDRESS_KEY, _emailAddressField.Text);
            outState.PutBoolean(SHOW_USERNAME_KEY, _showUsernameSwitch.Checked);
        }

        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();

            // Focus events, not text events, push field text to the view model, so it updates when
            // a field gains or loses focus rather than on each keystroke. The submit handler calls
            // ClearFocus before running the command.
            _questionField.FocusChange += QuestionFieldTextChanged;
            _imagePicker.Click += ImagePickerClicked;
            _showUsernameSwitch.CheckedChange += ShowUsernameSwitchValueChanged;
            _emailAddressField.FocusChange += EmailAddressFieldTextChanged;
            _submitButton.Click += SubmitButtonClicked;

            ContributeViewModel.UserQuestionSubmissionSucceed += UserQuestionSubmissionSucceed;
        }

        /// <summary>
        /// Removes exactly the handlers added in RegisterUIEventListeners, so registering again
        /// does not attach them twice.
        /// </summary>
        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();

            _questionField.FocusChange -= QuestionFieldTextChanged;
            _imagePicker.Click -= ImagePickerClicked;
            _showUsernameSwitch.CheckedChange -= ShowUsernameSwitchValueChanged;
            _emailAddressField.FocusChange -= EmailAddressFieldTextChanged;
            _submitButton.Click -= SubmitButtonClicked;

            ContributeViewModel.UserQuestionSubmissionSucceed -= UserQuestionSubmissionSucceed;
        }

        /// <summary>
        /// Copies state from the view model into the views. Only the switch and the validators come
        /// from it here; field text does not.
        /// </summary>
        protected override void ViewModelToView()
        {
            UpdateIsBusy();
            _showUsernameSwitch.Checked = ContributeViewModel.ShowUsername;

            _questionField.Validator = ContributeViewModel.QuestionNameValidator;
            _emailAddressField.Validator = ContributeViewModel.EmailAddressValidator;
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A gallery pick returns the content URI in the result intent's Data.
            if (requestCode == ImagePickerHelper.REQUEST_CODE_GALLERY && resultCode == ACTIVITY_RESULT_OK)
            {
                Android.Net.Uri imageFileUri = data.Data;

                FinalizeImagePicking(imageFileUri);
            }

            // The camera writes into the temp file that OpenPicker created as "contribute.png".
            // The same URI is rebuilt from that name instead of being read from data.
            if (requestCode == ImagePickerHelper.REQUEST_CODE_CAMERA && resultCode == ACTIVITY_RESULT_OK)
            {
                Android.Net.Uri imageFileUri = FileProviderHelper.GetUriForTempImageFile(
                    context: Context,
                    filename: "contribute.png");
                
                FinalizeImagePicking(imageFileUri);
            }
        }

        /// <summary>
        /// Reads the whole picked image into memory and saves it as "contribute.png" through
        /// FileHelper. The returned path goes to the view model, and the picker shows its
        /// file-chosen icon and title.
        /// </summary>
        private void FinalizeImagePicking(Android.Net.Uri imageFileUri)
        {
            byte[] bitmapData = null;

            // The StreamReader is used only for its BaseStream, so the bytes are copied raw
            // without any text decoding.
            using (var imageStreamReader = new StreamReader(Activity.ContentResolver.OpenInputStream(imageFileUri)))
            {
                using (var memStream = new MemoryStream())
                {
                    imageStreamReader.BaseStream.CopyTo(memStream);
                    bitmapData = memStream.ToArray();
                }
            }

            ContributeViewModel.ImageFilePath = Core.Helpers.FileHelper.Instance.Save(
                fileName: "contribute.png",
                bytes: bitmapData);
            
            _imagePickerImageView.SetImageResource(Resource.Drawable.icon_selected);
            _imagePickerTitleTextView.Text = Core.TogetherStrings.Localize("ContributeImageTitleFileChoosen");
        }

        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);

            if (e.PropertyName == nameof(ContributeViewModel.IsBusy))
            {
                UpdateIsBusy();
            }
        }

        /// <summary>
        /// Shows the spinner and disables interaction while busy, and reverses both when IsBusy
        /// turns false.
        /// </summary>
        private void UpdateIsBusy()
        {
            _spinner.Visibility = ContributeViewModel.IsBusy
                ? ViewStates.Visible
                : ViewStates.Gone;

            SetUserInteraction(!ContributeViewModel.IsBusy);
        }

        /// <summary>
        /// Despite its name, this runs on every focus change of the question field and copies its
        /// current text.
        /// </summary>
        private void QuestionFieldTextChanged(object sender, View.FocusChangeEventArgs e)
        {
            ContributeViewModel.QuestionName = _questionField.Text;
        }

        private void ImagePickerClicked(object sender, EventArgs e)
        {
            ClearFocus();

            ImagePickerHelper.OpenImagePicker(
                sourceType: ImagePickerHelper.SourceType.CameraOrGallery,
                context: Context,
                fromFragment: this);
        }

        private void ShowUsernameSwitchValueChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ContributeViewModel.ShowUsername = e.IsChecked;
        }

        private void EmailAddressFieldTextChanged(object sender, View.FocusChangeEventArgs e)
        {
            ContributeViewModel.EmailAdress = _emailAddressField.Text;
        }

        private void SubmitButtonClicked(object sender, EventArgs e)
        {
            ClearFocus();

            // The command is executed with a null parameter.
            ContributeViewModel.SubmitUserQuestionCommand.Execute(null);
        }

        private void UserQuestionSubmissionSucceed(object sender, EventArgs e)
        {
            // Null-conditional, so nothing happens when no owner has subscribed.
            FormSuccessfullyCompleted?.Invoke(
                this,
                e);
        }
    }
}
