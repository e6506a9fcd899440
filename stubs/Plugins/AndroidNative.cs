// Stand-in for the Android native plugin: local notifications, permissions, share intent,
// rating page and native dialog. What they would show is printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationBuilder
{
    public int Id;
    public string Title;
    public string Message;
    public int Seconds;

    public AndroidNotificationBuilder(int id, string title, string message, int seconds)
    {
        Id = id;
        Title = title;
        Message = message;
        Seconds = seconds;
    }
}

public static class SA_IdFactory
{
    static int last;

    public static int NextId => ++last;
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    // Kept by the phone, not the app: they outlive the scene.
    public static readonly List<AndroidNotificationBuilder> Scheduled = new List<AndroidNotificationBuilder>();

    public void ScheduleLocalNotification(AndroidNotificationBuilder n)
    {
        Scheduled.RemoveAll(s => s.Id == n.Id);
        Scheduled.Add(n);
        Console.WriteLine("[notification] scheduled #" + n.Id + " in " + n.Seconds + " s: " + n.Title + ": " + n.Message);
    }

    public void CancelAllLocalNotifications()
    {
        Console.WriteLine("[notification] cancelled " + Scheduled.Count + " scheduled");
        Scheduled.Clear();
    }

    public void HideAllNotifications() => Console.WriteLine("[notification] shown notifications hidden");
}

public enum AN_ManifestPermission { READ_EXTERNAL_STORAGE, WRITE_EXTERNAL_STORAGE }

public enum AN_PermissionState { PERMISSION_GRANTED, PERMISSION_DENIED }

public class AN_GrantPermissionsResult
{
    public Dictionary<AN_ManifestPermission, AN_PermissionState> RequestedPermissionsState;

    public AN_GrantPermissionsResult(Dictionary<AN_ManifestPermission, AN_PermissionState> states) { RequestedPermissionsState = states; }
}

public class PermissionsManager : SA_Singleton<PermissionsManager>
{
    public static Action<AN_GrantPermissionsResult> ActionPermissionsRequestCompleted;
    // Kept by the phone: they outlive the scene.
    public static readonly HashSet<AN_ManifestPermission> Granted = new HashSet<AN_ManifestPermission>();

    public static bool IsPermissionGranted(AN_ManifestPermission permission) => Granted.Contains(permission);

    public void RequestPermissions(params AN_ManifestPermission[] permissions)
    {
        var states = new Dictionary<AN_ManifestPermission, AN_PermissionState>();
        foreach (AN_ManifestPermission p in permissions)
        {
            // Every permission is granted at once without a prompt, whereas on Android the system
            // asks the player, who may deny it.
            Granted.Add(p);
            states[p] = AN_PermissionState.PERMISSION_GRANTED;
        }
        Console.WriteLine("[permission] granted " + string.Join(", ", permissions));
        ActionPermissionsRequestCompleted?.Invoke(new AN_GrantPermissionsResult(states));
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
    {
        string image = texture == null ? "no image" : "image " + texture.width + "x" + texture.height;
        Console.WriteLine("[share] " + caption + " | " + message + " | " + image);
    }
}

public static class AndroidNativeUtility
{
    public static void OpenAppRatingPage(string url) => Console.WriteLine("[rating] opens " + url);
}

public enum AndroidDialogResult { YES, NO }

public class AndroidDialog
{
    public static AndroidDialog Open;

    public Action<AndroidDialogResult> ActionComplete;
    public string Title;
    public string Message;

    public static AndroidDialog Create(string title, string message)
    {
        Open = new AndroidDialog { Title = title, Message = message };
        // No native dialog appears: the call returns at once, and ActionComplete fires only when a
        // test calls Answer.
        Console.WriteLine("[dialog] " + title + ": " + message + " (answer yes/no)");
        return Open;
    }

    // The player's answer to the open dialog.
    public static void Answer(bool yes)
    {
        AndroidDialog dialog = Open;
        if (dialog == null)
        {
            Console.WriteLine("[dialog] no dialog is open");
            return;
        }
        Open = null;
        Console.WriteLine("[dialog] answered " + (yes ? "yes" : "no"));
        dialog.ActionComplete?.Invoke(yes ? AndroidDialogResult.YES : AndroidDialogResult.NO);
    }
}
