namespace ZalteTec.Player
{
    /// <summary>
    /// What a player reports: its MediaElement's state, media opened and media ended.
    /// </summary>
    public enum PlayEvent
    {
        Unknown,
        Opened,
        BeginPlay,
        Buffering,
        Play,
        Pause,
        PlayEnd,
        Stop,
    }
}
