/*
 * Loads the about content from the API into a bindable property and formats the installed app
 * version for display. LoadDataCommand runs the asynchronous load, guarded by IsBusy so
 * overlapping runs are dropped, and IsReady marks when loading has finished.
 */
using System;
using System.Threading.Tasks;
using App.Core.Comm;
using App.Core.Model;
using GalaSoft.MvvmLight.Command;

using Android.Content.PM;
using Android.App;

namespace App.Core.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        private About _about;

        public About About
        {
            get { return _about; }
            set
            {
                // The equality check keeps a reload that returns the same reference from raising a
                // redundant change notification.
                if (_about != value) {
                    _about = value;
                    RaisePropertyChanged(() => About);
                }
            }
        }

        public string AppVersion
        {
            get
            {
                // Package info is read on every get; nothing is cached. With VersionName "2.1" and
                // VersionCode 57 the inner text is "2.1 (57)", placed into the localized
                // "AboutAppVersion" template.
                PackageInfo packageInfo = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0);
                string version = packageInfo.VersionName;
                string versionCode = packageInfo.VersionCode.ToString();

                return string.Format(TogetherStrings.Localize("AboutAppVersion"), string.Format("{0} ({1})", version, versionCode));
            }
        }

        public override RelayCommand LoadDataCommand
        {
            get {
                return _loadDataCommand ?? (_loadDataCommand = new RelayCommand(
                           async () => { await ExecuteLoadAboutAsync(); })
                       );
            }
        }

        private async Task ExecuteLoadAboutAsync()
        {
            if (IsBusy)
            {
                return; // Do not allow to restart if this command is already running
            }

            // IsReady goes false while loading so the view can hide stale or empty content.
            IsBusy = true;
            IsReady = false;

            try
            {
                About = await Api.Instance.GetAbout();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            // These flags are reset after the catch too, so a failed load still leaves the view
            // ready and not busy.
            IsReady = true;
            IsBusy = false;
        }
    }
}
