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
        private readonly Context _context;
        private DateTime _date;
        private readonly DatePickerDialog.IOnDateSetListener _listener;

        /// <summary>
        /// With this constructor the context, date and listener are left unset.
        /// </summary>
        public DatePickerDialogFragment() { }

        public DatePickerDialogFragment(Context context, DateTime date, DatePickerDialog.IOnDateSetListener listener)
        {
            _context = context;
            _date = date;
            _listener = listener;
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // DateTime months run from 1 to 12 and DatePickerDialog months from 0 to 11; for
            // example, March (3) is passed as 2.
            return new DatePickerDialog(_context, _listener, _date.Year, _date.Month-1, _date.Day);
        }
    }
}
