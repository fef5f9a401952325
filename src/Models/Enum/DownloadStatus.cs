namespace ZalteTec.Models.Enum
{
    /// <summary>
    /// State of a download task; Ready (queued) is the default, so a task read back from disk is
    /// kept.
    /// </summary>
    public enum DownloadStatus
    {
        Ready,
        Start,
        Pause,
        Stop,
        Completed,
        Failed,
    }
}
