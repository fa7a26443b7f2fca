/*
 * Base for asset loaders: a load call records the entity id, name and scene-switch flag. When a
 * load finishes, the loader builds a callback parameter from that state and passes it to the
 * registered callback. With no callback set, finishing releases the loader instead. Release
 * destroys the held asset unless it is a mesh or a texture.
 */
namespace Nova
{
    public class BaseLoader {
        protected bool _isUnloadOnSwitchScene;
        protected string name;
        protected long _entityId;
        public int loaderId;
        public UnityEngine.Object asset { get; protected set; }
        public System.Action<BaseLoaderCallbackParam> LoadFinishCallback;

        public virtual void Release () {
            LoadFinishCallback = null;
            if (asset != null) {
                // Meshes and textures are only dropped from this loader, not destroyed.
                if (asset is UnityEngine.Mesh || asset is UnityEngine.Texture) {
                    //nothing need todo
                } else {
                    UnityEngine.Object.Destroy (asset);
                }
                asset = null;
            }
        }

        public virtual void LoadAsync (long entityId, string name, bool isUnloadOnSwitchScene, params UnityEngine.Object[] objs) {
            _isUnloadOnSwitchScene = isUnloadOnSwitchScene;
            this.name = name;
            _entityId = entityId;
        }

        public virtual UnityEngine.Object Load (long entityId, string name, bool isUnloadOnSwitchScene, params UnityEngine.Object[] objs) {
            _isUnloadOnSwitchScene = isUnloadOnSwitchScene;
            this.name = name;
            _entityId = entityId;
            return null;
        }

        public virtual BaseLoaderCallbackParam CreateCallbackParam () {
            var cb = new BaseLoaderCallbackParam ();
            // Only one of the two is copied: the asset when there is one, otherwise the entity id,
            // so a receiver can still tell which entity the load was for.
            if (asset != null) {
                cb.asset = asset;
            } else {
                cb.entityId = _entityId;
            }
            cb.loaderId = loaderId;
            cb.name = name;
            return cb;
        }

        protected virtual void LoadFinish () {
            var cb = CreateCallbackParam ();
            if (LoadFinishCallback != null) {
                LoadFinishCallback (cb);
            } else {
                // Nothing will take the result, so the asset is released at once.
                Release ();
            }
        }
    }
}
