/*
 * Binds a list of open battle challenges to list rows, one row per challenge view model. GetView
 * inflates or reuses a row, paints it in alternating challenge colors, and fills the opponent
 * name, elapsed time and won/lost counts. It then shows a cancel button, a play button, both or
 * neither, depending on the challenge. BattleOpenChallenges and BaseStyles must be set before the
 * list asks for rows, because GetView reads both without null checks; Count alone treats a null
 * list as empty. Button clicks act only while CanPerformBattle is true, and that flag is read at
 * click time.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using TogetherStrings = App.Core.TogetherStrings;

namespace App.Adapters
{
    public class BattleOpenChallengeAdapter : BaseAdapter
    {
        private readonly Activity _context;
        private List<BattleOpenChallengeViewModel> _battleOpenChallenges;
        /// <summary>
        /// The getter is private, so only this adapter reads the list. The setter does not call
        /// NotifyDataSetChanged, so assigning a new list does not refresh the rows by itself.
        /// </summary>
        public List<BattleOpenChallengeViewModel> BattleOpenChallenges { private get { return _battleOpenChallenges; } set { _battleOpenChallenges = value; } }
		public BaseStyles BaseStyles { get; set; }

        /// <summary>
        /// Checked inside each click handler rather than when a row is bound, so changing it takes
        /// effect on the next click without rebinding any row.
        /// </summary>
        public bool CanPerformBattle { get; set; }

        public BattleOpenChallengeAdapter(Activity context)
        {
            _context = context;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
		{
            // A recycled row is reused as it is. Every child below is rewritten or hidden for the
            // new position, so nothing from the previously shown challenge stays visible.
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.AdapterBattleFooterView, parent, false);

            if (view == null)
            {
                return null;
            }

            // Position parity picks the color: rows 0, 2 and 4 use the even color, and rows 1 and
            // 3 use the odd color.
            view.SetBackgroundColor(position % 2 == 0 ? BaseStyles.ColorBackgroundChallengeEven.GetValue() : BaseStyles.ColorBackgroundChallengeOdd.GetValue());

            var battleChallenge = BattleOpenChallenges[position];

            var newNotifyImageView = view.FindViewById<ImageView>(Resource.Id.new_battleopenchallenge_notify);
            // The badge image is set on every bind, and only its visibility depends on
            // IsNewChallenged. Gone, not Invisible, is used, so an old challenge's row takes no
            // space for the badge.
            newNotifyImageView.SetImageResource(LocalizationHelper.GetNewTopicImageResourceId());

            if (battleChallenge.IsNewChallenged)
            {
                newNotifyImageView.Visibility = ViewStates.Visible;
            }
            else
            {
                newNotifyImageView.Visibility = ViewStates.Gone;                
            }

            var textViewName = view.FindViewById<BaseTextView>(Resource.Id.battle_open_challenge_participant_name);
            textViewName.Text = battleChallenge.OpponentName;
			textViewName.SetTextColor(BaseStyles.ColorText.GetValue());
            // Direction follows the current locale, so names are laid out right-to-left when
            // LocalizationHelper reports an RTL language.
            textViewName.TextDirection = LocalizationHelper.IsRTL()
                       ? TextDirection.Rtl
                       : TextDirection.Ltr;

            var textViewInfo = view.FindViewById<BaseTextView>(Resource.Id.battle_open_challenge_participant_info);
            textViewInfo.Text = battleChallenge.EllapsedTimeText;
            textViewInfo.SetTextColor(BaseStyles.ColorText.GetValue());


            var imageViewWon = view.FindViewById<ImageView>(Resource.Id.fight_won_image);
            imageViewWon.SetImageResource(Resource.Drawable.ic_emoticone_vert);
            var textViewWon = view.FindViewById<BaseTextView>(Resource.Id.battle_player_fight_won);
            textViewWon.Text = battleChallenge.OpponentFightWon;
			textViewWon.SetTextColor(BaseStyles.ColorText.GetValue());

            var imageViewLost = view.FindViewById<ImageView>(Resource.Id.fight_lost_image);
            imageViewLost.SetImageResource(Resource.Drawable.ic_emoticone_rouge);
            var textViewLost = view.FindViewById<BaseTextView>(Resource.Id.battle_player_fight_lost);
            textViewLost.Text = battleChallenge.OpponentFightLost;
			textViewLost.SetTextColor(BaseStyles.ColorText.GetValue());

			var cancelBattleView = view.FindViewById<NormalButton>(Resource.Id.buttonBattleChallengeLeft);
            
			if (battleChallenge.CanCancelBattle)
			{
				cancelBattleView.Text = battleChallenge.CancelButtonValue;
				cancelBattleView.SetColors(BaseStyles);
				// The handler is added once per button and reads the row's position from the tag,
				// so a recycled row cancels only the challenge it shows.
				if (cancelBattleView.Tag == null)
				{
					cancelBattleView.Click += (sender, e) =>
					{
						// The tag is assigned on every bind right after this registration, so by
						// the time a click can arrive it holds the int position of the row
						// currently shown.
						var challenge = BattleOpenChallenges[(int)cancelBattleView.Tag];
						if (CanPerformBattle) {
							challenge.CancelBattle(challenge.BattleId);
						}
					};
				}
				cancelBattleView.Tag = position;
				cancelBattleView.Visibility = ViewStates.Visible;
			}
			else
			{
				cancelBattleView.Visibility = ViewStates.Gone;
			}

			var confirmBattleView = view.FindViewById<NormalButton>(Resource.Id.buttonBattleChallengeRight);           
            confirmBattleView.SetTextColor(BaseStyles.ColorText.GetValue());

			// The play button appears only when the current player was challenged, not when they
			// issued the challenge. Its label comes from a localized string key rather than from
			// the view model.
			if (!battleChallenge.IsCurrentPlayerChallenger)
			{
				confirmBattleView.Text = TogetherStrings.Localize("BattleButtonPlay");
				confirmBattleView.SetColors(BaseStyles);
				if (confirmBattleView.Tag == null)
				{
					confirmBattleView.Click += (sender, e) =>
					{
						var challenge = BattleOpenChallenges[(int)confirmBattleView.Tag];
						if (CanPerformBattle) {
							challenge.NavigateToBattle(challenge.BattleId);
						}
					};
				}
				confirmBattleView.Tag = position;
				confirmBattleView.Visibility = ViewStates.Visible;
			}
			else
			{
				confirmBattleView.Visibility = ViewStates.Gone;
			}

			// The start margin is applied only when both buttons show, and reset otherwise, so a
			// recycled row drops the margin once the cancel button is hidden.
			if(battleChallenge.CanCancelBattle && !battleChallenge.IsCurrentPlayerChallenger)
			{
                // GetDimension returns pixels as a float, and the cast truncates it to an int.
                var marginStart = (int)view.Resources.GetDimension (Resource.Dimension.SpaceTiny);
				var buttonParams = confirmBattleView.LayoutParameters as LinearLayout.LayoutParams;
				// The cast assumes the button sits in a LinearLayout. Reassigning LayoutParameters
				// makes the view pick up the changed margin.
				buttonParams.MarginStart = marginStart;
				confirmBattleView.LayoutParameters = buttonParams;
			}
			else
			{
				var buttonParams = confirmBattleView.LayoutParameters as LinearLayout.LayoutParams;
				buttonParams.MarginStart = 0;
				confirmBattleView.LayoutParameters = buttonParams;
			}

            return view;
        }

        public override int Count
        {
            get { return BattleOpenChallenges == null ? 0 : BattleOpenChallenges.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the position itself rather than the challenge. GetItemId likewise uses the
            // position as the id.
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
    }
}
