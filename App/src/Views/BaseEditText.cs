using System.ComponentModel;
using Android.Content;
using Android.Util;
using Android.Widget;
using Ixsavik.DataValidation;

namespace App.Views
{
	/// <summary>
	/// Text field that starts with the input of the validator it is given, and shows its violations
	/// as the field's error while the validator reports the input invalid.
	/// </summary>
	public class BaseEditText : EditText
	{
		ISyntaxValidator _validator;

		public BaseEditText(Context context) : base(context)
		{
		}

		public BaseEditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public BaseEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public ISyntaxValidator Validator
		{
			get { return _validator; }
			set
			{
				if (_validator != null)
					_validator.PropertyChanged -= HandleValidatorChanged;
				if (value != null && value != _validator)
					Text = value.Input;
				_validator = value;
				if (_validator != null)
					_validator.PropertyChanged += HandleValidatorChanged;
			}
		}

		void HandleValidatorChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsValid")
				Error = _validator.IsValid ? null : string.Join("\n", _validator.ViolationsMessages);
		}
	}
}
