/*
 * Settable state for permission prompting: whether the OS prompt ran, a denial count, the last ask
 * date and a solo play counter.
 */
using System;

namespace App.Core.Notification.Permissions
{
    public interface IPermissionsPreferences
    {
        bool HasPromptedOSPermission { get; set; }
        int DeniedCount { get; set; }
        DateTime? AskedLastDate { get; set; }

        int SoloPlaysCount { get; set; }
    }
}
