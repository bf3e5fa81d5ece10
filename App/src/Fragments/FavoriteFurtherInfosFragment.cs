/*
 * Shows the user's favourite further-info entries as a list, with a spinner while loading and a
 * localized placeholder when there are none. The constructor creates a
 * FavoriteFurtherInfosViewModel of its own and uses the home style schema. Each resume asks the
 * view model to load. IsBusy, list and ErrorMessage notifications then update the spinner, the
 * list or the error view. A non-empty result builds a fresh FavoriteFurtherInfosAdapter from the
 * favourites and their topics. Clicks on favourite rows go back to the view model as a selection
 * command.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;

using Ixsavik;
using Ixsavik.Language;
using Ixsavik.Toolkit;


using App.Adapters;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;

namespace App.Fragments
{
	public class FavoriteFurtherInfosFragment: BaseFragment
	{
		private ListView _listView;
		private FavoriteFurtherInfosAdapter _adapter;

		private ProgressBar _spinner;

		private LinearLayout _noFavoriteFurtherInfosView;
		private TextView _noFavoriteFurtherInfosTextView;

		#region Properties

		/// <summary>
		/// The constructor always assigns a FavoriteFurtherInfosViewModel to _viewModelBase, so
		/// this cast does not yield null in this class.
		/// </summary>
		private FavoriteFurtherInfosViewModel FavoriteFurtherInfosViewModel => _viewModelBase as FavoriteFurtherInfosViewModel;

		#endregion

		#region Factory methods

		public static FavoriteFurtherInfosFragment NewInstance()
		{
			return new FavoriteFurtherInfosFragment();
		}

		#endregion

		public FavoriteFurtherInfosFragment()
		{
			// Each fragment instance gets its own view model, so nothing is shared between
			// instances.
			_viewModelBase = new FavoriteFurtherInfosViewModel();
			_baseStyles = BaseStyles.GetHomeSchema();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Sent from OnCreate, so the view is reported once per fragment creation rather than
			// on every resume.
			AnalyticsHelper.Instance.SendView("FavoriteFurtherInfos");
		}

		/// <summary>
		/// Loads the list on every resume, so a favourite removed on its detail screen is gone on
		/// return.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			FavoriteFurtherInfosViewModel.LoadDataCommand.Execute(null);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			_listView = view.FindViewById<ListView>(Resource.Id.favoriteFurtherInfosList);
			_spinner = view.FindViewById<ProgressBar>(Resource.Id.spinner);

			_noFavoriteFurtherInfosView = view.FindViewById <LinearLayout>(Resource.Id.noFavoriteFurtherInfosView);
			_noFavoriteFurtherInfosTextView = view.FindViewById<TextView>(Resource.Id.noFavoriteFurtherInfosText);
			// The placeholder text is set once here and is not refreshed on later notifications.
			_noFavoriteFurtherInfosTextView.Text = TogetherStrings.Localize("NoFavoriteFurtherInfos");

			InitBaseStyles();

			return view;
		}

		public override void RegisterUIEventListeners()
		{
			base.RegisterUIEventListeners();

			_listView.ItemClick += OnItemClick;
		}

		public override void UnRegisterUIEventListeners()
		{
			base.UnRegisterUIEventListeners();

			_listView.ItemClick -= OnItemClick;
		}

		private void OnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
		{
			// Only items of type TYPE_FAVORITE_FURTHER_INFO map to a favourite. Other types, such as
			// topic rows from the adapter, ignore clicks.
			var adapterItem = (FavoriteFurtherInfosAdapter.FavoriteFurtherInfosAdapterItem)_adapter.GetItem(itemClickEventArgs.Position);

			if (adapterItem.Type == FavoriteFurtherInfosAdapter.TYPE_FAVORITE_FURTHER_INFO) {
				// The adapter item supplies the favourite object itself, so the view model
				// receives the entity rather than a list position.
				FavoriteFurtherInfosViewModel.SelectFavoriteFurtherInfoCommand.Execute (adapterItem.GetFavoriteFurtherInfo ());
			}
		}

		protected override void ViewModelToView()
		{
			// Pushes the whole current state, busy flag first and then the list, instead of
			// waiting for individual notifications.
			UpdateIsBusy ();
			UpdateFavoriteFurtherInfos ();
		}

		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);

			switch (e.PropertyName)
			{
				case "IsBusy":
					UpdateIsBusy();
					break;

				case "FavoriteFurtherInfosList":
					UpdateFavoriteFurtherInfos();
					break;

				case "ErrorMessage":
					ErrorView.ErrorMessage = FavoriteFurtherInfosViewModel.ErrorMessage;
					break;
			}
		}

		private void UpdateIsBusy()
		{
			_spinner.Visibility = FavoriteFurtherInfosViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
		}

		private void UpdateFavoriteFurtherInfos()
		{
			var furtherInfos = FavoriteFurtherInfosViewModel.FavoriteFurtherInfos;

			// A null list is left alone, so the list and placeholder keep whatever visibility they
			// had before.
			if (furtherInfos != null)
			{
				// Count() is the LINQ extension, so the sequence is enumerated just to test for at
				// least one entry.
				if (furtherInfos.Count() > 0)
				{
					_listView.Visibility = ViewStates.Visible;
					_noFavoriteFurtherInfosView.Visibility = ViewStates.Gone;
					// A new adapter replaces the old one on each non-empty update, and storing it
					// in _adapter keeps OnItemClick reading the same adapter the list shows.
					_listView.Adapter = _adapter = new FavoriteFurtherInfosAdapter(Activity, furtherInfos, FavoriteFurtherInfosViewModel.FavoriteFurtherInfoTopics);
				}
				else
				{
					// On an empty result the previous adapter stays attached but is hidden behind
					// the placeholder.
					_listView.Visibility = ViewStates.Gone;
					_noFavoriteFurtherInfosView.Visibility = ViewStates.Visible;
				}
			}
		}

		protected override int LayoutResource => Resource.Layout.FavoriteFurtherInfos;
	}
}
