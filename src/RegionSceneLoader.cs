/// <summary>
/// Each master region's content is its own scene, named after the region.
/// </summary>
public static class RegionSceneLoader
{
    public static string SceneFromMasterRegion(DreadMasterRegions region)
    {
        return region.ToString();
    }
}
