/*
 * Hands out numbered loaders for named assets, keeps them in a table by id, and releases them one
 * at a time or all together; a percent tracker for scene loading sits alongside. Each load call
 * creates a fresh loader through GetLoader, which takes the next id from a static counter and
 * registers it. Clear resets the counter to 1. A synchronous load that returns null releases its
 * loader at once, while async loaders stay registered until ReleaseLoader or Clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nova
{
    public class LoadingPercentMgr
    {
        private int _totalCount;
        public int totalCount
        {
            get { return _totalCount; }
            set
            {
                // A nonzero count sets the step per call to 1/count and re-arms the initial-scene
                // flag; a zero count keeps the previous step.
                _totalCount = value;
                if (_totalCount != 0)
                {
                    perEntityPercent = 1.0f / _totalCount;
                    IsInitScene = true;
                }
            }
        }

        private float perEntityPercent;
        private int index;
        
        public bool IsInitScene = true;

        /// <summary>
        /// Each call advances one step. With totalCount 4, successive calls return 0.25, 0.5, 0.75
        /// and 1.0, and the fourth call wraps index back to 0 and clears IsInitScene.
        /// </summary>
        public float GetPercent()
        {
            index++;
            float percent = perEntityPercent * index;

            if (index >= _totalCount)
            {
                index = 0;
                IsInitScene = false;
            }

            // Near completion, the scene object named StartCameraPathInfo is looked up once and
            // kept.
            if (percent >= 0.999f && _cameraPathGO == null)
            {
                this._cameraPathGO = GameObject.Find("StartCameraPathInfo");
            }
            return percent;
        }

        private GameObject _cameraPathGO;

        private void OnFingerTapCallback(int fingerIndex, Vector2 fingerPos, int tapCount)
        {
            if (tapCount == 2)
            {
                StopCameraPath();
            }
        }

        void StopCameraPath()
        {
        }

        void StoppedEvent()
        {
        }

        void FinishedEvent()
        {

        }
    }

    public struct LoadData {

        public LoadData (int loaderId, Object assets) {
            this.loaderId = loaderId;
            this.assets = assets;
        }
        public int loaderId;
        public Object assets;
    }

    public class BundleLoadManager : Singleton<BundleLoadManager> {
        public static int index = 1;
        public Dictionary<string, string> m_AssetLocalMap = new Dictionary<string, string>();
        public Dictionary<int, BaseLoader> _loaders = new Dictionary<int, BaseLoader>();

        public Dictionary<Object, int> _SpawnSyncGoDict = new Dictionary<Object, int>();
        /// <summary>
        /// 异步加载
        /// </summary>
        public int LoadAsync (long entityId, string name, System.Action<BaseLoaderCallbackParam> lFinish, bool isUnloadOnSwitchScene = true) {
            // The caller's callback is attached before the load starts; the returned id is the
            // handle for ReleaseLoader.
            AssetLoader loader = GetLoader (name, lFinish);
            loader.LoadAsync (entityId, name, isUnloadOnSwitchScene);
            return loader.loaderId;
        }

        public int LoadAsync (string name, System.Action<BaseLoaderCallbackParam> lFinish,
            bool isUnloadOnSwitchScene = true) {
            AssetLoader loader = GetLoader (name, lFinish);
            // Without a caller-supplied entity id, a new one is taken from EntityManager.
            loader.LoadAsync (EntityManager.Get ().CreateID (), name, isUnloadOnSwitchScene);
            return loader.loaderId;
        }

        /// <summary>
        /// 同步加载
        /// </summary>
        public LoadData Load (int entityId, string name, bool isUnloadOnSwitchScene = true) {
            AssetLoader loader = GetLoader (name, null);
            var o = loader.Load (entityId, name, isUnloadOnSwitchScene);
            // This keeps a failed load from leaving an empty loader registered; the returned
            // LoadData still carries the released id, with a null asset.
            if (o == null) {
                ReleaseLoader (loader.loaderId);
            }
            return new LoadData (loader.loaderId, o);
        }

        public LoadData Load (
            string name, bool isUnloadOnSwitchScene = true) {
            AssetLoader loader = GetLoader (name, null);
            var o = loader.Load (EntityManager.Get ().CreateID (), name, isUnloadOnSwitchScene);
            if (o == null) {
                ReleaseLoader (loader.loaderId);
            }
            return new LoadData (loader.loaderId, o);
        }

        AssetLoader GetLoader (string name, System.Action<BaseLoaderCallbackParam> callback) {
            AssetLoader loader = new AssetLoader ();

            loader.LoadFinishCallback = callback;
            // The counter is post-incremented, so the first loader after startup or Clear gets id
            // 1 and the next gets 2.
            loader.loaderId = index++;
            _loaders.Add (loader.loaderId, loader);
            return loader;
        }

        public void ReleaseLoader (int loaderId) {
            // In Resources mode a loader is released only if a spawned object in _SpawnSyncGoDict
            // maps to its id; other modes release any registered loader.
            switch (App.Get ().AssetsLoadType) {
                case AssetsLoadType.Resources:
                    {

                        KeyValuePair<Object, int> entry = new KeyValuePair<UnityEngine.Object, int> ();
                        // A linear scan that stops at the first object mapped to this loader id.
                        foreach (var item in _SpawnSyncGoDict) {
                            if (item.Value == loaderId) {
                                entry = item;
                                break;
                            }
                        }
                        // A default entry has Value 0 and ids start at 1, so 0 means no match was
                        // found.
                        if (entry.Value != 0 && entry.Value == loaderId) {
                            _SpawnSyncGoDict.Remove (entry.Key);
                            Object asset = entry.Key;

                            // Same mesh and texture exception as in BaseLoader.Release.
                            if (asset is UnityEngine.Mesh || asset is UnityEngine.Texture) {
                                //nothing need todo
                            } else {
                                UnityEngine.Object.Destroy (asset);
                            }

                            _loaders[loaderId].Release ();
                            _loaders.Remove (loaderId);
                        }
                        break;
                    }
                case AssetsLoadType.AssetBundle:
                default:
                    if (_loaders.ContainsKey (loaderId)) {
                        _loaders[loaderId].Release ();
                        _loaders.Remove (loaderId);
                    }
                    break;
            }
        }

        public void Clear () {
            m_AssetLocalMap.Clear ();
            _SpawnSyncGoDict.Clear ();
            // Every loader is released before the table is emptied, and numbering restarts at 1.
            foreach (var item in _loaders.Values) {
                item.Release ();
            }
            _loaders.Clear ();
            index = 1;
        }
    }
}
