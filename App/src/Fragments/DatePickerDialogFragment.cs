using System;
using Android.App;
using Android.OS;
using Android.Content;

namespace App.Fragments
{
    /// <summary>
    /// Shows a date picker that opens on the given date and reports the choice to the listener.
    /// </summary>
    public class DatePickerDialogFragment : DialogFragment
    {
        private const string DATE_KEY = "date";

        private readonly Context _context;
        private DateTime _date;
        private readonly DatePickerDialog.IOnDateSetListener _listener;

        /// <summary>
        /// The system rebuilds the dialog with this constructor; the date then comes from the
        /// arguments, and the context and listener from the activity.
        /// </summary>
        public DatePickerDialogFragment() { }

        public DatePickerDialogFragment(Context context, DateTime date, DatePickerDialog.IOnDateSetListener listener)
        {
            _context = context;
            _date = date;
            _listener = listener;
            Arguments = new Bundle();
            Arguments.PutLong(DATE_KEY, date.Ticks);
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            if (Arguments != null)
            {
                _date = new DateTime(Arguments.GetLong(DATE_KEY));
            }

            // DateTime months run from 1 to 12 and DatePickerDialog months from 0 to 11; for
            // example, March (3) is passed as 2.
            return new DatePickerDialog(_context ?? Activity, _listener ?? Activity as DatePickerDialog.IOnDateSetListener, _date.Year, _date.Month-1, _date.Day);
        }
    }
}
