/*
 * Keeps only the map section at a given index and its two neighbours active, and exposes this
 * object's anchored position.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class LevelMap : MonoBehaviour {
	[SerializeField]
	private RectTransform[] maps;

	[SerializeField]
	private int cachedIndex = -1;
	public int CachedIndex {
		get {
			return this.cachedIndex;
		}
	}

	public RectTransform[] Maps {
		get {
			return this.maps;
		}
	}

	public Vector2 AnchoredPosition {
		get {
			return this.GetComponent<RectTransform>().anchoredPosition;
		}

		set {
			this.GetComponent<RectTransform>().anchoredPosition = value;
		}
	}

	/// <summary>
	///   get one before and after and current showing
	///   you need that to support building progression
	/// </summary>
	public void Show(int index) {
		// Repeating the current index does nothing; cachedIndex starts at -1 so the first call
		// runs. Example: Show(3) activates maps 2 to 4 and hides the rest; Show(0) activates only
		// 0 and 1.
		if(this.cachedIndex == index) {
			return;
		}

		this.cachedIndex = index;
		int mLen = this.maps.Length;
		for(int i = 0; i < mLen; ++i) {
			if(i == index ||
				i == (index + 1) ||
				i == (index - 1)) {
				this.maps[i].gameObject.SetActive(true);
			} else {
				this.maps[i].gameObject.SetActive(false);
			}
		}
	}
}
