/*
 * Bundles an entity id, a loader id, a UnityEngine.Object asset and a name as one struct.
 */
using UnityEngine;
namespace Nova
{
	public struct BaseLoaderCallbackParam
	{
		public long entityId;
		public int loaderId;
		public Object asset;
		public string name;
	}
}
