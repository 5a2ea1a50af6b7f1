using UnityEngine;

[System.Serializable]
public partial class HitShockWaveBigAniMod : MonoBehaviour
{
	public HitShockWaveBigAniMod () {
		uvAnimationTileX = 24;
		uvAnimationTileY = 1;
		framesPerSecond = 10.0f;
	}
	
	public virtual void Update ()
	{
		
		// Calculate index
		frameTimer += Time.deltaTime;
		int index = (int)(frameTimer * framesPerSecond);
		index %= uvAnimationTileX * uvAnimationTileY;
		
		
		// Calculate scale and offset
		var size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		var split = index % uvAnimationTileX;
		var v = index / uvAnimationTileX;
		var offset = new Vector2(split * size.x, 1.0f - size.y - v * size.y);
		
		
		// Assign them
		
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
		GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
	}
}
