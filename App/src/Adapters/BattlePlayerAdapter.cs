/*
 * Binds battle player view models to list rows, reusing the open-challenge row layout, and caches
 * a view holder in each row's tag. GetView inflates and styles a row once, then on every call
 * fills the username, subtitle, won/lost counts, one action button and an optional waiting
 * comment. The action button leads either to an existing battle or to a new challenge against that
 * player, through commands on the view model stored in the button. Before either command runs, the
 * adapter writes its styles to BaseStyles.CurrentBattleSchema, the same static property it copies
 * its default styles from.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using Java.Util;


namespace App.Adapters
{
    public class BattlePlayerAdapter : BaseAdapter
    {
        private readonly Activity _context;

        public List<BattlePlayerViewModel> BattlePlayerList { get; set; }

        public BaseStyles Styles { get; set; }

        public BattlePlayerAdapter(Activity context)
        {
            _context = context;
            // Starts with an empty list and whatever battle schema is active at construction;
            // callers may replace either before rows are bound.
            BattlePlayerList = new List<BattlePlayerViewModel>();
            Styles = BaseStyles.CurrentBattleSchema;
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
		{
            BattlePlayerViewHolder holder = null;
            var view = convertView;

            if (view != null)
            {
                // A recycled row whose tag is not this holder type is not reused; the null holder
                // sends it to the inflate branch below.
                holder = view.Tag as BattlePlayerViewHolder;
            }

            if (holder == null)
            {
                // Colors, text direction and the won/lost icons never vary by item, so they are
                // applied only here, once per inflated row.
                view = _context.LayoutInflater.Inflate(Resource.Layout.AdapterBattleFooterView, parent, false);

                holder = new BattlePlayerViewHolder
                {
                    Username = view.FindViewById<BaseTextView>(Resource.Id.battle_open_challenge_participant_name),
                    Subtitle = view.FindViewById<BaseTextView>(Resource.Id.battle_open_challenge_participant_info),

                    FightWonTextView = view.FindViewById<BaseTextView>(Resource.Id.battle_player_fight_won),
                    FightLostTextView = view.FindViewById<BaseTextView>(Resource.Id.battle_player_fight_lost),

                    FightWonImageView = view.FindViewById<ImageView>(Resource.Id.fight_won_image),
                    FightLostImageView = view.FindViewById<ImageView>(Resource.Id.fight_lost_image),

                    Button = view.FindViewById<NormalButton>(Resource.Id.buttonBattleChallengeRight),
                    Comment = view.FindViewById<BaseTextView>(Resource.Id.battle_player_fight_facebook_comment),

                };

                //Styles
                holder.Username.SetTextColor(Styles.ColorText.GetValue());
                holder.Username.TextDirection = LocalizationHelper.IsRTL()
                       ? TextDirection.Rtl
                       : TextDirection.Ltr;
                holder.Subtitle.SetTextColor(Styles.ColorText.GetValue());

                holder.FightWonTextView.SetTextColor(Styles.ColorText.GetValue());
                holder.FightWonImageView.SetImageResource(Resource.Drawable.ic_emoticone_vert);

                holder.FightLostTextView.SetTextColor(Styles.ColorText.GetValue());
                holder.FightLostImageView.SetImageResource(Resource.Drawable.ic_emoticone_rouge);

                holder.Button.SetColors(Styles);
                holder.Comment.SetTextColor(Styles.ColorText.GetValue());

                view.Tag = holder;
            }

            var model = BattlePlayerList[position];

            // Even positions use the layer color and odd positions the plain background, e.g. row
            // 0 layer, row 1 background.
            view.SetBackgroundColor(position % 2 == 0 ? Styles.ColorBackgroundLayer.GetValue() : Styles.ColorBackground.GetValue());

            holder.Username.Text = model.Username;
            holder.Subtitle.Text = model.Text;

            holder.FightWonTextView.Text = model.FightWon;
            holder.FightLostTextView.Text = model.FightLost;


            holder.Button.Text = model.ButtonTitle;
            // Both handlers are removed before one is added back, so a reused button never fires
            // two handlers or the same handler twice. Removing a handler that is not attached has
            // no effect.
            holder.Button.Click -= HandleDisplayChallengeButtonEvent;
            holder.Button.Click -= HandleDisplayPlayButtonEvent;
            // Play takes precedence: a model with both DisplayPlayButton and
            // DisplayChallengeButton set gets only the play handler.
            if (model.DisplayPlayButton)
            {
                // The model rides on the button, so one shared handler method can tell which
                // player's row was clicked.
                holder.Button.BattlePlayerEventParam = model;
                holder.Button.Click += HandleDisplayPlayButtonEvent;
                holder.Button.Visibility = ViewStates.Visible;
            }
            else if (model.DisplayChallengeButton)
            {
                holder.Button.BattlePlayerEventParam = model;
                holder.Button.Click += HandleDisplayChallengeButtonEvent;
                holder.Button.Visibility = ViewStates.Visible;
            }
            else
            {
                // A hidden button has no handler attached after the removals above, so it does
                // nothing even if its stale model is still stored.
                holder.Button.Visibility = ViewStates.Gone;
            }

            if (model.DisplayFacebookWaitingComment)
            {
                holder.Comment.Visibility = ViewStates.Visible;
                // The text is written only when the comment is shown, since a Gone view's text is
                // never seen.
                holder.Comment.Text = model.FacebookWaitingComment;
            }
            else
            {
                holder.Comment.Visibility = ViewStates.Gone;
            }

            return view;
        }

        void HandleDisplayPlayButtonEvent(object sender, System.EventArgs e)
        {
            // Writing these styles back to the static schema lets the screen opened by the command
            // use the same colors as this list.
            BaseStyles.CurrentBattleSchema = Styles;
            var model = ((NormalButton)sender).BattlePlayerEventParam;
            // The command runs with a null parameter and reads its target from the view model, so
            // the battle id has to be set first.
            model.NavigateToBattleId = model.BattleId;
            model.NavigateToBattleCommand.Execute(null);
        }

        void HandleDisplayChallengeButtonEvent(object sender, System.EventArgs e)
        {
            BaseStyles.CurrentBattleSchema = Styles;
            var model = ((NormalButton)sender).BattlePlayerEventParam;
            // A new challenge is addressed by the player's username rather than by a battle id.
            model.NavigateToNewChallengeUser = model.Username;
            model.NavigateToBattleNewChallengeCommand.Execute(null);
        }

        public override int Count
        {
            get { return BattlePlayerList == null ? 0 : BattlePlayerList.Count; }
        }

        /// <summary>
        /// Returns the position rather than the model; GetItemId likewise uses the position as the
        /// id.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }


        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag, which holds Java objects.
        /// </summary>
        private class BattlePlayerViewHolder : Java.Lang.Object
        {
            public BaseTextView Username { get; set; }

            public BaseTextView Subtitle { get; set; }

            public BaseTextView FightWonTextView { get; set; }

            public BaseTextView FightLostTextView { get; set; }

            public ImageView FightWonImageView { get; set; }

            public ImageView FightLostImageView { get; set; }

            public NormalButton Button { get; set; }

            public BaseTextView Comment { get; set; }
        }


    }
}
