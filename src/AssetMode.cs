/// <summary>
/// アセット読込モード
/// </summary>
public enum AssetMode
{
    /// <summary>
    /// NONE sits at -1 so the first real mode starts at zero.
    /// </summary>
    NONE = -1,
    /// <summary>
    /// Resouceのみ
    /// </summary>
    ResourceOnly,
    /// <summary>
    /// 優先AssetBundle
    /// </summary>
    PriorityAssetBundle,
    /// <summary>
    /// AssetBundleのみ
    /// </summary>
    AssetBundleOnly,
    /// <summary>
    /// 優先Resource
    /// </summary>
    PriorityResources
}
