/*
 * Shows a player's battle history: a won/lost header and a list of past battles or, when there are
 * none, an empty panel with buttons to start a new battle or go home. The fragment creates its own
 * BattleHistoryViewModel and asks it to load on each resume. It reacts to the view model's
 * IsReady, IsBusy and Battles property changes by switching panels, toggling progress views and
 * filling the adapter. Views are looked up in OnCreateView and must exist before InitBaseStyles,
 * the event registration methods or any property-change handler touch them.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Adapters;
using App.Core;
using App.Core.ViewModel;
using App.Views;
using GalaSoft.MvvmLight.Command;

namespace App.Fragments
{
  public class BattleHistoryFragment : BaseFragment
  {
    private RelativeLayout _view;
    private RelativeLayout _progressLayout;
    private ProgressBar _spinner;

    private LinearLayout _battleHistoryListLayout;
    private LinearLayout _battleHistoryEmptyLayout;
    private ListView _battleHistoryListView;
    private BattleHistoryAdapter _battleHistoryAdapter;

    private LinearLayout _wonLayout;
    private BaseTextView _wonTitleTextView;
    private BaseTextView _wonScoreTextView;

    private LinearLayout _lostLayout;
    private BaseTextView _lostTitleTextView;
    private BaseTextView _lostScoreTextView;

    private BaseTextView _battleHistoryEmptyTitle;
    private NormalButton _battleHistoryRandomButton;
    private NormalButton _battleHistoryFacebookButton;
    private NormalButton _battleHistorySearchButton;
    private NormalButton _battleHistoryHomeButton;

    protected override int LayoutResource
    {
      get { return Resource.Layout.BattleHistory; }
    }

    private BattleHistoryViewModel BattleHistoryViewModel
    {
      get { return _viewModelBase as BattleHistoryViewModel; }
    }

    /// <summary>
    /// The view model is created first because the typed BattleHistoryViewModel property casts
    /// _viewModelBase, so the style schema can only be read from it afterwards.
    /// </summary>
    public BattleHistoryFragment()
    {
      _viewModelBase = new BattleHistoryViewModel();
      _baseStyles = BattleHistoryViewModel.Styles;
    }

    /// <summary>
    /// Finds every view, sets the fixed localized header titles and wires a new adapter to the
    /// list; InitBaseStyles runs last because it colors the fields assigned here.
    /// </summary>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      var view = base.OnCreateView(inflater, container, savedInstanceState);

      _view = view.FindViewById<RelativeLayout>(Resource.Id.BattleHistoryView);
      _progressLayout = view.FindViewById<RelativeLayout>(Resource.Id.ProgressLayout);
      _spinner = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);

      _battleHistoryListLayout = view.FindViewById<LinearLayout>(Resource.Id.BattleHistoryListLayout);
      _battleHistoryEmptyLayout = view.FindViewById<LinearLayout>(Resource.Id.BattleHistoryEmptyLayout);
      _battleHistoryListView = view.FindViewById<ListView>(Resource.Id.BattleHistoryListView);
      _battleHistoryAdapter = new BattleHistoryAdapter(Activity);
      _battleHistoryListView.Adapter = _battleHistoryAdapter;

      _wonLayout = view.FindViewById<LinearLayout>(Resource.Id.BattleStatisticWinsLayout);
      _wonTitleTextView = view.FindViewById<BaseTextView>(Resource.Id.BattleStatisticWinsTitleTextView);
      _wonTitleTextView.Text = TogetherStrings.Localize("BattleStatisticTitleWins");
      _wonScoreTextView = view.FindViewById<BaseTextView>(Resource.Id.BattleStatisticWinsScoreTextView);

      _lostLayout = view.FindViewById<LinearLayout>(Resource.Id.BattleStatisticLossesLayout);
      _lostTitleTextView = view.FindViewById<BaseTextView>(Resource.Id.BattleStatisticLossesTitleTextView);
      _lostTitleTextView.Text = TogetherStrings.Localize("BattleStatisticTitleLosses");
      _lostScoreTextView = view.FindViewById<BaseTextView>(Resource.Id.BattleStatisticLossesScoreTextView);

      _battleHistoryEmptyTitle = view.FindViewById<BaseTextView>(Resource.Id.BattleHistoryEmptyTitle);
      _battleHistoryRandomButton = view.FindViewById<NormalButton>(Resource.Id.BattleHistoryEmptyButtonRandom);
      _battleHistoryFacebookButton = view.FindViewById<NormalButton>(Resource.Id.BattleHistoryEmptyButtonFacebook);
      _battleHistorySearchButton = view.FindViewById<NormalButton>(Resource.Id.BattleHistoryEmptyButtonSearch);
      _battleHistoryHomeButton = view.FindViewById<NormalButton>(Resource.Id.BattleHistoryEmptyButtonHome);

      InitBaseStyles();
      return view;
    }

    /// <summary>
    /// Without a style schema nothing is colored; otherwise the adapter receives the same schema,
    /// so list rows are styled from the same source as the header and the empty panel.
    /// </summary>
    public override void InitBaseStyles()
    {
      if (_baseStyles == null)
        return;

      base.InitBaseStyles();
      _view.SetBackgroundColor(_baseStyles.ColorBackgroundProfile.GetValue());

      //main list
      _battleHistoryAdapter.Styles = BattleHistoryViewModel.Styles;

      _battleHistoryEmptyLayout.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());

      _wonLayout.SetBackgroundColor(_baseStyles.Expose2.GetValue());
      _wonTitleTextView.SetTextColor(_baseStyles.ColorText.GetValue());
      _wonScoreTextView.SetTextColor(_baseStyles.ColorText.GetValue());
      _lostTitleTextView.SetTextColor(_baseStyles.ColorText.GetValue());
      _lostScoreTextView.SetTextColor(_baseStyles.ColorText.GetValue());
      _lostLayout.SetBackgroundColor(_baseStyles.ColorBackgroundLayer.GetValue());
    }

    public override void RegisterUIEventListeners()
    {
      base.RegisterUIEventListeners();

      _battleHistoryListView.ItemClick += OnItemClick;

      _battleHistoryRandomButton.Click += HandleBattleHistoryRandomEvent;
      _battleHistoryFacebookButton.Click += HandleBattleHistoryFacebookEvent;
      _battleHistorySearchButton.Click += HandleBattleHistorySearchEvent;
      _battleHistoryHomeButton.Click += HandleBattleHistoryHomeEvent;
    }

    public override void UnRegisterUIEventListeners()
    {
      base.UnRegisterUIEventListeners();

      _battleHistoryListView.ItemClick -= OnItemClick;

      _battleHistoryRandomButton.Click -= HandleBattleHistoryRandomEvent;
      _battleHistoryFacebookButton.Click -= HandleBattleHistoryFacebookEvent;
      _battleHistorySearchButton.Click -= HandleBattleHistorySearchEvent;
      _battleHistoryHomeButton.Click -= HandleBattleHistoryHomeEvent;
    }

    /// <summary>
    /// A pending RetryCommand replaces the normal load once and is then cleared, so the next resume
    /// goes back to LoadDataCommand.
    /// </summary>
    public override void OnResume()
    {
      base.OnResume();
      AnalyticsHelper.Instance.SendView("Battle", "History", "");

      if (_viewModelBase != null)
      {
        if (_viewModelBase.RetryCommand != null)
        {
          _viewModelBase.RetryCommand.Execute(null);
          _viewModelBase.RetryCommand = null;
        }
        else
          _viewModelBase.LoadDataCommand.Execute(null);
      }
    }

    /// <summary>
    /// Property names are compared as strings. A Battles change with zero entries only fills the
    /// empty panel's texts, while panel visibility itself is switched on IsReady.
    /// </summary>
    protected override void HandleViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.HandleViewModelPropertyChanged(sender, e);

      if (e.PropertyName == "IsReady")
      {
        UpdateIsReady();
      }
      else if (e.PropertyName == "IsBusy")
      {
        UpdateIsBusy();
      }
      else if (e.PropertyName.Equals("Battles"))
      {
        if (BattleHistoryViewModel.Battles.Count == 0)
        {
          UpdateEmptyContent();
        }
        else
        {
          UpdateHeaderContent();
          UpdateBattleHistoryList();
        }
      }
    }

    /// <summary>
    /// Nothing changes while the view model is not ready. Once it is ready, the list panel is shown
    /// when at least one battle exists and the empty panel otherwise, and the two are never visible
    /// together.
    /// </summary>
    private void UpdateIsReady()
    {
      if (BattleHistoryViewModel.IsReady)
      {
        if (BattleHistoryViewModel.Battles.Count > 0)
        {

          _battleHistoryEmptyLayout.Visibility = ViewStates.Gone;
          _battleHistoryListLayout.Visibility = ViewStates.Visible;
        }
        else
        {

          _battleHistoryEmptyLayout.Visibility = ViewStates.Visible;
          _battleHistoryListLayout.Visibility = ViewStates.Gone;
        }
      }
    }

    /// <summary>
    /// When the list panel is hidden only the small spinner follows IsBusy; once the list is
    /// visible the whole progress layout is toggled instead.
    /// </summary>
    private void UpdateIsBusy()
    {
      if (_battleHistoryListLayout.Visibility == ViewStates.Gone)
        _spinner.Visibility = BattleHistoryViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
      else
        _progressLayout.Visibility = BattleHistoryViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
    }

    /// <summary>
    /// Texts and button colors for the empty panel are set each time an empty Battles list arrives,
    /// not at view creation.
    /// </summary>
    private void UpdateEmptyContent()
    {
      _battleHistoryEmptyTitle.SetTextColor(_baseStyles.ColorText.GetValue());
      _battleHistoryEmptyTitle.Text = TogetherStrings.Localize("BattleHistoryTextEmpty");
      _battleHistoryRandomButton.Text = TogetherStrings.Localize("BattleButtonRandom");
      _battleHistoryRandomButton.SetColors(_baseStyles);
      _battleHistoryFacebookButton.Text = TogetherStrings.Localize("BattleButtonFacebookFriends");
      _battleHistoryFacebookButton.SetColors(_baseStyles);
      _battleHistorySearchButton.Text = TogetherStrings.Localize("BattleButtonSearch");
      _battleHistorySearchButton.SetColors(_baseStyles);
      _battleHistoryHomeButton.Text = TogetherStrings.Localize("BattleButtonToHome");
      _battleHistoryHomeButton.SetColors(_baseStyles);
    }

    /// <summary>
    /// The clicked row position indexes straight into the view model's Battles, which is the same
    /// list handed to the adapter, so row N opens battle N's result.
    /// </summary>
    private void OnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
    {
      BattleHistoryViewModel.NavigateToHistoryResultCommand.Execute(BattleHistoryViewModel.Battles[itemClickEventArgs.Position]);
    }

    /// <summary>
    /// The won and lost totals come from the player of the first battle in the list; this is only
    /// called after Battles.Count was checked to be above zero, so index 0 exists.
    /// </summary>
    private void UpdateHeaderContent()
    {
      _wonScoreTextView.Text = BattleHistoryViewModel.Battles[0].Player.FightsWon.ToString();
      _lostScoreTextView.Text = BattleHistoryViewModel.Battles[0].Player.FightsLost.ToString();
    }

    /// <summary>
    /// After the adapter's data is swapped the list height is recomputed, so the ListView is made
    /// tall enough to hold all of its rows at once.
    /// </summary>
    private void UpdateBattleHistoryList()
    {
      _battleHistoryAdapter.Battles = BattleHistoryViewModel.Battles;
      _battleHistoryAdapter.NotifyDataSetChanged();
      SetListViewHeightBasedOnChildren(_battleHistoryListView);
    }

    /// <summary>
    /// Measures each row produced by the adapter with an unspecified measure spec (0, 0) and sums
    /// the heights, the list's padding and the dividers between rows. For example, three rows of
    /// 100 px, padding of 10 top and 10 bottom and a 2 px divider give 20 + 300 + 2 × 2 = 324 px.
    /// Returns with no change when the list has no adapter.
    /// </summary>
    public void SetListViewHeightBasedOnChildren(ListView listView)
    {
      if (listView.Adapter == null)
        return;

      int totalHeight = listView.PaddingTop + listView.PaddingBottom;

      for (int i = 0; i < listView.Count; i++)
      {
        // No recycled view is passed, so the adapter is asked for a row view of its own for
        // measuring.
        View listItem = listView.Adapter.GetView(i, null, listView);
        if (listItem.GetType() == typeof(ViewGroup))
          listItem.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        listItem.Measure(0, 0);
        totalHeight += listItem.MeasuredHeight;
      }

      // Dividers sit only between rows, hence Count - 1 of them.
      listView.LayoutParameters.Height = (totalHeight + (listView.DividerHeight * (listView.Count - 1)));
    }

    private void HandleBattleHistoryRandomEvent(object sender, EventArgs e)
    {
      BattleHistoryViewModel.NavigateToBattleRandomCommand.Execute(null);
    }

    private void HandleBattleHistoryFacebookEvent(object sender, EventArgs e)
    {
      BattleHistoryViewModel.NavigateToFacebookCommand.Execute(null);
    }

    private void HandleBattleHistorySearchEvent(object sender, EventArgs e)
    {
      BattleHistoryViewModel.NavigateToSearchCommand.Execute(null);
    }

    /// <summary>
    /// Going home simply finishes the hosting activity; cancelling the error dialog below does the
    /// same.
    /// </summary>
    private void HandleBattleHistoryHomeEvent(object sender, EventArgs e)
    {
      Activity.Finish();
    }

    protected override void HandleErrorButtonCancel()
    {
      Activity.Finish();
    }
  }
}
