/*
 * Animates a single-row, 24-tile sheet on the renderer's main texture at 10 frames per second and
 * removes the parent object once the wrapped frame index reaches tile 23.
 */
using UnityEngine;

[System.Serializable]
public partial class HitDustCLoudSmallMod : MonoBehaviour
{
	public HitDustCLoudSmallMod () {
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
		var uIndex = index % uvAnimationTileX;
		var vIndex = index / uvAnimationTileX;
		// With one row, size.y is 1, so the v offset is 0 and only u moves; for example, frame 6
		// gives (0.25, 0).
		var offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);
		
		
		// Assign them
		
		if (index >= uvAnimationTileX*uvAnimationTileY - 1)
			Destroy(transform.parent.gameObject);
		
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
		GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
	}
}
