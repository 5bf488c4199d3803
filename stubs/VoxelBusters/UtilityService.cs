// Stand-in for VoxelBusters Cross Platform Native Plugins' utility feature (NPBinding.Utility).
// Not named Utility: the game's own Saga.Utility would clash with it in files that import both
// namespaces.
namespace VoxelBusters.NativePlugins
{
	public class UtilityService
	{
		public string GetBundleIdentifier()
		{
			return UnityEngine.Application.identifier;
		}
	}
}
