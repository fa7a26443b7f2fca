/*
 * Loader subclass that fetches assets synchronously through ResourcesLoader and stores the result
 * in the inherited asset field.
 */
namespace Nova
{
    /// <summary>
    /// Loads through ResourcesLoader, so it follows App's AssetsLoadType (Resources or bundles).
    /// </summary>
    public class AssetLoader : BaseLoader {

        public override UnityEngine.Object Load (long entityId, string name, bool isUnloadOnSwitchScene, params UnityEngine.Object[] objs) {
            base.Load (entityId, name, isUnloadOnSwitchScene, objs);
            asset = ResourcesLoader.LoadAsset<UnityEngine.Object> (name);
            return asset;
        }

        public override void LoadAsync (long entityId, string name, bool isUnloadOnSwitchScene, params UnityEngine.Object[] objs) {
            base.LoadAsync (entityId, name, isUnloadOnSwitchScene, objs);
            // Even the async entry loads synchronously and calls LoadFinish before returning, so
            // completion happens within the call.
            asset = ResourcesLoader.LoadAsset<UnityEngine.Object> (name);
            LoadFinish ();
        }
    }
}
