/*
 * Declares callbacks for download completion and progress, a task-type enum whose zero value is
 * Invalid, and a factory interface that creates DownloadTask instances.
 */
namespace Nova.Net
{
    public delegate void DownloadFinishCallback(string name, DownloadStatus st);
	public delegate void DownloadProgressCallback(string name, float progress);
    public enum DownloadTaskType
    {
        Invalid = 0,
        HttpDownload = 1,
        WWWDownlad = 2,
    }

    public interface DownloadTaskFactory
    {
        DownloadTask CreateTask();
    }
}
