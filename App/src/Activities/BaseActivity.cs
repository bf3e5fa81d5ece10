/*
 * Shared base for the app's activities: it inflates the subclass's layout, makes the toolbar the
 * support action bar with an up button, and applies the current culture's locale and layout
 * direction. It also keeps the notification manager in step with the activity lifecycle. On resume
 * it stores 0 under "notificationCount" and marks the app as in the foreground, and once resume
 * has finished it clears PostponeMessages. On pause it marks the app as in the background.
 * Subclasses supply LayoutResource, and can set ActionBarTitle or ActionBarIcon after OnCreate has
 * run.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using App.Core.Debug;
using App.Core.Notification;
using App.Views;
using Java.Lang;
using Java.Util;
using Ixsavik.Language;
using Ixsavik.Storage;
using GalaSoft.MvvmLight.Ioc;

namespace App.Activities
{
    public abstract class BaseActivity : Ixsavik.Toolkit.BaseActivity
    {
        /// <summary>
        /// Layout id passed to SetContentView. Toolbar support expects the view ids ActionBar and
        /// ActionBarTitle in this layout.
        /// </summary>
        protected abstract int LayoutResource { get; }

        public Toolbar Toolbar { get; set; }
        public BaseTextView TitleTextView { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(LayoutResource);

            Toolbar = FindViewById<Toolbar>(Resource.Id.ActionBar);
            TitleTextView = FindViewById<BaseTextView>(Resource.Id.ActionBarTitle);

            // Layouts without a toolbar skip the action bar setup. ActionBarTitle and
            // ActionBarIcon assume both views were found.
            if (Toolbar != null)
            {
                try
                {
                    SetSupportActionBar(Toolbar);
                }
                catch (System.Exception)
                {

                }
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
            }

            SetRTL();
        }

        protected override void OnResume()
        {
            base.OnResume();

            SimpleIoc.Default.GetInstance<IPreferenceStorage>().AddInt(
                key: "notificationCount",
                value: 0);

            // Paired with OnPause, which sets the flag back to false, so it is true only while an
            // activity is resumed.
            NotificationManager.Instance.Foreground = true;
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();

            // Runs after OnResume, so messages are released only once the activity is fully
            // resumed.
            NotificationManager.Instance.PostponeMessages = false;
        }

        protected override void OnPause()
        {
            base.OnPause();

            NotificationManager.Instance.Foreground = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public string ActionBarTitle
        {
            set
            {
                // Clears the built-in title so that only the custom title view shows text.
                SupportActionBar.Title = string.Empty;
                TitleTextView.Text = value;
            }
        }

        protected int ActionBarIcon
        {
            set
            {
                // value is a drawable resource id used as the navigation icon.
                Toolbar.SetNavigationIcon(value);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The home/up button goes to the parent activity declared in the manifest, or
                // finishes this activity if no parent is declared. The base handler still runs
                // afterwards.
                case Android.Resource.Id.Home:
                    Intent upIntent = NavUtils.GetParentActivityIntent(this);
                    if (upIntent != null)
                    {
                        NavUtils.NavigateUpTo(this, upIntent);
                    }
                    else
                    {
                        Finish();
                    }
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void SetRTL()
        {
            // Builds a Java locale from the .NET culture name. The layout direction then follows
            // that locale, so right-to-left languages mirror the layout.
            Java.Util.Locale newLocale = new Java.Util.Locale(Ixsavik.Language.Locale.Instance.CultureInfo.Name);
            Configuration config = Resources.Configuration;
            config.SetLocale(newLocale);
            config.SetLayoutDirection(newLocale);
            Resources.UpdateConfiguration(config, null);
        }
    }
}
