/*
 * Feeds an Android RecyclerView a single flat list made of three player lists (search results,
 * random suggestions, top players), each preceded by a header row. Positions are mapped onto the
 * lists by arithmetic on the current list counts: GetPlayerSection picks the block, and
 * GetPlayerFromIndex and GetListIndex turn the position into an offset inside that block. ViewMode
 * decides how many rows ItemCount reports and which headers are hidden or carry a message.
 * Replacing any list or the mode calls NotifyDataSetChanged, so all positions are recomputed
 * before the next bind. Player rows are bound by BattlePlayerViewHolder and headers by
 * BattleSectionHeaderViewHolder.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using App.Core;
using App.Core.Helpers;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using ViewMode = App.Core.ViewModel.BattleSearchViewModel.ViewMode;


namespace App.Adapters
{
	/// <summary>
	/// Battle player search adapter.
	/// </summary>
	public class BattlePlayerSearchAdapter : RecyclerView.Adapter
	{
		/// <summary>
		/// View type codes returned by GetItemViewType and switched on in OnCreateViewHolder, so
		/// the two must stay in step.
		/// </summary>
		const int TYPE_PLAYER = 0;
		const int TYPE_SECTION_HEADER = 1;

		/// <summary>
		/// Changing the mode triggers a full refresh because ItemCount and which headers are
		/// visible both depend on it.
		/// </summary>
		ViewMode _viewMode;
		public ViewMode ViewMode
		{
			get
			{
				return _viewMode;
			}
			set
			{
				_viewMode = value;
				NotifyDataSetChanged();
			}
		}

		#region Players lists

		#region Search list

		/// <summary>
		/// Search rows occupy positions 1 to S, where S is this list's count, right after the
		/// search header at position 0.
		/// </summary>
		List<BattlePlayerViewModel> _battlePlayerSearchList = new List<BattlePlayerViewModel>();

		int SectionHeaderSearchIndex => 0;

		public List<BattlePlayerViewModel> BattlePlayerSearchList
		{
			get
			{
				return _battlePlayerSearchList;
			}
			set
			{
				// A null assignment becomes an empty list, so the Count reads used in the position
				// arithmetic always have a list to read.
				_battlePlayerSearchList = value ?? new List<BattlePlayerViewModel>();
				NotifyDataSetChanged();
			}
		}

		#endregion

		#region Suggestion list

		List<BattlePlayerViewModel> _battlePlayerSuggestionsRandomList = new List<BattlePlayerViewModel>();

		/// <summary>
		/// The random header comes right after the search block. With two search players it sits at
		/// position 3.
		/// </summary>
		int SectionHeaderRandomIndex => 1 + BattlePlayerSearchList.Count;

		public List<BattlePlayerViewModel> BattlePlayerSuggestionRandomList
		{
			get
			{
				return _battlePlayerSuggestionsRandomList;
			}
			set
			{
				_battlePlayerSuggestionsRandomList = value ?? new List<BattlePlayerViewModel>();
				NotifyDataSetChanged();
			}
		}

		#endregion

		#region Suggestion top list

		List<BattlePlayerViewModel> _battlePlayerSuggestionTopList = new List<BattlePlayerViewModel>();

		/// <summary>
		/// The top header follows both earlier blocks plus their two headers. With S=2 and R=3 it
		/// sits at position 2+2+3=7.
		/// </summary>
		int SectionHeaderTopIndex => 2 + BattlePlayerSearchList.Count + BattlePlayerSuggestionRandomList.Count;

		public List<BattlePlayerViewModel> BattlePlayerSuggestionTopList
		{
			get
			{
				return _battlePlayerSuggestionTopList;
			}
			set
			{
				_battlePlayerSuggestionTopList = value ?? new List<BattlePlayerViewModel>();
				NotifyDataSetChanged();
			}
		}

		#endregion

		#endregion

		#region Styles
		BaseStyles _styles;
		#endregion

		#region Constructors

		public BattlePlayerSearchAdapter(BaseStyles styles)
		{
			_styles = styles;
		}

		#endregion

		#region Sections

		/// <summary>
		/// Search, Random and Top have the values 0, 1 and 2, which GetPlayerFromIndex relies on.
		/// None (-1) is left out of the header count in ItemCount.
		/// </summary>
		public enum Section
		{
			Search,
			Random,
			Top,
			None = -1
		}

		#endregion

		#region Methods

		/// <summary>
		/// Blocks are tested in display order, and each upper bound is the block's header position
		/// plus its count. With S=2 and R=3, positions 0 to 2 give Search, 3 to 6 give Random, and
		/// 7 onward give Top while the top list has rows. An empty list is skipped, so its header
		/// position falls through to the next non-empty block or to None.
		/// </summary>
		Section GetPlayerSection(int adapterIndex)
		{
			// Search
			if (_battlePlayerSearchList.Count > 0 && adapterIndex <= _battlePlayerSearchList.Count + SectionHeaderSearchIndex)
				return Section.Search;

			// Suggest random
			if (_battlePlayerSuggestionsRandomList.Count > 0 && adapterIndex <= _battlePlayerSuggestionsRandomList.Count + SectionHeaderRandomIndex)
				return Section.Random;

			// Suggest top
			if (_battlePlayerSuggestionTopList.Count > 0 && adapterIndex <= _battlePlayerSuggestionTopList.Count + SectionHeaderTopIndex)
				return Section.Top;

			return Section.None;
		}

		/// <summary>
		/// Returns null for None, which OnBindViewHolder then passes to Setup.
		/// </summary>
		BattlePlayerViewModel GetPlayerFromIndex(int adapterIndex)
		{
			Section section = GetPlayerSection(adapterIndex);
			// Gives 1, 2 or 3, the number of headers at or before the row's block. With S=2 and
			// R=3, position 4 is Random: 4-2-2=0, the first random player. Position 8 is Top:
			// 8-2-3-3=0.
			int sectionHeaderIndex = (int)section + 1; // Section enum starts from 0, headers from 1 so it fits conveniently here

			switch (section)
			{
				case Section.Search:
					return _battlePlayerSearchList[adapterIndex - sectionHeaderIndex];
				case Section.Random:
					return _battlePlayerSuggestionsRandomList[adapterIndex - _battlePlayerSearchList.Count - sectionHeaderIndex];
				case Section.Top:
					return _battlePlayerSuggestionTopList[adapterIndex - _battlePlayerSearchList.Count - _battlePlayerSuggestionsRandomList.Count - sectionHeaderIndex];
				default:
					return null;
			}
		}

		/// <summary>
		/// Produces the same offset as GetPlayerFromIndex, but measures it from the header index
		/// properties. Position 5 with S=2 gives 5-3-1=1. The result is used only for alternating
		/// row colours.
		/// </summary>
		int GetListIndex(int adapterIndex)
		{
			Section section = GetPlayerSection(adapterIndex);

			switch (section)
			{
				case Section.Search:
					return adapterIndex - SectionHeaderSearchIndex - 1;
				case Section.Random:
					return adapterIndex - SectionHeaderRandomIndex - 1;
				case Section.Top:
					return adapterIndex - SectionHeaderTopIndex - 1;
				default:
					return -1;
			}
		}

		#endregion

		#region UI

		/// <summary>
		/// Results mode counts the search rows plus one search header only. Other modes count all
		/// three lists plus one header for each of the three named sections.
		/// </summary>
		public override int ItemCount
		{
			// With S=2, R=3 and T=1, Results mode reports 3 rows (positions 0 to 2). Any other
			// mode reports 2+3+1+3=9 rows.
			get
			{
				int count = 0;

				count += _battlePlayerSearchList.Count;

				if (ViewMode != ViewMode.Results)
				{
					count += _battlePlayerSuggestionsRandomList.Count;
					count += _battlePlayerSuggestionTopList.Count;

					// Section has four names, so three header rows are added whether or not their
					// lists are empty. Empty headers are hidden at bind time, not removed.
					count += System.Enum.GetNames(typeof(Section)).Length - 1; // Don't take into account "none" enum value
				}
				else
				{
					count += 1; // Just a search header
				}

				return count;
			}
		}

		/// <summary>
		/// Ids are the positions themselves, so an id names a slot and not a particular player.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			// Display cell
			if (holder.GetType() == typeof(BattlePlayerViewHolder))
			{
				// Binding is picked by the holder's runtime type, which OnCreateViewHolder settles
				// through GetItemViewType.
				var battlePlayerVH = (BattlePlayerViewHolder)holder;

				// Guards positions outside the search block in Results mode, where only search
				// rows are meant to show.
				if (ViewMode == ViewMode.Results && GetPlayerSection(position) != Section.Search)
					return;

				var battlePlayerVM = GetPlayerFromIndex(position);

				// Parity restarts in each block, so the first player of every section gets Expose1
				// and the next gets Expose2.
				if (GetListIndex(position) % 2 == 0)
					holder.ItemView.SetBackgroundColor(_styles.Expose1.GetValue());
				else
					holder.ItemView.SetBackgroundColor(_styles.Expose2.GetValue());

				battlePlayerVH.Setup(battlePlayerVM);
			}
			// Header cell
			else
			{
				// The header texts start empty and the icon at 0, so Setup hides the message when
				// no branch sets one and skips the icon when none is chosen.
				var sectionHeaderVH = (BattleSectionHeaderViewHolder)holder;

				string sectionName = "";
				int sectionImageResource = 0;
				string sectionMessage = "";

				// Search results
				if (position == SectionHeaderSearchIndex)
				{
					// Suggestions mode hides the search header even though its slot is still counted
					// in ItemCount.
					if (ViewMode == ViewMode.Suggestions)
					{
						// Hiding the holder sets the row view to Gone as well, so it takes no
						// space though the slot still counts.
						sectionHeaderVH.ToggleVisibility(ViewStates.Gone);
						return;
					}
					else if (ViewMode == ViewMode.NoResults)
					{
						sectionName = TogetherStrings.Localize("BattleSearchViewResultsLabel").ToUpperInvariant();
						sectionImageResource = Resource.Drawable.bt_icon_loupe;
						sectionMessage = TogetherStrings.Localize("BattleSearchViewNoResultSubTitle").ToUpperInvariant();
					}
					else
					{
						sectionName = TogetherStrings.Localize("BattleSearchViewResultsLabel").ToUpperInvariant();
						sectionImageResource = Resource.Drawable.bt_icon_loupe;
					}

				}
				// Suggestions
				else if (position == SectionHeaderRandomIndex)
				{
					// A header is hidden when its list is empty or when Results mode shows only
					// search rows.
					if (_battlePlayerSuggestionsRandomList.Count == 0 || ViewMode == ViewMode.Results)
					{
						sectionHeaderVH.ToggleVisibility(ViewStates.Gone);
						return;
					}
					
					sectionName = TogetherStrings.Localize("BattleSearchViewOpponentsSuggestionsLabel").ToUpperInvariant();
					sectionImageResource = Resource.Drawable.bt_icon_suggestion;
				}
				// Top
				else if (position == SectionHeaderTopIndex)
				{
					if (_battlePlayerSuggestionTopList.Count == 0 || ViewMode == ViewMode.Results)
					{
						sectionHeaderVH.ToggleVisibility(ViewStates.Gone);
						return;
					}
					sectionName = TogetherStrings.Localize("BattleSearchViewTopPlayersLabel").ToUpperInvariant();
					sectionImageResource = Resource.Drawable.bt_icon_best_player;
				}

				// Visible headers all use Expose2, the same colour as odd player rows.
				holder.ItemView.SetBackgroundColor(_styles.Expose2.GetValue());
				sectionHeaderVH.Setup(sectionName, sectionMessage, sectionImageResource);
			}
		}

		/// <summary>
		/// An unrecognised view type yields null.
		/// </summary>
		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			switch (viewType)
			{
				case TYPE_PLAYER:
					View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_battle_player, parent, false);
					return new BattlePlayerViewHolder(view, _styles);

				case TYPE_SECTION_HEADER:
					View sectionHeaderView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_section_header_battle, parent, false);
					return new BattleSectionHeaderViewHolder(sectionHeaderView);

				default:
					return null;
			}
		}

		/// <summary>
		/// Header positions are recomputed from current counts on each call, so they shift as soon
		/// as any list changes.
		/// </summary>
		public override int GetItemViewType(int position)
		{
			if (position == SectionHeaderSearchIndex || position == SectionHeaderRandomIndex || position == SectionHeaderTopIndex)
				return TYPE_SECTION_HEADER;
			else
				return TYPE_PLAYER;
		}

		#endregion

		#region ViewHolders

		/// <summary>
		/// Player row holder. Its view lookups and the styling that does not depend on the row are
		/// done once in the constructor, and Setup fills in the per-player data on each bind.
		/// </summary>
		class BattlePlayerViewHolder : RecyclerView.ViewHolder
		{
			public BaseTextView Username { get; set; }
			public BaseTextView Subtitle { get; set; }

			public BaseTextView FightWonTextView { get; set; }
			public BaseTextView FightLostTextView { get; set; }
			public ImageView FightWonImageView { get; set; }
			public ImageView FightLostImageView { get; set; }

			public NormalButton Button { get; set; }
			public BaseTextView Comment { get; set; }

			public BattlePlayerViewHolder(View itemView, BaseStyles styles) : base(itemView)
			{
				Username = itemView.FindViewById<BaseTextView>(Resource.Id.usernameView);
				Subtitle = itemView.FindViewById<BaseTextView>(Resource.Id.subtitleView);

				FightWonTextView = itemView.FindViewById<BaseTextView>(Resource.Id.fightWonLabelView);
				FightLostTextView = itemView.FindViewById<BaseTextView>(Resource.Id.fightLostLabelView);
				FightWonImageView = itemView.FindViewById<ImageView>(Resource.Id.fightWonImageView);
				FightLostImageView = itemView.FindViewById<ImageView>(Resource.Id.fightLostImageView);

				Button = itemView.FindViewById<NormalButton>(Resource.Id.rowActionButton);
				Comment = itemView.FindViewById<BaseTextView>(Resource.Id.facebookWaitingCommentView);

				Username.SetTextColor(styles.ColorText.GetValue());
				// Username direction is fixed when the holder is created, from the right-to-left
				// check.
				Username.TextDirection = LocalizationHelper.IsRTL(null) ? TextDirection.Rtl : TextDirection.Ltr;
				Subtitle.SetTextColor(styles.ColorText.GetValue());

				FightWonTextView.SetTextColor(styles.ColorText.GetValue());
				FightWonImageView.SetImageResource(Resource.Drawable.bt_icon_won);
				FightLostTextView.SetTextColor(styles.ColorText.GetValue());
				FightLostImageView.SetImageResource(Resource.Drawable.bt_icon_lost);

				Button.SetColors(styles);

				Comment.SetTextColor(styles.ColorText.GetValue());
			}

			public void Setup(BattlePlayerViewModel battlePlayerVM)
			{
				Username.Text = battlePlayerVM.Username;
				Subtitle.Text = battlePlayerVM.Text;

				FightWonTextView.Text = battlePlayerVM.FightWon;
				FightLostTextView.Text = battlePlayerVM.FightLost;

				Button.Text = battlePlayerVM.ButtonTitle;

				// Remove click from button
				Button.Click -= this.HandleDisplayChallengeButtonEvent;
				// Holders are recycled, so both handlers are removed on every bind. Without this a
				// reused row would stack handlers and run several actions per tap.
				Button.Click -= this.HandleDisplayPlayButtonEvent;

				// Add click to button if needed
				if (battlePlayerVM.DisplayPlayButton)
				{
					// The handlers read the view model back from the button, not from the holder.
					// Play wins over Challenge when both flags are set.
					Button.BattlePlayerEventParam = battlePlayerVM;
					Button.Click += this.HandleDisplayPlayButtonEvent;
					Button.Visibility = ViewStates.Visible;
				}
				else if (battlePlayerVM.DisplayChallengeButton)
				{
					Button.BattlePlayerEventParam = battlePlayerVM;
					Button.Click += this.HandleDisplayChallengeButtonEvent;
					Button.Visibility = ViewStates.Visible;
				}
				else
				{
					Button.Visibility = ViewStates.Gone;
				}

				if (battlePlayerVM.DisplayFacebookWaitingComment)
				{
					Comment.Visibility = ViewStates.Visible;
					Comment.Text = battlePlayerVM.FacebookWaitingComment;
				}
				else
				{
					Comment.Visibility = ViewStates.Gone;
				}
			}

			/// <summary>
			/// No command parameter is passed. The battle id travels on the view model through
			/// NavigateToBattleId, which is set just before the command runs.
			/// </summary>
			void HandleDisplayPlayButtonEvent(object sender, System.EventArgs e)
			{
				var param = ((NormalButton)sender).BattlePlayerEventParam;

				param.NavigateToBattleId = param.BattleId;

				param.NavigateToBattleCommand.Execute(null);
			}

			/// <summary>
			/// The challenge works the same way, with the username copied into
			/// NavigateToNewChallengeUser before the new-challenge command runs.
			/// </summary>
			void HandleDisplayChallengeButtonEvent(object sender, System.EventArgs e)
			{
				var param = ((NormalButton)sender).BattlePlayerEventParam;

				param.NavigateToNewChallengeUser = param.Username;

				param.NavigateToBattleNewChallengeCommand.Execute(null);
			}
		}

		/// <summary>
		/// Header row holder. Its four views and the row itself are shown or hidden together by
		/// ToggleVisibility.
		/// </summary>
		class BattleSectionHeaderViewHolder : RecyclerView.ViewHolder
		{
			public ImageView SectionImageView;
			public TextView SectionTitleTextView;
			public TextView SectionMessageTextView;
			public View SectionSeparatorView;

			public BattleSectionHeaderViewHolder(View itemView) : base(itemView)
			{
				SectionImageView = itemView.FindViewById<ImageView>(Resource.Id.sectionNameImageView);
				SectionTitleTextView = itemView.FindViewById<TextView>(Resource.Id.sectionNameTextView);
				SectionMessageTextView = itemView.FindViewById<TextView>(Resource.Id.sectionMessageTextView);
				SectionSeparatorView = itemView.FindViewById<View>(Resource.Id.sectionSeparator);
			}

			public void Setup(string sectionName, string sectionMessage, int sectionIconResource)
			{
				// A recycled holder may have been hidden for an empty section, so everything is
				// made visible again before the content is filled in.
				ToggleVisibility(ViewStates.Visible);

				SectionTitleTextView.Text = sectionName;

				if (string.IsNullOrWhiteSpace(sectionMessage))
				{
					SectionMessageTextView.Text = "";
					SectionMessageTextView.Visibility = ViewStates.Gone;
				}
				else
				{
					SectionMessageTextView.Text = sectionMessage;
					SectionMessageTextView.Visibility = ViewStates.Visible;
				}

				// Icon
				if (sectionIconResource > 0)
				{
					SectionImageView.Visibility = ViewStates.Visible;
					SectionImageView.SetImageResource(sectionIconResource);
				}
			}

			/// <summary>
			/// Sets the row view as well as its children, so a Gone header collapses rather than
			/// leaving a blank gap.
			/// </summary>
			public void ToggleVisibility(ViewStates viewState)
			{
				SectionTitleTextView.Visibility = viewState;
				SectionMessageTextView.Visibility = viewState;
				SectionImageView.Visibility = viewState;
				SectionSeparatorView.Visibility = viewState;
				base.ItemView.Visibility = viewState;
			}
		}

		#endregion
	}
}
