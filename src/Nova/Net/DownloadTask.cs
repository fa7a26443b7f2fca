namespace Nova.Net
{
    /// <summary>
    /// A download job made by a DownloadTaskFactory.
    /// </summary>
    public interface DownloadTask
    {
    }
}
