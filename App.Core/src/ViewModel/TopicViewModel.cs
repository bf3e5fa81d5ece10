using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using App.Core.Model;
using App.Core.Debug;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;

namespace App.Core.ViewModel
{
	/// <summary>
	/// Topic view model.
	/// </summary>
	public class TopicViewModel : ViewModelBase
	{
		int _higherLevel;
		Topic _model;
		List<QuizViewModel> _levels;
		int _currentLevelIndex;
		RelayCommand<QuizViewModel> _selectLevelCommand;

		/// <summary>
		/// Gets or sets the topic.
		/// </summary>
		/// <value>The topic.</value>
		public Topic Model
		{
			get { return _model; }
			set
			{
				if (_model != value)
				{
					_model = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets the completion view model.
		/// </summary>
		/// <value>The completion view model.</value>
		public TopicCompletionViewModel CompletionViewModel { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="TopicViewModel"/> class.
		/// </summary>
		/// <param name="topic">Topic.</param>
		public TopicViewModel(Topic topic)
		{
			Model = topic;
			InitLevels(Model);
			CompletionViewModel = new TopicCompletionViewModel(this);
		}

		/// <summary>
		/// Gets or sets the levels.
		/// </summary>
		/// <value>The levels.</value>
		public List<QuizViewModel> Levels
		{ 
			get { return _levels; }
			set
			{
				if (_levels != value)
				{
					_levels = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the current level index.
		/// </summary>
		/// <value>The index of the current level.</value>
		public int CurrentLevelIndex
		{
			get { return _currentLevelIndex; }
			set
			{
				if (_currentLevelIndex != value)
				{
					_currentLevelIndex = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets the higher level.
		/// </summary>
		/// <value>The higher level.</value>
		public int HigherLevel
		{ 
			get { return _higherLevel; }
		}

		/// <summary>
		/// Allows and loads next level.
		/// </summary>
		public QuizViewModel AllowAndLoadNextLevel()
		{
			if (HasNextLevel)
			{
				CurrentLevelIndex++;
				return Levels[CurrentLevelIndex];
			}
			return null;
		}

		/// <summary>
		/// Loads the next level.
		/// </summary>
		public QuizViewModel LoadNextLevel()
		{
			if (HasNextLevel)
			{
				CurrentLevelIndex++;
				return Levels[CurrentLevelIndex];
			}
			return null;
		}

		/// <summary>
		/// Gets a value indicating whether a next level exist in levels list.
		/// </summary>
		/// <value><c>true</c> if has next level; otherwise, <c>false</c>.</value>
		public bool HasNextLevel
		{
			// Compares the field directly, so it throws if called before Levels is assigned. With
			// 3 levels it is true only while the index is 0 or 1.
			get { return _currentLevelIndex < _levels.Count - 1; }
		}

		/// <summary>
		/// Gets the load data command.
		/// </summary>
		/// <value>The load data command.</value>
		public override RelayCommand LoadDataCommand
		{
			get
			{
				return _loadDataCommand ?? (_loadDataCommand = new RelayCommand(async () => await ExecuteLoadLevelsAsync()));
			}
		}

		async Task ExecuteLoadLevelsAsync()
		{
			// Runs once per instance: after a successful load IsReady stays true and later calls
			// return at once. A failed load leaves IsReady false, so it can be retried.
			if (IsBusy || IsReady)
				return ;
			
			ErrorMessage = null;
			IsBusy = true;

			try
			{
				var model = Model;
				var levels = await model.FetchLevels();
				var achievements = await model.FetchLevelStates();
				// A mismatch is only logged; if there are fewer states than levels,
				// achievements[i] throws and the catch below handles it.
				if(levels.Count != achievements.Count)
					Log.Console("Levels and States not corresponding", levels, achievements);
				var levelViewModels = new List<QuizViewModel>();
				for(int i=0; i<levels.Count; i++)
				{
					var level = levels[i];
					var achievement = achievements[i];
					// Level names are 1-based positions, e.g. index 0 becomes "1", so a level's
					// name depends on the order the fetch returns.
					level.Name = (i+1).ToString();
					level.Achievement = achievement;
					levelViewModels.Add(new QuizViewModel(level, this));
					// Ends as the last index (Count - 1), e.g. 4 for five levels, and stays
					// unchanged when the list is empty.
					_higherLevel = i;
				}
				Levels = levelViewModels;
				IsReady = true;

			}
			catch (Exception exc)
			{
				HandleException(exc);
			}

			// Outside the try, so IsBusy is cleared on both success and failure.
			IsBusy = false;
		}

		/// <summary>
		/// Gets the select level command.
		/// </summary>
		/// <value>The select level command.</value>
		public RelayCommand<QuizViewModel> SelectLevelCommand
		{
			get
			{
				return _selectLevelCommand ?? (_selectLevelCommand = new RelayCommand<QuizViewModel>(
					               async (QuizViewModel p) => await ExecuteSelectLevel(p)));
			}
		}

		async Task ExecuteSelectLevel(QuizViewModel quizViewModel)
		{
			try
			{
				// Compares by reference; an instance not in Levels sets the index to -1.
				CurrentLevelIndex = Levels.FindIndex(q => q == quizViewModel);
				SimpleIoc.Default.GetInstance<INavigationService>().
						NavigateTo("PageQuiz", quizViewModel);		
			}
			catch (Exception e)
			{
				Log.Report(e);
			}
		}

		void InitLevels(Topic topic)
		{
			var levels = new List<QuizViewModel>();
			for(int i=0;i < topic.Levels.Count;i++)
			{
				var level = topic.Levels[i];
				level.Name = (i + 1).ToString();
				// Ensures every level has a non-null question list before its QuizViewModel is
				// built.
				level.Questions = level.Questions ?? new List<Question>();
				levels.Add(new QuizViewModel(level, this));
				_higherLevel = i;
			}
			Levels = levels;
		}

	}
}
