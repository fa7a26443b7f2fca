/*
 * Builds and caches folder paths under Unity's persistent data path, and cuts a full file path
 * down to the part that starts at its Assets folder. Each folder path is computed on first read
 * and reused after that.
 */
using System.IO;
using UnityEngine;

namespace Nova
{
    public class AppPath
    {
        private static string _AssetsResFolder = null;
        private static string _CacheResFolder = null;

        /// <summary>
        /// Reading both properties here fills both caches up front, so later reads skip
        /// Path.Combine.
        /// </summary>
        public static void OnInit()
        {
            _ = AssetsResFolder;
            _ = CacheResFolder;
        }

        public static string AssetsResFolder
        {
            get
            {
                if (!string.IsNullOrEmpty(_AssetsResFolder))
                    return _AssetsResFolder;
                _AssetsResFolder = Path.Combine(UnityEngine.Application.persistentDataPath, "res");
                return _AssetsResFolder;
            }
        }

        public static string CacheResFolder
        {
            get
            {
                if (!string.IsNullOrEmpty(_CacheResFolder))
                    return _CacheResFolder;
                // Differs from AssetsResFolder only by a trailing separator; for example, a data
                // path of /data gives /data/res/ here but /data/res there.
                _CacheResFolder = Path.Combine (UnityEngine.Application.persistentDataPath, "res/");
                return _CacheResFolder;
            }
        }

        public static string DataPathToAssetPath (string path) {
            if (Application.platform == RuntimePlatform.WindowsEditor) {
                // In the Windows editor the marker uses a backslash, so C:\proj\Assets\a.png
                // yields Assets\a.png. If the marker is absent, IndexOf returns -1 and Substring
                // throws.
                return path.Substring (path.IndexOf ("Assets\\"));
            }
            return path.Substring (path.IndexOf ("Assets/"));
        }

    }

}
