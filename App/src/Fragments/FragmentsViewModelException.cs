using System;

namespace App.Fragments
{
    /// <summary>
    /// A fragment found no view model in FragmentCache, e.g. when the platform recreated it after
    /// the process was gone.
    /// </summary>
    public class FragmentsViewModelException : Exception
    {
        public FragmentsViewModelException(string fragmentName)
            : base(fragmentName + ": no view model in FragmentCache")
        {
        }
    }
}
