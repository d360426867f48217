// Stand-in for TalkingData's TalkingDataGA (the game analytics SDK's entry point): the session is kept in the
// process, nothing is sent.
public static class TalkingDataGA
{
    /// The app id and channel of the running session, null when none is running.
    public static string appId { get; private set; }
    public static string channelId { get; private set; }

    public static void OnStart(string appID, string channelId)
    {
        appId = appID;
        TalkingDataGA.channelId = channelId;
    }

    public static void OnEnd()
    {
        appId = null;
        channelId = null;
    }
}
