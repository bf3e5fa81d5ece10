/*
 * Shows one quiz question from QuestionViewModel, either as rows of answer buttons or as a range
 * slider, and raises QuestionButtonClicked when the user answers. NewInstance stores the style in
 * FragmentCache, and the constructor reads it back, falling back to a blue and orange schema.
 * OnCreateView inflates the layout and calls ViewModelToView, so QuestionViewModel must be set
 * before the view is created or nothing is drawn. Click handlers are attached in OnResume and
 * removed in OnPause. An answer click also removes them and disables the buttons, then recolors
 * the chosen and correct buttons for non-opinion questions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Core.Model;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using Ixsavik.Language;
using Ixsavik.Toolkit;

using Android.Content.Res;
using Android.Widget;

namespace App.Fragments
{
    public partial class QuestionFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Must be assigned before OnCreateView; ViewModelToView returns without drawing anything
        /// while it is null.
        /// </summary>
        public QuestionViewModel QuestionViewModel { get; set; }

        /// <summary>
        /// Filled by DrawAnswers with one layout per option, in option order;
        /// GetCorrectAnswerButton searches it after a click.
        /// </summary>
        List<QuestionButtonLayout> _buttonsLayout;
        TextView _textView;
        LinearLayout _body;
        LinearLayout _tableLayout;
        ImageLoader _imageLoader;
        ImageView _imageView;
        ScrollView _scrollView;
        ImageView _opinionQuestionImageView;
        
        BaseStyles _styles;
        
        // Range result
        QuestionRangeSlider _rangeSlider;
        
        /// <summary>
        /// Answer feedback backgrounds: the pressed variants mark the user's pick as right or
        /// wrong, and _correctDrawable marks the correct option the user did not pick.
        /// </summary>
        Android.Graphics.Drawables.LayerDrawable _correctDrawable;
        Android.Graphics.Drawables.LayerDrawable _correctPressedDrawable;
        Android.Graphics.Drawables.LayerDrawable _wrongPressedDrawable;
        
        public event EventHandler QuestionButtonClicked;
        
        /// <summary>
        /// The style travels through a shared cache key rather than the Bundle, so a fragment built
        /// later by the constructor alone gets whatever style was stored last, or the default
        /// schema.
        /// </summary>
        public static QuestionFragment NewInstance(BaseStyles style)
        {
            FragmentCache.Instance.SaveFragmentParameter("QuestionViewModelStyle",style);
            return new QuestionFragment { Arguments = new Android.OS.Bundle() };
        }
        
        public QuestionFragment()
        {
            _styles = FragmentCache.Instance.GetFragmentParameter("QuestionViewModelStyle") as BaseStyles;
            
            if (_styles == null)
            {
                _styles = BaseStyles.GetSchema (ColorName.Blue, ColorName.Orange);
            }
        }


        public override Android.Views.View OnCreateView (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Android.Views.View view = inflater.Inflate (Resource.Layout.fragment_question, container, false);

            _textView = view.FindViewById<BaseTextView> (Resource.Id.QuestionView_Text);
            // Cleared so placeholder text from the layout is not shown when no view model is set.
            _textView.Text = string.Empty;

            _body = view.FindViewById<LinearLayout> (Resource.Id.body);
            _scrollView = view.FindViewById<ScrollView> (Resource.Id.ScrollView1);
            _tableLayout = view.FindViewById<LinearLayout> (Resource.Id.simpleTableView);
            _imageView = view.FindViewById<ImageView> (Resource.Id.QuestionView_Image);
            // Loader used by UpdateQuestion to fetch the question image into _imageView.
            _imageLoader = new ImageLoader (Activity, 1024);
            _opinionQuestionImageView = view.FindViewById<ImageView> (Resource.Id.opinionQuestionImage);

            InitColorStyles ();
            ViewModelToView ();

            return view;
        }
        
        void SelectOpinionQuestionImage()
        {
            var culture = Locale.Instance.CultureInfo;

            // Matches the exact culture name, so "fr" gets the French image while a regional name
            // such as "fr-CH" falls through to the English default.
            switch (culture.Name) 
            {
            case "fr" : _opinionQuestionImageView.SetImageResource (Resource.Drawable.rond_fr);
                break;
            case "de" : _opinionQuestionImageView.SetImageResource (Resource.Drawable.rond_de);
                break;
            case "it" : _opinionQuestionImageView.SetImageResource (Resource.Drawable.rond_it);
                break;
            default : _opinionQuestionImageView.SetImageResource (Resource.Drawable.rond_en);
                break;
            }
        }

        
        public override void OnResume ()
        {
            base.OnResume ();
            
            AddEventHandlers ();
        }
 
        public override void OnPause ()
        {
            base.OnPause ();
            
            RemoveEventHandlers ();
        }
        
        
        void ViewModelToView()
        {
            if (QuestionViewModel == null)
            {
                return;
            }

            UpdateQuestion ();
            UpdateOptions ();
        }
        
        void UpdateQuestion ()
        {
            if (_textView != null)
            {
                _textView.Text = QuestionViewModel.Model.Name;
                
                if (QuestionViewModel.IsOpinionQuestion)
                {
                    SelectOpinionQuestionImage();
                }

                // The localized image is only chosen for opinion questions, but visibility is
                // reset every time, so a reused view hides it for other question types.
                _opinionQuestionImageView.Visibility = (QuestionViewModel.IsOpinionQuestion) ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

                // Converts 50 dp and 10 dp to pixels for the screen density; at a density of 2.0
                // these become 100 px and 20 px, and opinion questions get the smaller top margin.
                int topMargin= (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 50f, Activity.Resources.DisplayMetrics);
                int topMarginRondUp = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 10f, Activity.Resources.DisplayMetrics);
                ((LinearLayout.LayoutParams) _textView.LayoutParameters).TopMargin = (QuestionViewModel.IsOpinionQuestion) ? topMarginRondUp : topMargin;
                
                // Opinion questions use 17 and others 20, but any question with an image is forced
                // to 17 just below.
                _textView.TextSize = (QuestionViewModel.IsOpinionQuestion) ? 17f : 20f;

                if (!string.IsNullOrEmpty (QuestionViewModel.Model.Image))
                {
                    _textView.TextSize = 17f;
                    _imageView.Visibility = Android.Views.ViewStates.Visible;
                    _imageLoader.DisplayImage (QuestionViewModel.Model.Image, _imageView, Resource.Drawable.gallery);
                }
                else
                {
                    _imageView.Visibility = Android.Views.ViewStates.Gone;
                }
            }
        }
        
        void UpdateOptions ()
        {
            if (QuestionViewModel.Model == null)
            {
                return;
            }
            
            // Range questions get a slider instead of buttons, and DrawAnswers is skipped
            // entirely.
            if (QuestionViewModel.Model.QuestionTypeHelper == QuestionTypeEnum.RANGE)
            {
                DrawRangeAnswer ();
                return;
            }
            
            DrawAnswers ();
        }
        
        void DrawAnswers ()
        {
            if (QuestionViewModel.Model.Options == null)
            {
                return;
            }
            
            int column = 0;
            LinearLayout currentLinearLayout = null;
            _buttonsLayout = new List<QuestionButtonLayout>();
 
            int numOfColumns = 2;
            
            // A single option of 16 or more characters switches the whole grid to one column. For
            // example, "Yes" and "No" share one row, but adding one 20-character option puts every
            // option on its own row.
            if(QuestionViewModel.Model.Options.Count(o => o.DisplayName.Length >= 16) > 0)
            {
                numOfColumns = 1;
            }
 
            for (int i = 0; i < QuestionViewModel.Model.Options.Count; i++)
            {
                var option = QuestionViewModel.Model.Options [i];
 
                // A new row starts at each multiple of numOfColumns. For five options in two
                // columns, rows start at i = 0, 2 and 4, so the last row holds one button, which
                // is flagged isLast.
                if (i % numOfColumns == 0)
                {
                    currentLinearLayout = CreateRow ();
                    _tableLayout.AddView (currentLinearLayout);
                }
 
                column = i % numOfColumns;
 
                bool isLast = i == QuestionViewModel.Model.Options.Count - 1;
                
                // Computed from i % 2 regardless of numOfColumns, so in a one-column layout it
                // alternates from row to row.
                bool isLeftPosition = (i % 2) == 0;
                
                var buttonLayout = new QuestionButtonLayout (Activity, column, option, numOfColumns, isLeftPosition, isLast, _styles);
                _buttonsLayout.Add(buttonLayout);
                currentLinearLayout.AddView (buttonLayout);
            }
        }

        
        void DrawRangeAnswer()
        {
            _rangeSlider = new QuestionRangeSlider (Activity, QuestionViewModel, _styles);
            _body.AddView (_rangeSlider);

            // Hides the button table, since a range question shows only the slider added to _body.
            _tableLayout.Visibility = Android.Views.ViewStates.Gone;
        }
        
        LinearLayout CreateRow()
        {
            var row = new LinearLayout (Activity);
            row.Orientation = Orientation.Horizontal;
            // Each row spans the full width and wraps the height of its buttons.
            row.LayoutParameters = new LinearLayout.LayoutParams (LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            
            return row;
        }

        void HandleClick (object sender, EventArgs e)
        {
            // The clicked QuestionButton sits two levels below its QuestionButtonLayout, so the
            // layout is found through Parent.Parent.
            var questionButtonLayout = (QuestionButtonLayout)(sender as QuestionButton).Parent.Parent;
            
            if (questionButtonLayout != null)
            {
                // Removing the handlers and disabling every button first means further taps on any
                // option are ignored.
                RemoveEventHandlers ();
            
                // The answer is recorded before ShowAnswer reads AnswerIsCorrect, which depends on
                // it.
                QuestionViewModel.SetAnswer (questionButtonLayout.Button.Option);
                    
                if(!QuestionViewModel.IsOpinionQuestion)
                {
                    // The chosen button is excluded, so a correct pick shows only its own pressed
                    // background unless another option is also marked correct.
                    var correctButton = GetCorrectAnswerButton(questionButtonLayout.Button);
                    ShowAnswer(questionButtonLayout.Button);

                    if (correctButton != null)
                    {
                        correctButton.Background = _correctDrawable;
                    }
                }
                
                if (QuestionButtonClicked != null)
                {
                    // Listeners receive the clicked QuestionButton as sender, the same event the
                    // range slider raises through HandleRangeChoosen.
                    QuestionButtonClicked (sender, new EventArgs ());
                }
            }
        }
        
        void ShowAnswer(QuestionButton selectedButton)
        {
            if (QuestionViewModel.AnswerIsCorrect)
            {
                selectedButton.Background = _correctPressedDrawable;
            }
            else
            {
                selectedButton.Background = _wrongPressedDrawable;
            }
        }
        
        /// <summary>
        /// Scans all layouts and keeps the last match, so with several correct options only the
        /// last one in option order is returned; null means no other correct option exists.
        /// </summary>
        QuestionButton GetCorrectAnswerButton(QuestionButton excludeButton)
        {
            QuestionButton button = null;
            
            for (int i = 0; i < _buttonsLayout.Count; i++)
            {
                var questionButtonLayout = _buttonsLayout[i];
                
                if (questionButtonLayout.Button.Option.IsCorrect && questionButtonLayout.Button != excludeButton)
                {
                    button = questionButtonLayout.Button;
                }
            }

            return button;
        }

        /// <summary>
        /// Forwards the slider's choice through QuestionButtonClicked so the host handles range and
        /// button answers with one event.
        /// </summary>
        void HandleRangeChoosen (object sender, EventArgs e)
        {
            if (QuestionButtonClicked != null)
            {
                QuestionButtonClicked (sender, e);
            }
        }
        
        /// <summary>
        /// Walks the rows of _tableLayout and each cell within them, subscribing every answer
        /// button; this runs from OnResume, after OnCreateView has built the rows.
        /// </summary>
        void AddEventHandlers()
        {
            if (_rangeSlider != null)
            {
                _rangeSlider.Choosen += HandleRangeChoosen;
            }
            
            // For each row
            for (int i = 0; i < _tableLayout.ChildCount; i++)
            {
                var row = _tableLayout.GetChildAt(i) as LinearLayout;
                
                if (row != null)
                {
                    // For each cell
                    for (int j = 0; j < row.ChildCount; j++)
                    {
                        var button = row.GetChildAt(j) as QuestionButtonLayout;
                        
                        if(button.Button != null)
                        {
                            button.Button.Click += HandleClick;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Besides unsubscribing, every button in the table is marked Disabled, both when the
        /// fragment pauses and after an answer is clicked.
        /// </summary>
        void RemoveEventHandlers()
        {
            if (_rangeSlider != null)
            {
                _rangeSlider.Choosen -= HandleRangeChoosen;
            }
            
            // For each row
            for (int i = 0; i < _tableLayout.ChildCount; i++)
            {
                var row = _tableLayout.GetChildAt(i) as LinearLayout;
                
                if (row != null)
                {
                    // For each cell
                    for (int j = 0; j < row.ChildCount; j++)
                    {
                        var button = row.GetChildAt(j) as QuestionButtonLayout;
                        
                        if(button != null)
                        {
                            button.Button.Disabled = true;
                            button.Button.Click -= HandleClick;
                        }
                    }
                }
            }
        }
    }
}
