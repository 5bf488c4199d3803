/// <summary>
/// How a bundle's asset is read: as one asset, as a sprite, as a sprite sheet's sub-sprites, or
/// not at all (a bundle that only holds dependencies of others).
/// </summary>
public enum AssetType
{
	COMMON,
	SPRITE,
	SPRITESHEET,
	DEPENDECIES,
}
