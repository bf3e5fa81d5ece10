/*
 * A solo quiz toolbar with question number and score captions plus a quit button. It supplies the
 * question-number and score views to its ScoreToolbar base through overridden properties, and
 * implements the base's visibility and colour hooks.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using App.Core;
using App.Core.ViewModel;
using App.Core.Styles;

namespace App.Views
{
	public class SoloScoreToolbar : ScoreToolbar
	{
		private TextView _questionNumberTitle;
		private TextView _questionNumberValue;
        private TextView _scoreTitle;
		private TextView _scoreValue;
        private View _shadow;
        private View _scoreQuitSeparator;
		private LinearLayout _quitButton;

		public LinearLayout QuitButton { get { return _quitButton; } }
		/// <summary>
		/// These overrides hand the base class the views it writes the question number and score
		/// into.
		/// </summary>
		protected override TextView QuestionNumberValueView { get { return _questionNumberValue; } }
		protected override TextView ScoreValueView { get { return _scoreValue; } }

		public SoloScoreToolbar(Context context) : base(context) { }
        public SoloScoreToolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public SoloScoreToolbar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		/// <summary>
		/// Child lookups need the base inflation to finish first; captions are localized and
		/// upper-cased.
		/// </summary>
		protected override void OnFinishInflate() {

			base.OnFinishInflate();

            _shadow = FindViewById<View>(Resource.Id.backbutton_view);

            _questionNumberTitle = FindViewById<BaseTextView>(Resource.Id.toolbar_solotitle_question);
            _questionNumberTitle.Text = TogetherStrings.Localize("QuizCaptionQuestionNr").ToUpper();
            _questionNumberValue = FindViewById<BaseTextView>(Resource.Id.toolbar_solovalue_question);

            _scoreTitle = FindViewById<BaseTextView>(Resource.Id.result_score_title);
            _scoreTitle.Text = TogetherStrings.Localize("QuizCaptionScore").ToUpper();
			_scoreValue = FindViewById<BaseTextView>(Resource.Id.result_score_value);

            _scoreQuitSeparator = FindViewById<View>(Resource.Id.toolbar_scorequit_separator);

            _quitButton = FindViewById<LinearLayout>(Resource.Id.toolbar_quit);
            var textViewQuit = FindViewById<BaseTextView>(Resource.Id.toolbar_quit_text);
            textViewQuit.Text = TogetherStrings.Localize("QuizButtonQuit").ToUpper();
		}

        /// <summary>
        /// Only the two captions and their values change visibility; the quit button and separator
        /// stay as they are.
        /// </summary>
        public override void UpdateVisiblity(bool visible) {
            _questionNumberTitle.Visibility = ViewState(visible);
            _questionNumberValue.Visibility = ViewState(visible);
            _scoreTitle.Visibility = ViewState(visible);
            _scoreValue.Visibility = ViewState(visible);
        }

        /// <summary>
        /// The shadow, separator and quit button all use ColorBackgroundLine, and the quit button's
        /// copy gets alpha 127 of 255, roughly half opacity, over the layer background.
        /// </summary>
        public override void UpdateColors(BaseStyles styles) {
            var colorText = styles.ColorText.GetValue();

            this.SetBackgroundColor(styles.ColorBackgroundLayer.GetValue());
            _shadow.SetBackgroundColor(styles.ColorBackgroundLine.GetValue());

            _questionNumberTitle.SetTextColor(colorText);
            _questionNumberValue.SetTextColor(colorText);

            _scoreTitle.SetTextColor(colorText);
            _scoreValue.SetTextColor(colorText);

            _scoreQuitSeparator.SetBackgroundColor(styles.ColorBackgroundLine.GetValue());
            var colorQuit = styles.ColorBackgroundLine.GetValue();
            colorQuit.A = 127;
            _quitButton.SetBackgroundColor(colorQuit);
        }
	}
}
