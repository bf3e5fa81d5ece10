/*
 * Read-only OneSignal identifiers: an application id and a Google project id.
 */
namespace App.Core.Notification
{
    public interface IConfigNotification
    {
        string OneSignalAppId { get;  }
        string OneSignalGoogleProjectId { get;  }
    }
}
