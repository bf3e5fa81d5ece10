/*
 * Shows a battle history list in which each row has a win or loss icon, the opponent's display
 * name and a score text, on alternating background colours. The caller assigns the list through
 * Battles, which only this class can read back. Styles must be set before any row is drawn, since
 * GetView reads its colours without a null check. Count follows the list, and GetItem and
 * GetItemId both return the position itself.
 */
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;

namespace App.Adapters
{
    public class BattleHistoryAdapter : BaseAdapter
    {
        readonly Activity _context;
        public BaseStyles Styles { get; set; }

        List<BattleResultViewModel> _battles;
        public List<BattleResultViewModel> Battles
        {
            // The getter is private, so outside code can replace the list but cannot read it back.
            private get { return _battles; }
            set { _battles = value; }
        }

        public BattleHistoryAdapter(Activity context)
        {
            _context = context;
            Battles = new List<BattleResultViewModel>();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as it is. Every field below is rewritten on each call, so
            // no value from an earlier battle stays on the row.
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.BattleHistoryItemView, parent, false);

            if (view == null)
            {
                return null;
            }

            // Even rows get ColorBackground and odd rows get ColorBackgroundLayer. For example,
            // position 2 is plain and position 3 is layered.
            view.SetBackgroundColor(
                (position % 2) == 0 ? Styles.ColorBackground.GetValue() : Styles.ColorBackgroundLayer.GetValue());

            var battleResult = Battles[position];
                        
            var resultImageView = view.FindViewById<ImageView>(Resource.Id.battle_history_icon);
            // Only a Won result shows the stars icon. Every other result value falls through to
            // the moon icon.
            resultImageView.SetImageResource(
                battleResult.PlayerBattleResult == BattleResultViewModel.BattleResult.Won ?
                Resource.Drawable.stars_black_light : Resource.Drawable.moon_small);

            var opponentName = view.FindViewById<BaseTextView>(Resource.Id.battle_history_player_name);
            opponentName.Text = battleResult.Opponent.Displayname;
            opponentName.SetTextColor(Styles.ColorText.GetValue());

            var score = view.FindViewById<BaseTextView>(Resource.Id.battle_history_player_score);
            score.Text =  battleResult.PlayerBattleHistoryScoreText;
            score.SetTextColor(Styles.ColorText.GetValue());

            return view;
        }

        public override int Count
        {
            get
            {
                return Battles.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position) { return position; }
        public override long GetItemId(int position) { return position; }
    }
}
