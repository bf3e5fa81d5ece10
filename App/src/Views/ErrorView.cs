/*
 * Builds a vertical stack in code with a title, a text and four buttons, and fills them from a
 * StatusMessage when one is assigned. Each button's visibility follows the message's matching
 * flag, and its label comes from the message. Every part gets a resource id, so screens can find
 * it.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Core;
using App.Core.Model;
using Xamarin.Facebook.Login.Widget;

namespace App.Views
{
	/// <summary>
	/// Overlay that shows a StatusMessage: title, text and the buttons the message asks for, each
	/// labelled by it (Continue and Cancel have their usual label when it gives none). Hidden until
	/// a screen shows it.
	/// </summary>
	public class ErrorView : RelativeLayout
	{
		StatusMessage _errorMessage;

		public ErrorView(Context context) : base(context)
		{
			Initialize();
		}

		public ErrorView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public ErrorView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		public BaseTextView Title { get; private set; }
		public BaseTextView Text { get; private set; }
		public NormalButton ActionButton { get; private set; }
		public LoginButton LoginButton { get; private set; }
		public NormalButton ContinueButton { get; private set; }
		public NormalButton CancelButton { get; private set; }

		/// <summary>
		/// The order of the Add calls sets the top-to-bottom order on screen; only the cancel
		/// button uses the secondary style.
		/// </summary>
		void Initialize()
		{
			var content = new LinearLayout(Context) { Orientation = Orientation.Vertical };
			Title = Add(content, new BaseTextView(Context), Resource.Id.errorTitle);
			Text = Add(content, new BaseTextView(Context), Resource.Id.errorText);
			ActionButton = Add(content, new NormalButton(Context), Resource.Id.errorActionButton);
			LoginButton = Add(content, new LoginButton(Context), Resource.Id.errorLoginButton);
			ContinueButton = Add(content, new NormalButton(Context), Resource.Id.errorContinueButton);
			CancelButton = Add(content, new NormalButton(Context, NormalButton.Type.Secondary), Resource.Id.errorCancelButton);
			AddView(content);
			Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Gives the child its resource id, appends it to the stack and returns it with its own
		/// type, so each property is set in one line.
		/// </summary>
		static T Add<T>(LinearLayout parent, T view, int id) where T : View
		{
			view.Id = id;
			parent.AddView(view);
			return view;
		}

		/// <summary>
		/// Null keeps what is shown; the screens hide the overlay themselves.
		/// </summary>
		public StatusMessage ErrorMessage
		{
			get { return _errorMessage; }
			set
			{
				// The field stores null too, so the getter returns null while the earlier texts
				// stay on screen.
				_errorMessage = value;
				if (value == null)
					return;

				Title.Text = value.Title;
				Text.Text = value.Text;
				Show(ActionButton, value.ShowAction, value.ActionLabel);
				Show(LoginButton, value.ShowFacebook, value.FacebookLabel);
				// Fallback labels are localized and upper-cased; e.g. a message with ShowContinue
				// and no ContinueLabel shows the localized continue text in capitals.
				Show(ContinueButton, value.ShowContinue, value.ContinueLabel ?? TogetherStrings.Localize("RegistrationButtonContinue").ToUpper());
				Show(CancelButton, value.ShowCancel, value.CancelLabel ?? TogetherStrings.Localize("BattleButtonCancel").ToUpper());
			}
		}

		static void Show(Button button, bool show, string label)
		{
			// Text is set even on a hidden button, so no label from an earlier message lingers.
			button.Text = label;
			button.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
