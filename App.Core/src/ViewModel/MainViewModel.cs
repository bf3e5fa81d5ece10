/*
 * A view model with no members of its own beyond ViewModelBase.
 */
using App.Core.Model;


namespace App.Core.ViewModel
{   
	public class MainViewModel : ViewModelBase
	{
        #region Constructor
        public MainViewModel ()
		{
		}
		#endregion
	}
}
