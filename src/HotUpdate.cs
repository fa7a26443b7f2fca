/*
 * Decides at startup whether to refresh the downloaded asset bundles, then loads them and opens
 * the splash scene. Packager scans the persistent data folder and hashes its files. HotUpdate
 * writes those hashes into a local version file, fetches the server's version file, and compares
 * the two lists by path and MD5 to pick files to download and delete. Downloads run as queued
 * coroutines with at most MaxDownloadTaskCount active at once; each one that finishes starts the
 * next, and the last chain to end triggers HotUpdateCompleted. Version files hold a "ver:" header
 * line followed by "folder/name|md5|size" lines separated by CRLF.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class Packager
{
    public static readonly string AssetsFilePath = "Assets/AssetBundles";
    public static string hotUpdateDownloadPath
    {
        get { return Application.persistentDataPath; }
    }
    /// <summary>
    /// Built once, when the class is first used, from the persistent data path. The local listing
    /// and the downloaded server list are both saved here.
    /// </summary>
    public static readonly string gameDataVerFiles = hotUpdateDownloadPath + "/versionfile.txt";
    public static readonly string AtlasPath = "atlas/";
    public static readonly string AudioPath = "audio/";
    public static readonly string DataPath = "data/";
    public static readonly string MaterialPath = "material/";
    public static readonly string PrefabPath = "prefab/";

    /// <summary>
    /// Shared by every scan. StartRecursive clears both lists, and GetFiles and GetPaths hand back
    /// these same list objects, so a later scan changes what earlier callers hold.
    /// </summary>
    static List<string> files = new List<string>();
    static List<string> paths = new List<string>();

    public static List<string> GetFiles()
    {
        return files;
    }

    public static List<string> GetPaths() { return paths; }

    public static void StartRecursive(string path)
    {
        files.Clear();
        paths.Clear();
        Recursive(path);
    }

    /// <summary>
    /// Walks depth-first, adding the kept files of a folder before descending into its subfolders;
    /// each subfolder goes into paths whether or not it holds kept files.
    /// </summary>
    static void Recursive(string path)
    {
        string[] names = Directory.GetFiles(path);
        string[] dirs = Directory.GetDirectories(path);
        foreach (string filename in names)
        {
            if (Path.GetExtension(filename).Equals(".meta"))
                continue;
            // Empty files are logged and left out of the listing, so they never get a hash entry.
            if (new FileInfo(filename).Length == 0)
            {
                Debug.LogError(filename + "文件大小为0");
                continue;
            }

            bool isExtraAsset = false;
            for (int i = 0; i < ExtraAssetsFolder.Length; i++)
            {
                if (filename.Contains(ExtraAssetsFolder[i]))
                {
                    isExtraAsset = true;
                    break;
                }
            }

            // The test is a substring match on the whole path, so a file counts if "bundles"
            // appears in any folder name or in the file name itself.
            if (filename.Contains("bundles") || isExtraAsset)
            {
                files.Add(filename.Replace('\\', '/'));
            }
        }

        foreach (string dir in dirs)
        {
            paths.Add(dir.Replace('\\', '/'));
            Recursive(dir);
        }
    }

    public static void CopyFile(string f, string newpath)
    {
        if (!Directory.Exists(newpath))
            Directory.CreateDirectory(newpath);

        string newfilename = Path.GetFileName(f);
        string newfile = newpath + "/" + newfilename;
        File.Copy(f, newfile, true);
    }

    //计算文件的MD5值
    public static string GetMD5file(string file)
    {
        // Returns the digest as 32 lowercase hex characters, two per byte via "x2", which is the
        // form of the hashes in the server's version file. Any failure is rethrown with the
        // original message kept.
        try
        {
            FileStream fs = new FileStream(file, FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }
    //加载所有bundle
    public static void LoadAllAssetBundle()
    {
        Debug.LogError("---------加载Bundles开始");
        // Only ".unity3d" files directly inside the bundles folder are loaded, each under its file
        // name without extension; for example "bundles/prefab.unity3d" becomes key "prefab".
        var files = Directory.GetFiles(hotUpdateDownloadPath + "/bundles");
        foreach (var f in files)
        {
            if (Path.GetExtension(f).Equals(".unity3d"))
            {
                string key = Path.GetFileNameWithoutExtension(f);
                AssetBundle ab = AssetBundle.LoadFromFile(f);
                if (ab)
                {
                    ResourcesLoader.AddAssetBundles(key, ab);
                }
            }
        }
        Debug.LogError("---------加载Bundles完成");
    }

    //移除缓存的数据
    public static void DeleteGameData()
    {
        // With the version file gone, the next InitLocalVersionFile starts again from version
        // "0.00".
        File.Delete(gameDataVerFiles);
    }
    /// <summary>
    /// Both arrays are empty, so Recursive keeps only the paths that contain "bundles".
    /// </summary>
    public static readonly string[] ExtraAssetsFolder = new string[] { };
    public static readonly string[] ExtraAssetsExtension = new string[] { };
}



public class HotUpdate : SingletonMonoBehaviour<HotUpdate>
{
    //使用资源时就把管线数量调大一些  
    public int MaxDownloadTaskCount = 5;//默认5

    /// <summary>
    /// Base for the server version file and for every asset; each is fetched as this URL plus "/"
    /// plus its listed path.
    /// </summary>
    public string hotUpdateUrl = "https://cdn.example/cards/HotUpdate";
    /// <summary>
    /// 是否完成
    /// </summary>
    public Action OnHotUpdateCompleted;

    //网上的文件
    Dictionary<string, string> webFiles = new Dictionary<string, string>();
    //本地的文件
    Dictionary<string, string> localFiles = new Dictionary<string, string>();
    //需要更新的文件
    List<string> requaireUpdateFiles = new List<string>();
    /// <summary>
    /// Sizes from the server list, keyed like webFiles. Summing them over the files to update gives
    /// requaireDownloadSize.
    /// </summary>
    Dictionary<string, long> webFileSizes = new Dictionary<string, long>();
    /// <summary>
    /// Holds local entries that are absent from the server list; DeleteFile acts on them once the
    /// downloads end.
    /// </summary>
    List<string> requaireDeleteFiles = new List<string>();
    /// <summary>
    /// Expected bytes for the files to update, not counting the version file. currentDownloadSize
    /// counts the bytes actually written.
    /// </summary>
    long requaireDownloadSize;
    long currentDownloadSize;
    /// <summary>
    /// Download coroutines in queue order. A coroutine's position here equals the index passed to
    /// DownloadFile, which is also its slot in addProgressArray.
    /// </summary>
    List<IEnumerator> allDownloadRequest = new List<IEnumerator>();
    /// <summary>
    /// Counts queued downloads, one for each Download call, not bytes.
    /// </summary>
    [HideInInspector]
    public float totalProgress;
    /// <summary>
    /// Progress of each download from 0 to 1. A slot is set to 1 when its download ends, whether it
    /// succeeded or not.
    /// </summary>
    [HideInInspector]
    public float[] addProgressArray;

    /// <summary>
    /// Position of the last started coroutine in allDownloadRequest. downloadCompletedCount counts
    /// the download chains that found nothing left to start.
    /// </summary>
    int downloadIndex;
    int downloadCompletedCount;

    private void Start()
    {
        // Assigned before CheckUpdateFile because that call can invoke the handler straight away;
        // it replaces any handler set earlier.
        OnHotUpdateCompleted = () =>
        {
            Packager.LoadAllAssetBundle();
            SceneManager.LoadScene("scene_splash");
        };
        CheckUpdateFile();
    }

    public void CheckUpdateFile()
    {
        // Three outcomes. Asset bundle mode without the "DataInit" key runs the full check. With
        // the key present, the bundles on disk load without contacting the server. Resources mode
        // opens the splash scene and loads no bundles.
        if (ResourcesLoader.AssetsLoadType==AssetsLoadType.AssetBundle)
        {
            if (!ES3.KeyExists("DataInit"))
            {
                InitLocalVersionFile();
            }
            else//安装直接加载热更新资源
            {                
                OnHotUpdateCompleted?.Invoke();
            }
        }
        else//resources模式直接加载
        {
            SceneManager.LoadScene("scene_splash");
        }
    }
    void InitLocalVersionFile()
    {
        Debug.LogError("初始化本地文件md5值");
        if (!Directory.Exists(Packager.hotUpdateDownloadPath))
        {
            Directory.CreateDirectory(Packager.hotUpdateDownloadPath);
        }
        // Keeps the version from an existing file by cutting off the four-character "ver:" prefix,
        // so "ver:1.02" keeps "1.02". A missing or empty file gives "0.00".
        string gameDataVer = "0.00";
        if (File.Exists(Packager.gameDataVerFiles))
        {
            string[] files = File.ReadAllLines(Packager.gameDataVerFiles);
            if (files.Length > 0)
            {
                gameDataVer = files[0].Substring(4);
            }
        }
        // File.CreateText truncates the old file, so the listing below replaces the previous one
        // rather than adding to it.
        StreamWriter sw = File.CreateText(Packager.gameDataVerFiles);
        sw.NewLine = "\r\n";
        sw.WriteLine("ver:" + gameDataVer);

        Packager.StartRecursive(Packager.hotUpdateDownloadPath);
        List<string> localAssetFiles = Packager.GetFiles();
        for (int i = 0; i < localAssetFiles.Count; i++)
        {
            string fileName = Path.GetFileNameWithoutExtension(localAssetFiles[i]);
            string extension = Path.GetExtension(localAssetFiles[i]);
            if (fileName.Equals("StreamingAssets")) continue;
            if (extension.Equals(".meta")) continue;
            long size = new FileInfo(localAssetFiles[i]).Length;
            string parentPath = Directory.GetParent(localAssetFiles[i]).ToString();
            // Only the file's immediate folder is kept: ".../bundles/ui.unity3d" is written as
            // "bundles/ui.unity3d", the same relative form that server entries use when they are
            // joined to the download path.
            string[] parentParts = parentPath.Split('\\', '/');
            string folder = parentParts[parentParts.Length - 1];

            WriteFile(sw, folder + "/" + fileName + extension, localAssetFiles[i], size);
        }
        // The writer is closed before the check coroutine starts, because that coroutine reads
        // this file back as the local list.
        sw.Close();
        StartCoroutine(CheckRequaireUpdateFile());
    }

    private void WriteFile(StreamWriter streamWriter, string file, string fileName, long size)
    {
        // Files that disappeared since the scan are skipped silently; each kept line has the form
        // "path|md5|size".
        if (!File.Exists(fileName)) return;
        string md5s = Packager.GetMD5file(fileName);
        streamWriter.WriteLine(file + "|" + md5s + "|" + size);
    }

    IEnumerator CheckRequaireUpdateFile()
    {
        //下载最新的versionfile
        Debug.LogError("开始检查需要下载的文件");
        UnityWebRequest request = UnityWebRequest.Get( new Uri(hotUpdateUrl + "/versionfile.txt"));
        yield return request.SendWebRequest();

        // Without the server's list nothing is updated or deleted: the game goes on with the files it has.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.LogError("js----" + request.error);
            request.Dispose();
            HotUpdateCompleted();
            yield break;
        }

        // The CRLF breaks become commas and the text is split on them. The loop skips piece 0, the
        // "ver:" header, and the last piece, the one after the final CRLF. Each entry needs three
        // '|' fields, and a repeated path makes Dictionary.Add throw, which ends the check.
        string[] lines = request.downloadHandler.text.Replace("\r\n", ",").Split(',');
        request.Dispose();

        for (int i = 1; i < lines.Length; i++)
        {
            if (i == lines.Length - 1) break;
            string[] file = lines[i].Split('|');
            webFiles.Add(file[0], file[1]);
            webFileSizes.Add(file[0], long.Parse(file[2]));
        }

        //文件可能未被创建
        if (File.Exists(Packager.gameDataVerFiles))
        {
            // Reads back the listing written by InitLocalVersionFile, so the local hashes describe
            // the files now on disk; only the path and the hash are kept.
            request = UnityWebRequest.Get(new Uri(Packager.gameDataVerFiles));
            yield return request.SendWebRequest();

            if (request.isNetworkError)
            {
                Debug.LogError("js----" + request.error);
            }
            lines = request.downloadHandler.text.Replace("\r\n", ",").Split(',');
            for (int i = 1; i < lines.Length; i++)
            {
                if (i == lines.Length - 1) break;
                string[] file = lines[i].Split('|');
                localFiles.Add(file[0], file[1]);
            }
            request.Dispose();
        }

        // Example: server {a:1, b:2} and local {a:1, b:3, c:4} give updates [b] and deletions [c].
        // A path missing from the local list is always downloaded.
        foreach (var item in webFiles)
        {
            if (localFiles.ContainsKey(item.Key))
            {
                if (localFiles[item.Key] != item.Value)
                    requaireUpdateFiles.Add(item.Key);
            }
            else
            {
                requaireUpdateFiles.Add(item.Key);
            }
        }

        foreach (var item in localFiles)
        {
            if (!webFiles.ContainsKey(item.Key))
            {
                requaireDeleteFiles.Add(item.Key);
            }
        }
        foreach (var item in requaireUpdateFiles)
        {
            requaireDownloadSize += webFileSizes[item];
        }

        // When nothing needs downloading, completion runs at once and still deletes the files the
        // server no longer lists.
        if (requaireUpdateFiles.Count > 0)
        {
            Download();
        }
        else
        {
            HotUpdateCompleted();
        }
    }
    public void DeleteFile()
    {
        // Only ".json", ".unity3d" and ".manifest" entries are removed, and only when the joined
        // path stays inside the download folder. Every entry is logged, whether or not it was
        // deleted.
        foreach (var item in requaireDeleteFiles)
        {
            string extension = Path.GetExtension(item);
            if (extension.Equals(".json"))
            {
                string target = Packager.hotUpdateDownloadPath + "/" + item;
                if (IsUnderDownloadPath(target))
                    File.Delete(target);
            }
            if (extension.Equals(".unity3d") || extension.Equals(".manifest"))
            {
                string target = Packager.hotUpdateDownloadPath + "/" + item;
                if (IsUnderDownloadPath(target))
                    File.Delete(target);
            }
            Debug.LogWarning("删除" + item);
        }
    }


    public void Download()
    {
        Debug.LogError("开始下载");
        // Queued in a fixed order: index 0 is the server version file, saved over the local one,
        // and each file to update takes the next index. Skipped paths don't use up an index, so
        // indices stay equal to positions in allDownloadRequest.
        totalProgress = 0;
        downloadIndex = 0;
        //先下载热更新版本文件
        Download(0, Packager.hotUpdateDownloadPath + "/versionfile.txt", hotUpdateUrl + "/versionfile.txt");

        //再是各个资源的下载
        foreach (var item in requaireUpdateFiles)
        {
            string savePath = Packager.hotUpdateDownloadPath + "/" + item;
            if (!IsUnderDownloadPath(savePath))
            {
                Debug.LogWarning("跳过" + item);
                continue;
            }
            downloadIndex++;
            Download(downloadIndex, savePath, hotUpdateUrl+"/" + item);
        }
        // Sized after all coroutines are queued and before any of them starts, because
        // DownloadFile writes its slot from its first step.
        addProgressArray = new float[allDownloadRequest.Count];

        downloadIndex = 0;
        for (int i = 0; i < MaxDownloadTaskCount; i++)
        {
            if (i >= allDownloadRequest.Count) break;
            StartCoroutine(allDownloadRequest[i]);
        }
        // Example: with 8 queued and 5 slots, coroutines 0 to 4 start and downloadIndex is left at
        // 4. With 3 queued, all three start and it is left at 2.
        downloadIndex = Mathf.Min(MaxDownloadTaskCount, allDownloadRequest.Count) - 1;
    }
    private static bool IsUnderDownloadPath(string path)
    {
        // Both paths are made absolute, so ".." segments are resolved. The trailing separator
        // stops a sibling such as ".../filesX" from matching a root of ".../files". The comparison
        // is ordinal and case-sensitive.
        string root = Path.GetFullPath(Packager.hotUpdateDownloadPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(root, StringComparison.Ordinal);
    }

    public void Download(int index, string savePath, string downloadPath)
    {
        IEnumerator item = DownloadFile(index, savePath, downloadPath);
        // Only builds the coroutine. It runs when Download() or a finishing DownloadFile starts
        // it.
        totalProgress += 1;
        allDownloadRequest.Add(item);
    }

    IEnumerator DownloadFile(int index, string savePath, string downloadPath)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get(new Uri(downloadPath));
        webRequest.timeout = 30;
        webRequest.SendWebRequest();
        // Progress is polled every 0.02 seconds rather than every frame.
        while (!webRequest.isDone)
        {
            addProgressArray[index] = webRequest.downloadProgress;
            yield return new WaitForSeconds(0.02f);
        }

        // A failed request writes nothing and its size isn't counted, but it still frees its slot
        // below, just as a success does.
        if (!webRequest.isNetworkError && !webRequest.isHttpError)
        {
            Byte[] results = webRequest.downloadHandler.data;
            string dir = Path.GetDirectoryName(savePath);
            if (!Directory.Exists(dir))//没有该目录创建目录
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllBytes(savePath, results);
            // index 0 is the version file, which the total size leaves out
            if (index > 0) currentDownloadSize += results.Length;
        }
        webRequest.Dispose();
        addProgressArray[index] = 1;
        // Example with 8 queued and 5 slots: each download that finishes starts the next one until
        // downloadIndex passes 7. After that, every chain that ends adds one to
        // downloadCompletedCount, and the fifth one triggers completion after a 0.2 second wait.
        if (downloadIndex < allDownloadRequest.Count)
        {
            yield return new WaitForSeconds(0.02f);
            downloadIndex += 1;
            if (downloadIndex < allDownloadRequest.Count)
                StartCoroutine(allDownloadRequest[downloadIndex]);
            else
            {
                downloadCompletedCount++;
                if (downloadCompletedCount >= Mathf.Min(MaxDownloadTaskCount, allDownloadRequest.Count))
                {
                    yield return new WaitForSeconds(0.2f);
                    HotUpdateCompleted();
                }
            }
        }
        else
        {
            downloadCompletedCount++;
            if (downloadCompletedCount >= Mathf.Min(MaxDownloadTaskCount, allDownloadRequest.Count))
            {
                yield return new WaitForSeconds(0.2f);
                HotUpdateCompleted();
            }
        }
    }
    public void HotUpdateCompleted()
    {
        
        // Stale files are deleted before the handler runs, so bundles the server dropped are gone
        // before LoadAllAssetBundle reads the folder.
        DeleteFile();
        OnHotUpdateCompleted?.Invoke();
        Debug.Log("热更新资源加载完毕");
    }

    IEnumerator MoveGameResourceToAndroidDataPath()
    {
        Debug.LogError("android首次运行时把streamingasset下的文件移动到persistent中");
        // Acts only when persistent data has no version file yet. It copies that file, and each
        // listed entry containing ".unity3d", from streaming assets into persistent "bundles", one
        // request at a time, then completes the update.
        string filePath = Application.streamingAssetsPath + "/versionfile.txt";
        string targetPath = Application.persistentDataPath + "/versionfile.txt";
        if (!File.Exists(targetPath))
        {
            UnityWebRequest request = UnityWebRequest.Get(new Uri(filePath));
            yield return request.SendWebRequest();
            if (!request.isHttpError && !request.isNetworkError)
            {
                File.WriteAllBytes(targetPath, request.downloadHandler.data);
            }

            if (!Directory.Exists(Application.persistentDataPath + "/bundles"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/bundles");
            }

            string fileStr = request.downloadHandler.text.Replace("\r\n", ",");
            request.Dispose();
            string[] allFiles = fileStr.Split(',');
            for (int i = 1; i < allFiles.Length; i++)
            {
                // The loop starts at 1 to skip the header line; the first '|' field of each entry
                // names the file.
                string requaireCopyFile = allFiles[i].Split('|')[0];
                if (requaireCopyFile.Contains(".unity3d"))
                {
                    request = UnityWebRequest.Get(new Uri(Application.streamingAssetsPath + "/bundles/" + requaireCopyFile));
                    yield return request.SendWebRequest();
                    if (!request.isHttpError && !request.isNetworkError)
                    {
                        File.WriteAllBytes(Application.persistentDataPath + "/bundles/" + requaireCopyFile, request.downloadHandler.data);
                    }
                    request.Dispose();
                }
            }
        }
        HotUpdateCompleted();
    }

    /// <summary>
    /// 获得的字符串是k or m
    /// </summary>
    public string GetTotalSize()
    {
        // Bytes are turned into KB first and switch to MB only above 1000 KB. For example, 512,000
        // bytes gives "500.0k", and 1,034,240 bytes (1010 KB) gives "1.0m".
        float size = requaireDownloadSize / 1024.0f;
        if (size > 1000.0f)
        {
            size /= 1024.0f;
            return size.ToString("0.0") + "m";
        }
        else
            return size.ToString("0.0") + "k";
    }
    /// <summary>
    /// 获得的字符串是k or m
    /// </summary>
    public string GetCurSize()
    {
        // Uses the same units and threshold as GetTotalSize on the bytes written so far, which
        // leave out the version file.
        float size = currentDownloadSize / 1024.0f;
        if (size > 1000.0f)
        {
            size /= 1024.0f;
            return size.ToString("0.0") + "m";
        }
        else
            return size.ToString("0.0") + "k";
    }
}
