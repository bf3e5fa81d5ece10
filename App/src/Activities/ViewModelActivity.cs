/*
 * Base for activities that mirror a view model's state in their views. Subclasses set
 * _viewModelBase and call RegisterViewModel, which subscribes to PropertyChanged and does an
 * initial view sync. UI listeners are attached in OnResume and detached in OnPause, so they are
 * only active while the activity is in the foreground.
 */
using System.ComponentModel;
using Android.OS;
using App.Core.Styles;
using App.Core.ViewModel;

namespace App.Activities {
    public abstract class ViewModelActivity : BaseActivity {
        protected ViewModelBase _viewModelBase;
        protected BaseStyles _baseStyles;
        #region activity lifecycle
        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState){
            base.OnCreate(savedInstanceState, persistentState);
        }

        protected override void OnResume(){
            base.OnResume();
            // Re-registered on every resume, so subclasses must make this pair balanced and
            // repeatable.
            RegisterUIEventListeners();
        }

        protected override void OnPause(){
            base.OnPause();
            UnRegisterUIEventListeners();
        }

        protected override void OnDestroy(){
            base.OnDestroy();
            // Drops the subscription so the view model stops calling back into a destroyed
            // activity.
            UnRegisterViewModel();
        }
        #endregion

        #region view model binding
        /// <summary>
        /// _viewModelBase must be assigned first; the initial ViewModelToView covers values set
        /// before subscribing.
        /// </summary>
        protected void RegisterViewModel(){
            _viewModelBase.PropertyChanged += HandleViewModelPropertyChanged;
            ViewModelToView();
        }

        protected void UnRegisterViewModel(){
            // Allows destroy even when RegisterViewModel was never called.
            if(_viewModelBase!=null){
                _viewModelBase.PropertyChanged -= HandleViewModelPropertyChanged;
            }
        }
        #endregion

        #region customize by subclasses
        protected virtual void InitBaseStyles(){ }
        protected virtual void ViewModelToView(){ }
        protected virtual void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e){ }

        protected abstract void RegisterUIEventListeners();
        protected abstract void UnRegisterUIEventListeners();
        #endregion
    }
}
