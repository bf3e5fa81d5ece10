/*
 * Shows a value label, a seek bar and an OK button stacked vertically, for answering a range
 * question. The seek bar has 1000 integer steps and starts at the middle. Each move maps the
 * current step onto the model's range, rounds it through the view model, and shows it formatted
 * above the bar. Confirming unhooks the button, freezes the bar, stores the value with SetAnswer
 * and raises Choosen.
 */
using System;
using Android.Content;
using Android.Widget;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;

namespace App.Views
{
	/// <summary>
	/// Answers a range question: a slider over the question's range with the chosen value shown
	/// above it; the confirm button sets the answer once and raises Choosen.
	/// </summary>
	public class QuestionRangeSlider : LinearLayout
	{
		const int Steps = 1000;

		readonly QuestionViewModel _questionViewModel;
		readonly BaseTextView _valueText;
		readonly SeekBar _seekBar;
		readonly NormalButton _confirmButton;

		public event EventHandler Choosen;

		public QuestionRangeSlider(Context context, QuestionViewModel questionViewModel, BaseStyles styles) : base(context)
		{
			_questionViewModel = questionViewModel;
			Orientation = Orientation.Vertical;

			_valueText = new BaseTextView(context) { Id = Resource.Id.rangeValue };
			_valueText.SetTextColor(styles.ColorText.GetValue());
			_seekBar = new SeekBar(context) { Id = Resource.Id.rangeSeekBar, Max = Steps, Progress = Steps / 2 };
			_seekBar.ProgressChanged += (sender, e) => ShowValue();
			_confirmButton = new NormalButton(context) { Id = Resource.Id.rangeConfirmButton, Text = TogetherStrings.Localize("Ok") };
			_confirmButton.SetColors(styles);
			_confirmButton.Click += HandleConfirmClick;

			AddView(_valueText);
			AddView(_seekBar);
			AddView(_confirmButton);
			ShowValue();
		}

		float Value
		{
			get
			{
				var range = _questionViewModel.Model.Range;
				// Linear mapping from step to range. For example, with Start 0, End 50 and
				// Progress 500, the raw value is 25 before RangeRound.
				return _questionViewModel.RangeRound(range.Start + (range.End - range.Start) * _seekBar.Progress / Steps);
			}
		}

		void ShowValue()
		{
			_valueText.Text = _questionViewModel.RangeFormat(Value);
		}

		void HandleConfirmClick(object sender, EventArgs e)
		{
			// Removing the handler first means a second tap neither sets the answer again nor
			// raises Choosen twice.
			_confirmButton.Click -= HandleConfirmClick;
			_seekBar.Enabled = false;
			_questionViewModel.SetAnswer(Value);
			Choosen?.Invoke(this, EventArgs.Empty);
		}
	}
}
