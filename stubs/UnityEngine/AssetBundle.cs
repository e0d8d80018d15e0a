// Stand-in for UnityEngine.AssetBundle: the engine's packed asset format cannot be read here, so a bundle holds no assets.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public string[] GetAllAssetNames ()
		{
			return new string[0];
		}

		public Object LoadAsset (string name)
		{
			return null;
		}
	}
}
