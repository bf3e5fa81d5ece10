using Android.Content;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using App.Activities;
using App.Core;
using App.Core.Notification;
using App.Core.ViewModel;

namespace App.Notification
{
	/// <summary>
	/// Messages for the push types: "battle_challenge" (someone challenged the user) opens the
	/// battle home at its challenge list, "battle_result" opens the result of the battle BattleId.
	/// Any other type is only shown. Displaying shows the text in a dialog.
	/// </summary>
	public class MessageFactory : IMessageFactory
	{
		public Message CreateMessage(string type)
		{
			switch (type)
			{
			case "battle_challenge":
				return new ChallengeMessage();
			case "battle_result":
				return new ResultMessage();
			default:
				return new TextMessage(null);
			}
		}

		class TextMessage : Message
		{
			readonly string _titleKey;

			public TextMessage(string titleKey)
			{
				_titleKey = titleKey;
			}

			public override void Display()
			{
				base.Display();
				var title = _titleKey == null ? null : TogetherStrings.Localize(_titleKey);
				SimpleIoc.Default.GetInstance<IDialogService>().ShowMessage(Content, title, TogetherStrings.Localize("Ok"), null);
			}

			protected static Context Context
			{
				get { return SimpleIoc.Default.GetInstance<Context>(); }
			}

			/// <summary>
			/// Started from outside any activity, so in a new task.
			/// </summary>
			protected static void Open(Intent intent)
			{
				intent.AddFlags(ActivityFlags.NewTask);
				Context.StartActivity(intent);
			}
		}

		class ChallengeMessage : TextMessage
		{
			public ChallengeMessage() : base("BattleChallengeTitle")
			{
			}

			public override void Execute()
			{
				base.Execute();
				var intent = new Intent(Context, typeof(BattleHomeActivity));
				intent.PutExtra(ViewModelLocator.BattleHomeIsChallenge, true);
				intent.PutExtra(ViewModelLocator.ShouldScrollToChallengesListParam, true);
				Open(intent);
			}
		}

		class ResultMessage : TextMessage
		{
			public ResultMessage() : base("BattleResultTitle")
			{
			}

			public override void Execute()
			{
				base.Execute();
				int battleId;
				if (!int.TryParse(BattleId, out battleId))
					return;

				var intent = new Intent(Context, typeof(BattleResultActivity));
				intent.PutExtra(ViewModelLocator.BattleResultIdParam, battleId);
				Open(intent);
			}
		}
	}
}
