namespace Nova.Net
{
    /// <summary>
    /// Result handed to DownloadFinishCallback.
    /// </summary>
    public enum DownloadStatus
    {
        None = 0,
        Downloading = 1,
        Succeeded = 2,
        Failed = 3,
    }
}
