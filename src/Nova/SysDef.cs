/*
 * Holds static game settings: frame rate and frame time, socket and ping timeouts, server
 * endpoints, debug flags, and the names of the resource index and map files. OnInit applies the
 * target frame rate to Unity.
 */
using UnityEngine;

namespace Nova
{
    internal class SysDef
    {
        public static string version = "0.1.1.1.1";
        public const int TARGET_FPS = 30;
        /// <summary>
        /// Frame budget in milliseconds: 1000 / 30 ≈ 33.3.
        /// </summary>
        public const float TARGET_FRAME_TIME = 1000f / TARGET_FPS;
        public const int SOCK_SELECT_TIMEOUT = 30 * 1000;
        public const int SOCK_THREAD_TIMER = 30;
        public const int SOCK_CONNECT_TIMEOUT = 30 * 1000;
        /// <summary>
        /// A ping every 5000 ms against a 10000 ms timeout, so the timeout spans two ping
        /// intervals.
        /// </summary>
        public const long PING_INTERVAL_MS = 5 * 1000;
        public const long PING_TIME_OUT_MS = 10 * 1000;
        public const string RES_SERVER_URL = "10.64.4.51";
        public const string SERVER_GATEWAY = "/index/server/public/gateway.php";
        public const string HTTP_SERVER_URL = "http://203.0.113.10";
        public const string HTTP_USER_SERVER_URL = "http://192.168.12.58:8020/";
        /// <summary>
        /// isDebug and showSysInfo are static fields, not constants, so they can be switched at
        /// runtime.
        /// </summary>
        public static bool isDebug = true;
        public static bool showSysInfo = true;
        public static string SOCK_CHAT_SERVER_IP = "203.0.113.10";
        public static string SOCK_SERVER_IP = "10.0.60.225";
        /// <summary>
        /// Socket addresses and ports are mutable statics, unlike the const HTTP endpoints, so they
        /// can be changed at runtime.
        /// </summary>
        public static int SOCK_SERVER_PORT = 8889;
        public static string SOCK_GAMEWAY_IP = "192.168.1.104";
        public static int SOCK_GATEWAY_PORT = 16688;
        /// <summary>
        /// Local and remote checksum files share the same name.
        /// </summary>
        public static string LOCAL_CHECKSUM_FILE = "checksum";
        public static string REMOTE_CHECKSUM_FILE = "checksum";
        public static string BUNDLE_INDEX_FILE = "bundle_map.txt_idx";            // 格式: bundleIndexId bundleName  还不用
        public static string BUNDLE_DEP_FILE = "bundle_dep.txt_idx";          //格式: bundleIndexId num [childId...]
        public static string GAME_CONF_BUNDLE = "game_conf.bundle";      // 灵石数量 体力上限之类的
        public static string CONFIG_INDEX_FILE = "index.txt";            // 配置目录 stCfg2 和 stConfig 下的配置表文件列表
        public static string PCK_INDEX_FILE = "pck.txt";                 //格式:  网络配置id  pckType id pck在所属表的index 

        public static string ASSET_MAP_FILE = "asset_map.txt";           //格式为: 完整资源path assetType assetIndexId assetResId bundlename
        public static string BUNDLE_MAP_FILE = "bundle_map.txt";           // 格式为: bundleName md5  =>替换为 bundlename
        public static string BUNDLE_MET_FILE = "bundle_met.txt";         //格式为: resid count idx1 idx2 idx3 .. idxN
        public static string BUNDLE_ANIM_FILE = "bundle_anim.txt";       //格式为: animPath res_id
        public static string BUNDLE_ATLASE_FILE = "atlas_met.txt";       //格式为: atlasResId  bundlename

        public static string RES_VERSION_FILE = "res_version.txt";     // 资源版本号

        /// <summary>
        /// The frame cap takes effect only once this is called.
        /// </summary>
        public static void OnInit()
        {
            UnityEngine.Application.targetFrameRate = TARGET_FPS;
        }
        public static void InitResPath()
        {
        }
    }
}
