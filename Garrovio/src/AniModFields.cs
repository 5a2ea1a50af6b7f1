// The field halves of the hit-effect sprite-sheet animators: the tile counts of the sheet, its frame rate,
// and the time the effect has played.

public partial class HitDustCLoudBigAniMod
{
	public int uvAnimationTileX;
	public int uvAnimationTileY;
	public float framesPerSecond;
	public float frameTimer;
}

public partial class HitDustCLoudGroundAniMod
{
	public int uvAnimationTileX;
	public int uvAnimationTileY;
	public float framesPerSecond;
	public float frameTimer;
}

public partial class HitDustCLoudSmallMod
{
	public int uvAnimationTileX;
	public int uvAnimationTileY;
	public float framesPerSecond;
	public float frameTimer;
}

public partial class HitShockWaveBigAniMod
{
	public int uvAnimationTileX;
	public int uvAnimationTileY;
	public float framesPerSecond;
	public float frameTimer;
}

public partial class HitShockWaveSmallMod
{
	public int uvAnimationTileX;
	public int uvAnimationTileY;
	public float framesPerSecond;
	public float frameTimer;
}

public partial class HitSparkSmallAniMod
{
	public int uvAnimationTileX;
	public int uvAnimationTileY;
	public float framesPerSecond;
	public float frameTimer;
}
