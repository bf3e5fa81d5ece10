/*
 * Lists topics from a TopicsViewModel in one of two modes, which NewInstance stores in the
 * fragment's arguments so it is kept when Android recreates the fragment. OnCreateView copies that
 * mode into the view model. Each resume sends an analytics view and runs LoadDataCommand, and
 * IsBusy and Topics changes refresh the spinner and rebuild the list adapter. In Ranking mode the
 * first row stands for the overall ranking, so tap positions are shifted by one when mapped to
 * topics.
 */
using System;
using System.ComponentModel;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using App.Adapters;
using App.Views;
using App.Core;
using App.Core.Comm;
using App.Core.Model;
using App.Core.ViewModel;
using App.Core.Styles;

namespace App.Fragments
{
    public class TopicsFragment : BaseFragment
    {
        public static TopicsFragment NewInstance(TopicsViewModel.TopicsMode mode)
        {
            // The mode is stored as an int under the key topicsMode, which Mode reads back.
            var myFragment = new TopicsFragment { Arguments = new Bundle() };
            myFragment.Arguments.PutInt("topicsMode", (int)mode);

            return myFragment;
        }

        private ListView _listView;
        private ProgressBar _spinner;

        private TopicsViewModel TopicsViewModel
        {
            get
            {
                return this._viewModelBase as TopicsViewModel;
            }
        }

        public TopicsViewModel.TopicsMode Mode
        {
            get
            {
                // Needs the Arguments bundle that NewInstance creates.
                return (TopicsViewModel.TopicsMode) Arguments.GetInt("topicsMode");
            }
        }

        public TopicsFragment()
        {
            _viewModelBase = new TopicsViewModel();
            _baseStyles = BaseStyles.GetSchema(ColorName.Battle, ColorName.Transparent);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Copied before any load, so the LoadDataCommand run on resume works in this mode.
            TopicsViewModel.Mode = Mode;

            _listView = view.FindViewById<ListView>(Resource.Id.fragment_list_view);
            _spinner = view.FindViewById<ProgressBar>(Resource.Id.spinner);

            InitBaseStyles();

            return view;
        }

        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();
            // Attached on resume and removed on pause by the base class lifecycle.
            _listView.ItemClick += OnItemClick;
        }

        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();
            _listView.ItemClick -= OnItemClick;
        }

        public override void OnResume()
        {
            base.OnResume();

            // The screen name depends on the mode: Quiz is sent as Quiz, anything else as Ranking.
            string screenName = (TopicsViewModel.Mode == TopicsViewModel.TopicsMode.Quiz) ? "Quiz" : "Ranking";
            AnalyticsHelper.Instance.SendView(screenName);

            TopicsViewModel.LoadDataCommand.Execute(null);
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs) {

            // Example: in Ranking mode position 0 selects overall and position 3 selects
            // Topics[2]; in Quiz mode position 3 selects Topics[3].
            if (TopicsViewModel.Mode == TopicsViewModel.TopicsMode.Ranking && itemClickEventArgs.Position == 0)
            {
                TopicsViewModel.SelectOverallCommand.Execute(null);
            }
            else
            {
                Int32 index = (TopicsViewModel.Mode == TopicsViewModel.TopicsMode.Ranking) ? itemClickEventArgs.Position - 1 : itemClickEventArgs.Position;
                TopicsViewModel.SelectTopicCommand.Execute(TopicsViewModel.Topics[index]);
            }
        }

        /// <summary>
        /// Called from BaseFragment.OnResume, so spinner and list match the view model before the
        /// reload starts.
        /// </summary>
        protected override void ViewModelToView()
        {
            UpdateIsBusy();
            UpdateTopics();
        }

        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);

            if (e.PropertyName == "IsBusy")
            {
                UpdateIsBusy();
            }
            else if (e.PropertyName == "Topics")
            {
                this.UpdateTopics();
            }
            else if (e.PropertyName == "ErrorMessage")
            {
                // Runs after the base class has shown or hidden the error view.
                ErrorView.ErrorMessage = TopicsViewModel.ErrorMessage;
            }
        }

        private void UpdateIsBusy()
        {
            _spinner.Visibility = (TopicsViewModel.IsBusy) ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateTopics()
        {
            // Builds a new adapter from the current topic list and mode on each change, instead of
            // updating the existing one.
            _listView.Adapter = new TopicsAdapter(this.Activity, TopicsViewModel.Topics, TopicsViewModel.Mode);
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.TopicsFragment; }
        }
    }
}
