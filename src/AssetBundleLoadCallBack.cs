/// <summary>
/// Called when an asset bundle has been loaded into its factory's cache, or has failed to.
/// </summary>
public delegate void AssetBundleLoadCallBack(int id, GameUtility.AssetBundleType type);
