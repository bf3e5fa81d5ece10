using System;

namespace App.Core.Model

{
	/// <summary>
	/// Status message that can be displayed by <see cref="App.Platform.Activities.StatusActivity"/>
	/// </summary>
	public class StatusMessage
	{
		/// <summary>
		/// Chooses which action StatusActivity offers for the message.
		/// </summary>
		public enum Type
		{
			Retry,
			Login,
			LoginWithNewAccount,
			Profile,
			None,
			Facebook
		}

		/// <summary>
		/// Message title
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Message text
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// Message action type <see cref="App.Platform.Activities.StatusActivity"/>
		/// </summary>
		public Type ActionType { get; set; }

        public bool ShowAction { get; set; }

		/// <summary>
		/// Message action label
		/// </summary>
		public string ActionLabel { get; set; }

        public bool ShowFacebook { get; set; }

        public string FacebookLabel { get; set; }
        
        public bool ShowCancel { get; set; }
        
        public string CancelLabel { get; set; }

        public bool ShowContinue { get; set; }

        public string ContinueLabel { get; set; }

        /// <summary>
        /// The action button shows by default; the other buttons stay hidden unless set.
        /// </summary>
        public StatusMessage()
        {
            this.ShowAction = true;
        }
	}
}
