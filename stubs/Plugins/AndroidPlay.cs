// Stand-in for the Android native plugin: Google Play sign-in and leaderboards.
// Sign-in succeeds; the best score of each board is kept in GooglePlayManager.Scores.
using System;
using System.Collections.Generic;

public enum GP_ConnectionResultCode { SUCCESS = 0, NETWORK_ERROR = 7, CANCELED = 13 }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;

    public GooglePlayConnectionResult(GP_ConnectionResultCode code) { this.code = code; }

    public bool IsSuccess => code == GP_ConnectionResultCode.SUCCESS;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public bool IsConnected;

    public void Connect()
    {
        // Answers at once, before Connect returns, whereas Google Play signs in asynchronously and
        // may fail.
        IsConnected = true;
        Console.WriteLine("[leaderboard] signed in to Google Play");
        ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult(GP_ConnectionResultCode.SUCCESS));
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

    public void SubmitScoreById(string leaderboardId, long score)
    {
        if (!SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            Console.WriteLine("[leaderboard] not signed in: score " + score + " not sent");
            return;
        }
        if (!Scores.TryGetValue(leaderboardId, out long best) || score > best) Scores[leaderboardId] = score;
        Console.WriteLine("[leaderboard] " + leaderboardId + ": score " + score + ", best " + Scores[leaderboardId]);
    }

    /// <summary>
    /// Prints the kept scores where Google Play would open its leaderboard screen.
    /// </summary>
    public void ShowLeaderBoardsUI() => Leaderboards.Print(Scores, null);
}

static class Leaderboards
{
    public static void Print(Dictionary<string, long> scores, string board)
    {
        int shown = 0;
        foreach (KeyValuePair<string, long> s in scores)
            if (board == null || s.Key == board)
            {
                Console.WriteLine("[leaderboard] " + s.Key + ": best " + s.Value);
                shown++;
            }
        if (shown == 0) Console.WriteLine("[leaderboard] " + (board ?? "boards") + ": no scores yet");
    }
}
