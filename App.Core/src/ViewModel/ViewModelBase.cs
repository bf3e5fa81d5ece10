/*
 * An abstract base that gives each view model a current user, busy and ready flags, an error
 * message and lazily created relay commands for Facebook sign-in, account creation, login and
 * profile editing. The RaisePropertyChanged override routes every change notification through
 * MainThreadHelper's dispatcher, so setters can be called from await continuations. The async
 * handlers behind the commands follow one pattern: return if IsBusy, clear ErrorMessage, set
 * IsBusy, await a User call, then run LoadDataCommand. Any exception is passed to SetErrorMessage,
 * which maps its type to a localized StatusMessage for the view. Subclasses can replace
 * LoadDataCommand and RetryCommand and override the protected virtual navigation handlers.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;

using App.Core;
using App.Core.Model;
using App.Core.Debug;
using App.Core.Comm;
using App.Core.RSSFeedItems;

using Ixsavik.Threading;

namespace App.Core.ViewModel
{
	/// <summary>
	///  Base class for all ViewModels in the PCL Project that handles generic data operations and navigation
	/// </summary>
	public abstract class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
	{
		/// <summary>
		/// Backing field for CurrentUser; the setter compares it with == before notifying.
		/// </summary>
		private User _user;
		private bool _isBusy;
		private bool _isReady;
		protected RelayCommand _loadDataCommand;
		private RelayCommand _authenticateFacebookCommand;
		private RelayCommand _createUserCommand;
		private RelayCommand _showLoginDialogCommand;
		private RelayCommand _showLoginDialogWithNewAccountCommand;
		private RelayCommand _showProfileEditingCommand;
		private RelayCommand _showLoginCommand;
		/// <summary>
		/// Last mapped error. The command handlers set it to null before starting work, and
		/// SetErrorMessage fills it when something fails.
		/// </summary>
		private StatusMessage _errorMessage;

		/// <summary>
		/// Creates a new ViewModelBase.
		/// </summary>
		public ViewModelBase()
		{
			// Seeds the user from the static User.CurrentUser; the change notification goes
			// through the dispatcher like every other.
			CurrentUser = User.CurrentUser;
		}

		/// <summary>
		/// Activates the ViewModel.
		/// </summary>
		virtual public void Activate()
		{
			// Re-reads User.CurrentUser on each activation, so a user replaced while this view
			// model was inactive is picked up; the setter raises nothing if it is the same user.
			CurrentUser = User.CurrentUser;
		}

		/// <summary>
		/// Deactivates the ViewModel.
		/// </summary>
		virtual public void Deactivate() { }

		/// <summary>
		/// Invokes the call on the main thread
		/// </summary>
		/// <param name="propertyExpression">Property expression.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public override void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			// Every property setter in this class ends up here, so bound views are notified
			// through MainThreadHelper's dispatcher rather than on whatever thread ran the setter.
			MainThreadHelper.Dispatcher.BeginInvoke(() => base.RaisePropertyChanged(propertyExpression));
		}

		/// <summary>
		/// Gets or sets the FacebookToken
		/// </summary>
		/// <value>The FacebookToken</value>
		public string FacebookToken { get; set; }

		/// <summary>
		/// Gets or sets the CurrentUser
		/// </summary>
		/// <value>The CurrentUser</value>
		public User CurrentUser 
		{ 
			get { return _user; }
			set 
			{ 
				// Skips the notification when the same user is assigned again.
				if (_user == value)
					return;
				
				_user = value;

				RaisePropertyChanged(() => CurrentUser);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is busy.Used by the View to show a loading indicator.
		/// </summary>
		/// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
		public bool IsBusy 
		{ 
			get { return _isBusy; }
			set { 
				// Notifies only on a real change, so the second IsBusy = false at the end of each
				// handler raises nothing after a successful run.
				if (_isBusy != value)
				{
					_isBusy = value;

					RaisePropertyChanged(() => IsBusy);
				}			
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether thisinstance is ready.Can be used by the view to show/hide data
		/// </summary>
		/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
		public bool IsReady
		{ 
			get { return _isReady; }
			set { 
				// Unlike IsBusy, IsReady raises a notification on every assignment, even when the
				// value is unchanged.
				_isReady = value;

				RaisePropertyChanged(() => IsReady);
			}
		}

		/// <summary>
		/// Gets or sets the retry command
		/// </summary>
		/// <value>The retry command</value>
		public virtual RelayCommand RetryCommand { get; set; }

		/// <summary>
		/// Gets or sets the load data command.
		/// </summary>
		/// <value>The load data command.</value>
		public virtual RelayCommand LoadDataCommand 
		{ 
			// The default is a no-op command created on first read. ExecuteAuthenticateFacebook
			// and ExecuteCreateUser call it after a successful login, so a subclass must override
			// this property or assign the protected field for anything to load.
			get { return _loadDataCommand ?? (_loadDataCommand = new RelayCommand(() => {  }));}
			set { _loadDataCommand = value; }
		}

		/// <summary>
		/// Gets or sets the AuthenticateFacebookCommand.
		/// </summary>
		/// <value>The AuthenticateFacebookCommand.</value>
		public RelayCommand AuthenticateFacebookCommand 
		{ 
			// RelayCommand runs the async lambda without awaiting it, so Execute returns before
			// the authentication finishes; progress is visible only through IsBusy, IsReady and
			// ErrorMessage.
			get { return _authenticateFacebookCommand ?? (_authenticateFacebookCommand = new RelayCommand(async () => { await ExecuteAuthenticateFacebook(); }));}
			set { _authenticateFacebookCommand = value; }
		}

		/// <summary>
		/// Gets or sets the CreateUserCommand.
		/// </summary>
		/// <value>The CreateUserCommand.</value>
		public RelayCommand CreateUserCommand 
		{ 
			get { return _createUserCommand ?? (_createUserCommand = new RelayCommand(async () => { await ExecuteCreateUser(); }));}
			set { _createUserCommand = value; }
		}

		/// <summary>
		/// Gets or sets the ShowLoginDialogCommand.
		/// </summary>
		/// <value>The ShowLoginDialogCommand.</value>
		public RelayCommand ShowLoginDialogCommand 
		{ 
			get { return _showLoginDialogCommand ?? (_showLoginDialogCommand = new RelayCommand(async () => { await ExecuteShowLogin(); }));}
			set { _showLoginDialogCommand = value; }
		}

		/// <summary>
		/// Gets or sets the ShowLoginDialogWithNewAccountCommand.
		/// </summary>
		/// <value>The ShowLoginDialogWithNewAccountCommand.</value>
		public RelayCommand ShowLoginDialogWithNewAccountCommand 
		{ 
			get { return _showLoginDialogWithNewAccountCommand ?? (_showLoginDialogWithNewAccountCommand = new RelayCommand(async () => { await ExecuteShowLoginWithNewAccount(); }));}
			set { _showLoginDialogWithNewAccountCommand = value; }
		}

		/// <summary>
		/// Gets or sets the ShowProfileEditingCommand.
		/// </summary>
		/// <value>The ShowProfileEditingCommand.</value>
		public RelayCommand ShowProfileEditingCommand 
		{ 
			get { return _showProfileEditingCommand ?? (_showProfileEditingCommand = new RelayCommand(async () => { await ExecuteProfileEditing(); }));}
			set { _showProfileEditingCommand = value; }
		}

		/// <summary>
		/// Navigates with the one-argument NavigateTo, whereas ShowLoginDialogCommand passes a null
		/// parameter. Its handler is private, so subclasses cannot override it.
		/// </summary>
		public RelayCommand ShowLoginCommand
		{
			get { return _showLoginCommand ?? (_showLoginCommand = new RelayCommand(async () => { await ExecuteShowLoginAsync(); }));}
			set { _showLoginCommand = value; }
		}

		protected async Task ExecuteAuthenticateFacebook()
		{
			// A blank or missing token, or a command already running, makes the call return
			// silently without touching any state.
			if (IsBusy || string.IsNullOrWhiteSpace(FacebookToken))
				return;

			// The view sees a cleared error, a busy state and hidden data while the request runs.
			ErrorMessage = null;
			IsBusy = true;
			IsReady = false;

			try 
			{
				// Sends a new User that carries only the token; the user returned by UpdateUser
				// replaces CurrentUser.
				User user = new User { FacebookAccessToken = FacebookToken };
				user = await User.UpdateUser (user);
				CurrentUser = user;

				// The API is authorized with the token only after the user update has succeeded.
				Api.Instance.AuthorizeFacebook (FacebookToken);

				// IsBusy is cleared before loading, so a load handler that uses the same IsBusy
				// guard as the handlers here is not turned away.
				IsBusy = false;
				LoadDataCommand.Execute (null);
				// Only the success path sets IsReady back to true; after a failure it stays false.
				IsReady = true;
			}
			catch (Exception ex) 
			{
				// Points RetryCommand at this command, so the view's retry action runs the
				// Facebook authentication again.
				RetryCommand = AuthenticateFacebookCommand;
				HandleException (ex);
			} 

			// Reached on both paths, so an exception never leaves the view model stuck in the busy
			// state.
			IsBusy = false;
		}

		protected async Task ExecuteCreateUser()
		{
			// Unlike the Facebook path, this handler does not reset IsReady first and does not set
			// RetryCommand on failure.
			if (IsBusy)
				return;

			ErrorMessage = null;
			IsBusy = true;

			try 
			{
				CurrentUser = await User.CreateNewUser ();

				IsBusy = false;
				LoadDataCommand.Execute (null);
				IsReady = true;
			}
			catch (Exception ex) 
			{
				HandleException (ex);		
			} 

			IsBusy = false;
		}

		/// <summary>
		/// The body never awaits, so the navigation runs synchronously. Errors are only logged and
		/// never reach ErrorMessage.
		/// </summary>
		protected virtual async Task ExecuteShowLogin()
		{
			try 
			{
				var nav = SimpleIoc.Default.GetInstance<INavigationService>();
				nav.NavigateTo("PageLogin", null);
			}
			catch (Exception e) 
			{
				Log.Report(e);
			}
		}

		/// <summary>
		/// Creates a fresh user before opening the login page; navigation happens only if
		/// CreateNewUser succeeds.
		/// </summary>
		protected virtual async Task ExecuteShowLoginWithNewAccount()
		{
			if (IsBusy)
				return;

			ErrorMessage = null;
			IsBusy = true;

			try 
			{
				CurrentUser = await User.CreateNewUser ();

				var nav = SimpleIoc.Default.GetInstance<INavigationService>();
				nav.NavigateTo("PageLogin", null);

				IsBusy = false;
			}
			catch (Exception ex) 
			{
				HandleException (ex);		
			} 

			IsBusy = false;
		}

		protected virtual async Task ExecuteProfileEditing()
		{
			try 
			{
				var nav = SimpleIoc.Default.GetInstance<INavigationService>();
				nav.NavigateTo("PageProfileEdit", null);
			}
			catch (Exception e) 
			{
				Log.Report(e);
			}
		}

		private async Task ExecuteShowLoginAsync()
		{
			try 
			{
				var nav = SimpleIoc.Default.GetInstance<INavigationService>();
				nav.NavigateTo("PageLogin");
			}
			catch (Exception e) 
			{
				Log.Report(e);
			}
		}


		/// <summary>
		/// The single entry point the command handlers use for failures.
		/// </summary>
		protected void HandleException (Exception exception)
		{
			SetErrorMessage (exception);
		} 

		/// <summary>
		/// The first matching type test wins, so the specific API exceptions are tested before the
		/// general ApiException. For example, an ApiDeleteBattleException gets ShowCancel = true
		/// and never reaches the generic branch.
		/// </summary>
		protected void SetErrorMessage (Exception exception)
		{
			// Authorization failures offer to log in with a new account and also allow continuing.
			if (exception is ApiAuthorisationException || exception is ApiOAuthException)
			{
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("StatusMessageAuthorisationTitle").ToUpper(),
					Text = TogetherStrings.Localize("StatusMessageAuthorisationText"),
					ActionLabel = TogetherStrings.Localize("StatusMessageAuthorisationButton").ToUpper(),
					ActionType = StatusMessage.Type.LoginWithNewAccount,
					ShowContinue = true
				};

				((ApiException)exception).Report ();
			} 
			else if (exception is ApiConnectionException)
			{
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("StatusMessageConnectionTitle").ToUpper(),
					Text = TogetherStrings.Localize("StatusMessageConnectionText"),
					ActionLabel = TogetherStrings.Localize("StatusMessageConnectionButton").ToUpper(),
					ActionType = StatusMessage.Type.Retry
				};

				((ApiException)exception).Report ();
			}
			else if (exception is ApiValidationException)
			{
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("StatusMessageGeneralErrorTitle").ToUpper(),
					Text = TogetherStrings.Localize("StatusMessageGeneralErrorText"),
					ActionLabel = TogetherStrings.Localize("StatusMessageGeneralErrorButton").ToUpper(),
					ActionType = StatusMessage.Type.Retry
				};

				((ApiException)exception).Report ();
			}
			else if (exception is FacebookRequiredException || exception is ApiFacebookAuthorisationException)
			{
				// The Facebook case is not reported. It hides the normal action and shows a
				// Facebook button instead.
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("FacebookRequiredAlertTitle").ToUpper(), 
					Text = TogetherStrings.Localize("FacebookRequiredAlertText"),
					FacebookLabel = TogetherStrings.Localize("FacebookRequiredAlertButtonFacebook").ToUpper(),
					ActionType = StatusMessage.Type.Facebook,
					ShowFacebook = true,
					ShowAction = false
				};
			}
			else if (exception is ApiDeleteBattleException)
			{
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("StatusMessageGeneralErrorTitle").ToUpper(),
					Text = TogetherStrings.Localize("StatusMessageGeneralErrorText"),
					ActionLabel = TogetherStrings.Localize("StatusMessageGeneralErrorButton").ToUpper(),
					ActionType = StatusMessage.Type.Retry,
					ShowCancel = true
				};

				((ApiException)exception).Report ();
			}
			else if (exception is ApiException)
			{
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("StatusMessageGeneralErrorTitle").ToUpper(),
					Text = TogetherStrings.Localize("StatusMessageGeneralErrorText"),
					ActionLabel = TogetherStrings.Localize("StatusMessageGeneralErrorButton").ToUpper(),
					ActionType = StatusMessage.Type.Retry
				};

				((ApiException)exception).Report ();
			}
			else if (exception is ProfileOptionalFieldRequiredException)
			{
				// Sends the user to profile editing and shows no cancel option.
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("AccountOptionalAlertTitle").ToUpper(), 
					Text = TogetherStrings.Localize("AccountOptionalAlertText"),
					ActionLabel = TogetherStrings.Localize("AccountOptionalAlertButtonEdit").ToUpper(),
					ActionType = StatusMessage.Type.Profile,
					ShowCancel = false
				};
			}
			else if (exception is RegistrationRequiredException)
			{
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("AccountRequiredAlertTitle").ToUpper(), 
					Text = TogetherStrings.Localize("AccountRequiredAlertText"),
					ActionLabel = TogetherStrings.Localize("AccountRequiredAlertButtonRegister").ToUpper(),
					ActionType = StatusMessage.Type.Login,
					ShowCancel = true
				};
			}
			else if (exception is EmailInvalidException)
			{
				// Reuses the register button label from the account-required message.
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("EmailInvalidAlertTitle").ToUpper(), 
					Text = TogetherStrings.Localize("EmailInvalidAlertText"),
					ActionLabel = TogetherStrings.Localize("AccountRequiredAlertButtonRegister").ToUpper(),
					ActionType = StatusMessage.Type.Login,
					ShowCancel = true
				};
			}
			else if (exception is AccountIncompleteException)
			{
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("AccountIncompleteAlertTitle").ToUpper(), 
					Text = TogetherStrings.Localize("AccountIncompleteAlertText"),
					ActionLabel = TogetherStrings.Localize("AccountRequiredAlertButtonRegister").ToUpper(),
					ActionType = StatusMessage.Type.Login,
					ShowCancel = true
				};
			}
			else if (exception is RSSFeedItemsConnectionException)
			{
				// The RSS branches cast to RSSFeedItemsException before reporting, not to
				// ApiException.
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("StatusMessageConnectionTitle").ToUpper(),
					Text = TogetherStrings.Localize("StatusMessageConnectionText"),
					ActionLabel = TogetherStrings.Localize("StatusMessageConnectionButton").ToUpper(),
					ActionType = StatusMessage.Type.Retry
				};

				((RSSFeedItemsException)exception).Report ();
			}
			else if (exception is RSSFeedItemsParsingException)
			{
				ErrorMessage = new StatusMessage () { 
					Title = TogetherStrings.Localize("StatusMessageGeneralErrorTitle").ToUpper(),
					Text = TogetherStrings.Localize("StatusMessageGeneralErrorText"),
					ActionLabel = TogetherStrings.Localize("StatusMessageGeneralErrorButton").ToUpper(),
					ActionType = StatusMessage.Type.Retry
				};

				((RSSFeedItemsException)exception).Report ();
			}
			else
			{
				// Unrecognized exceptions are logged as errors and leave ErrorMessage unchanged.
				Log.Report (exception, Log.Severity.Error);
			}
		}

		/// <summary>
		/// Gets or sets the ErrorMessage and notify view
		/// </summary>
		/// <value>The ErrorMessage.</value>
		public StatusMessage ErrorMessage 
		{ 
			get { return _errorMessage; }
			set {
				// Compares by reference, so assigning any newly built StatusMessage always raises
				// a notification.
				if (value != _errorMessage)
				{
					_errorMessage = value;

					RaisePropertyChanged(() => ErrorMessage);
				}			
			}
		}
	}
}
