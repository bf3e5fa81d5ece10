/*
 * Loads the topics for a selection screen and sends a chosen topic to a topic page or a ranking
 * page, depending on Mode. LoadDataCommand runs ExecuteLoadTopicsAsync, which fetches opinion
 * questions when none are held, then every topic, and wraps each one in a TopicViewModel whose
 * constructor builds its levels. The result is published through Topics. The select commands get
 * the navigation service from SimpleIoc and pass a view model as the navigation parameter. Mode
 * defaults to Quiz, its first member, unless it is set before a topic is selected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.Model;
using App.Core.Debug;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight.Command;

namespace App.Core.ViewModel
{
	/// <summary>
	/// Topics view model.
	/// </summary>
	public class TopicsViewModel : ViewModelBase
	{
		/// <summary>
		/// Read only by ExecuteSelectTopic to pick the page it navigates to.
		/// </summary>
		public enum TopicsMode
		{
			Quiz,
			Ranking
		}

		/// <summary>
		/// Gets or sets the mode.
		/// </summary>
		/// <value>The mode.</value>
		public TopicsMode Mode { get; set; }

		List<TopicViewModel> _topics;
		/// <summary>
		/// Gets or sets the topics.
		/// </summary>
		/// <value>The topics.</value>
		public List<TopicViewModel> Topics
		{ 
			get { return _topics; }
			set
			{
				if (_topics != value)
				{
					_topics = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets the load data command.
		/// </summary>
		/// <value>The load data command.</value>
		public override RelayCommand LoadDataCommand
		{
			get
			{
				return _loadDataCommand ?? (_loadDataCommand = new RelayCommand(async () => await ExecuteLoadTopicsAsync()));
			}
		}

		/// <summary>
		/// Starts at DateTime.MinValue, so the first load always passes the five-minute check. It
		/// is set only after a fetch succeeds, so a failed load can be retried at once.
		/// </summary>
		DateTime _lastLoadedTime;
		async Task ExecuteLoadTopicsAsync()
		{
			// Stops a second load from starting while one is still running.
			if (IsBusy)
				return ;
			
			// A reload three minutes after a successful load returns here, and the current Topics
			// stay in place.
			if ((DateTime.UtcNow - _lastLoadedTime).TotalMinutes < 5)
				return;

			ErrorMessage = null;
			IsBusy = true;
			IsReady = false;

			try
			{
				if(OpinionQuestion.List.Count == 0)
					await OpinionQuestion.Fetch();
				
				var topics = await Topic.FetchAll();
				var topicViewModels = new List<TopicViewModel>();
				foreach (var topic in topics)
					topicViewModels.Add(new TopicViewModel(topic));
				
				_lastLoadedTime = DateTime.UtcNow;
				Topics = topicViewModels;

			}
			catch (Exception exc)
			{
				HandleException(exc);
			}
			// Set even when the fetch threw, after HandleException has run.
			IsReady = true;
			IsBusy = false;
		}

		RelayCommand<TopicViewModel> _selectTopicCommand;

		/// <summary>
		/// Gets the select topic command.
		/// </summary>
		/// <value>The select topic command.</value>
		public RelayCommand<TopicViewModel> SelectTopicCommand
		{
			get
			{
				return _selectTopicCommand ?? (_selectTopicCommand = new RelayCommand<TopicViewModel>(
					               async (TopicViewModel parameter) => await ExecuteSelectTopic(parameter)));
			}
		}

		async Task ExecuteSelectTopic(TopicViewModel topic)
		{
			try
			{
				if(Mode == TopicsMode.Quiz)
				{
					SimpleIoc.Default.GetInstance<INavigationService>().
						NavigateTo("PageTopic", topic);						
				}
				else if(Mode == TopicsMode.Ranking)
					SimpleIoc.Default.GetInstance<INavigationService>().
						NavigateTo("PageRanking", new RankingViewModel(topic.Model));

			}
			catch (Exception e)
			{
				Log.Report(e);
			}
		}

		RelayCommand _selectOverallCommand;

		/// <summary>
		/// Gets the select overall command.
		/// </summary>
		/// <value>The select overall command.</value>
		public RelayCommand SelectOverallCommand
		{
			get
			{
				return _selectOverallCommand ?? (_selectOverallCommand = new RelayCommand(
					               async () => await ExecuteSelectOverall()));
			}
		}

		async Task ExecuteSelectOverall()
		{
			try
			{
				// RankingViewModel is built here with no topic argument.
				SimpleIoc.Default.GetInstance<INavigationService>().
						NavigateTo("PageRanking", new RankingViewModel());		
			}
			catch (Exception e)
			{
				Log.Report(e);
			}
		}
	}
}
