/*
 * Cycles the Image's sprite through the serialized sprite array, starting from a random frame and
 * stepping one frame every 0.1 seconds, wrapping back to frame 0 after the last.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BirdWing : MonoBehaviour {
    [SerializeField]
    private Sprite[] birdAnim;
    private int maxAnim;
    private int currentFrame;
    private Image myImage;

	// Use this for initialization
	void Start () {
        myImage = GetComponent<Image>();
        maxAnim = birdAnim.Length;
        currentFrame = Random.Range(0, maxAnim);
        myImage.sprite = birdAnim[currentFrame];
        StartCoroutine(myAnimRandom());
	}
    IEnumerator myAnimRandom()
    {
        yield return new WaitForSeconds(0.1f);
        if (currentFrame < maxAnim - 1)
        {
            currentFrame += 1;
        }
        else
        {
            currentFrame = 0;
        }
        myImage.sprite = birdAnim[currentFrame];
        // Each pass starts a new coroutine for the next frame, so the cycle continues for as long
        // as coroutines run on this object.
        StartCoroutine(myAnimRandom());
    }
}
