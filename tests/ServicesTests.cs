/*
 * Exercises the game's service features end to end through the Play command driver: leaderboard
 * scores and sign-in, sharing with the storage permission, sound and language settings, and return
 * reminders. Each test starts from Play.Home or Play.Start, then drives clicks, waits, pause,
 * resume and restarts. It then checks PlayerPrefs, static manager state, or the text the commands
 * print. Out captures console output so tests can look for tagged lines such as [sound] or
 * [share]. SignInAnswers hooks the connection-result event once, so a test can choose how the next
 * sign-in attempt ends.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Google2u;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// Key that GooglePlayManager.Scores is indexed by, and the prefix the play button prints
    /// before ": best".
    /// </summary>
    const string Board = "YOUR_LEADERBOARD_ID";

    // What the commands print (sounds, shares, leaderboards, links).
    public static string Out(params string[] commands)
    {
        var w = new StringWriter();
        // Console.Out is replaced only while the commands run. The finally restores the previous
        // writer even if Play.Do throws, so later tests keep normal output.
        TextWriter old = Console.Out;
        Console.SetOut(w);
        try { Play.Do(commands); }
        finally { Console.SetOut(old); }
        // Returns everything written during the commands, for example a line containing "[sound]
        // Bell" when sound is unmuted.
        return w.ToString();
    }

    static bool Connected => GooglePlayConnection.Instance.IsConnected;

    // The stand-in's sign-in always succeeds at once: the next attempt answers `code` instead.
    static void SignInAnswers(GP_ConnectionResultCode code)
    {
        // Declared as null first so the lambda can refer to itself when it unsubscribes.
        Action<GooglePlayConnectionResult> h = null;
        h = r =>
        {
            // Removing itself first makes the override one-shot and keeps the re-raise below from
            // re-entering this handler.
            GooglePlayConnection.ActionConnectionResultReceived -= h;
            GooglePlayConnection.Instance.IsConnected = false;
            // Subscribers still attached see a result with the chosen code instead of success,
            // with the connection flag already cleared.
            GooglePlayConnection.ActionConnectionResultReceived(new GooglePlayConnectionResult(code));
        };
        // Subscribed before the test triggers sign-in, so only the next result is rewritten.
        GooglePlayConnection.ActionConnectionResultReceived += h;
    }

    [Fact]
    public void Leaderboards()
    {
        Play.Home();
        Assert.True(Connected);
        // Play.Home leaves the player connected, so the score of 42 goes straight to Board and is
        // printed back by the play button.
        Play.Do("click AndroidPurchaseManager ReportScore 42");
        Assert.Equal(42, GooglePlayManager.Scores[Board]);
        Assert.Contains(Board + ": best 42", Out("click InitPlayServicesButton TapPlayButton"));
    }

    [Fact]
    public void SignInCancelledAtStartOnlyLocksIt()
    {
        Play.Home();
        // A cancel from the play button must not set LockPlayService.
        SignInAnswers(GP_ConnectionResultCode.CANCELED);
        GooglePlayConnection.Instance.IsConnected = false;
        Play.Do("click InitPlayServicesButton TapPlayButton");
        Assert.False(PlayerPrefs.HasKey("LockPlayService"));
        // The Restart callback installs the answer before the startup sign-in runs. A network
        // error at start leaves no lock, while a cancel at start sets the key to 1.
        Play.Restart(() => SignInAnswers(GP_ConnectionResultCode.NETWORK_ERROR));
        Assert.False(PlayerPrefs.HasKey("LockPlayService"));
        Play.Restart(() => SignInAnswers(GP_ConnectionResultCode.CANCELED));
        Assert.Equal(1, PlayerPrefs.GetInt("LockPlayService"));
        // Once locked, startup no longer signs in: a reported score stays out of Scores, and only
        // a manual play-button tap connects again.
        Play.Restart();
        Play.Do("click AndroidPurchaseManager ReportScore 7", "wait 0.1");
        Assert.False(Connected);
        Assert.Empty(GooglePlayManager.Scores);
        Play.Do("click InitPlayServicesButton TapPlayButton");
        Assert.True(Connected);
    }

    [Fact]
    public void ScoreWaitingForSignInReachesBoard()
    {
        Play.Home();
        // Disconnected before reporting, so the score has to trigger sign-in and then be submitted
        // within the 0.1 s wait.
        GooglePlayConnection.Instance.IsConnected = false;
        Play.Do("click AndroidPurchaseManager ReportScore 42", "wait 0.1");
        Assert.True(Connected);
        Assert.Equal(42, GooglePlayManager.Scores[Board]);
    }

    [Fact]
    public void Share()
    {
        // Starts with 10 coins; the new-cat share later leaves Play.Coins at 60, a reward of 50.
        Play.Home(coins: 10);
        Play.Do("click InventoryManager Share");
        Assert.Equal("Choose ur share!", Play.Text("QuestionText"));
        // Yes takes the cat shot: a granted storage permission and a 720x1280 image with one of
        // two caption openings are expected in the output.
        string shot = Out("click QuestionBox CallYesAction", "wait 2");
        Assert.Contains("[permission] granted WRITE_EXTERNAL_STORAGE", shot);
        Assert.Matches(@"\[share\] .* \| (Look what my cat|My room keeps).* \| image 720x1280", shot);
        Assert.True(Play.Logged("Share"));
        // No takes the room shot at 1600x1400, captioned with the English text of Sheet1 row 9.
        Assert.Contains(Sheet1.Rows[9]._EN + " | image 1600x1400", Out("click InventoryManager Share", "click QuestionBox CallNoAction", "wait 2"));
        Assert.True(Play.Logged("ShareRoom"));
        // The new-cat path captions the named cat, pays coins, hides the NewCatShare panel and
        // logs ShareNewCat.
        shot = Out("click InventoryManager EnableNewCatShare", "click NewCatShare ShareCatEvent", "click InventoryManager NormalShare", "wait 2");
        Assert.Contains("| Meet my new cat: Whiskers |", shot);
        Assert.Equal(60, Play.Coins);
        Assert.False(Play.Shown("NewCatShare"));
        Assert.True(Play.Logged("ShareNewCat"));
        // A refused permission ends the room shot: the flash goes and the game shows again.
        PermissionsManager.Granted.Clear();
        // The handler empties Granted and marks every requested permission as denied, so the next
        // storage request fails.
        PermissionsManager.ActionPermissionsRequestCompleted += r =>
        {
            PermissionsManager.Granted.Clear();
            foreach (AN_ManifestPermission p in r.RequestedPermissionsState.Keys.ToList()) r.RequestedPermissionsState[p] = AN_PermissionState.PERMISSION_DENIED;
        };
        Assert.DoesNotContain("[share]", Out("click InventoryManager Share", "click QuestionBox CallNoAction", "wait 2"));
        Assert.False(Play.Shown("Flash") || Play.Shown("RoomCamera"));
        Assert.True(Play.Shown("GameUI"));
    }

    [Fact]
    public void Settings()
    {
        Play.Home();
        // Mute, a music volume of 0.3 and Spanish are set, then checked again after Restart to
        // show that they persist.
        Play.Do("click SoundManager MuteSound", "click SoundManager SetNewMusicVolume 0.3", "click InventoryManager SetLenguageSpanish");
        Assert.DoesNotContain("[sound]", Out("click Settings PlaySound Bell"));
        Play.Restart();
        Assert.DoesNotContain("[sound]", Out("click Settings PlaySound Bell"));
        Assert.Equal(0.3f, SoundManager.instance.MusicSource.volume);
        Assert.Equal(Cats.Rows[0]._NAME_SP, Play.Text("CatName"));
        Play.Do("click RewardedCalendar ShowCalendar");
        // Calendar labels follow the language too.
        Assert.Equal("Día 7", Play.Text("Day_7_Label"));
        Play.Do("click BioManager EnableBio Cat");
        Assert.Equal(Cats.Rows[0]._BIO_SP, Play.Text("BioText"));
        // Unmuting makes PlaySound print again, and switching to English changes the bio text
        // without a restart.
        Assert.Contains("[sound] Bell", Out("click SoundManager UnMuteSound", "click Settings PlaySound Bell"));
        Play.Do("click InventoryManager SetLenguageEnglish", "click BioManager EnableBio Cat");
        Assert.Equal(Cats.Rows[0]._BIO_EN, Play.Text("BioText"));
    }

    [Fact]
    public void LanguageWithoutColumnFallsBackToEnglish()
    {
        // Application.systemLanguage is fixed in the stand-in: a saved choice with no column (German).
        Play.Home();
        // 99 matches no translation column, so both the name field and the bio are expected in
        // English.
        PlayerPrefs.SetInt("FORCEDLANGUAGE", 99);
        Play.Restart();
        Play.Do("click BioManager EnableBio Cat");
        Assert.Equal(Cats.Rows[0]._NAME_EN, Play.Get<UnityEngine.UI.InputField>("BioNameInput").text);
        Assert.Equal(Cats.Rows[0]._BIO_EN, Play.Text("BioText"));
    }

    /// <summary>
    /// Opens the travel menu, waits for it, sends the cat on a normal trip and lets the send
    /// finish.
    /// </summary>
    static void SendCat() => Play.Do("tap Cat", "wait 0.3", "click Cat NormalTravel", "wait 0.1");

    [Fact]
    public void ReturnReminders()
    {
        Play.Home(trips: 3);
        SendCat();
        // Pausing while the cat is away schedules four notifications: the return alert and three
        // follow-ups.
        Play.Do("pause");
        var s = AndroidNotificationManager.Scheduled;
        Assert.Equal(4, s.Count);
        // Seconds left until the stored return time, parsed with the current culture. The first
        // notification must fire within 2 s of it.
        double left = (DateTime.Parse(PlayerPrefs.GetString("moneyforcollege.txt?tag=CatWantsFish"), CultureInfo.CurrentCulture) - DateTime.Now).TotalSeconds;
        Assert.InRange(s[0].Seconds, left - 2, left + 2);
        // The return message is one of Sheet1 rows 1 to 5.
        Assert.Contains(s[0].Message, Sheet1.Rows.Skip(1).Take(5).Select(r => r._EN));
        // Follow-ups use ids 666 to 668 and Sheet1 rows 6 to 8. They fire 6 hours, 1 day and 7
        // days after the return alert.
        Assert.Equal(new[] { 666, 667, 668 }, s.Skip(1).Select(n => n.Id));
        Assert.Equal(Sheet1.Rows.Skip(6).Take(3).Select(r => r._EN), s.Skip(1).Select(n => n.Message));
        Assert.Equal(new[] { 21600, 86400, 604800 }, s.Skip(1).Select(n => n.Seconds - s[0].Seconds));
        // Resuming clears every scheduled notification.
        Play.Do("resume");
        Assert.Empty(s);
    }

    [Fact]
    public void RemindersOnlyWhileAwayAndUnlocked()
    {
        Play.Home();
        // With no cat away, pause schedules nothing.
        Play.Do("pause");
        Assert.Empty(AndroidNotificationManager.Scheduled);
        Play.Do("resume");
        SendCat();
        // Quitting schedules the same four notifications as a pause, and starting again clears
        // them.
        Engine.Quit();
        Assert.Equal(4, AndroidNotificationManager.Scheduled.Count);
        Play.Start(Application.persistentDataPath);
        Assert.Empty(AndroidNotificationManager.Scheduled);
        // NOTIFLOCK at 1 keeps pause from scheduling.
        PlayerPrefs.SetInt("NOTIFLOCK", 1);
        Play.Do("pause");
        Assert.Empty(AndroidNotificationManager.Scheduled);
    }
}
