/*
 * Plays queued screen transitions one at a time on a canvas, in first-in first-out order. Start
 * wires each TransitionAnimation's callbacks back to this window, indexes animations and
 * backgrounds by type, hides the backgrounds and speed lines, and registers with Factory. Queue
 * begins playback only when the queue grows from empty to one entry. Each entry is removed from
 * the head when it ends, either through OnAnimationEnded or at the end of the FadeInAndOut
 * coroutine, and then the next entry plays or the canvas is hidden. ClearQueue stops everything at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Utils;


namespace Garrovio.Environment
{


public class TransitionWindow : MonoBehaviour
{

    /// <summary>
    /// Seconds each fade takes, measured in scaled time.
    /// </summary>
    public const float FADE_TIME = 0.15f;


    [SerializeField]
    private GameObject canvas;
    [SerializeField]
    private Image fadeBG;
    [SerializeField]
    private Animator speedLines;
    [SerializeField]
    private TransitionAnimation[] animations;
    private Dictionary<TransitionAnimationType, TransitionAnimation> animationList;
    [SerializeField]
    private TransitionBG[] backgrounds;
    private Dictionary<TransitionBGType, TransitionBG> backgroundList;

    public delegate void Handshake();

    public Handshake onFadeInEnd;

    private List<TransitionAnimation> playQueue;

    void Start()
    {
        playQueue = new List<TransitionAnimation>();

        animationList = new Dictionary<TransitionAnimationType, TransitionAnimation>();
        // Dictionary.Add throws on a duplicate AnimationType, so each type may appear only once in
        // the array.
        foreach (var each in animations)
        {
            each.animationEndEvent = OnAnimationEnded;

            each.fadeInBG = FadeInBG;
            each.fadeOutBG = FadeOutBG;

            each.startURSpeedLines = PlaySpeedLines_UpperRight;
            each.startULSpeedLines = PlaySpeedLines_UpperLeft;
            each.endSpeedLines = CloseSpeedLines;

            each.Initialize();

            animationList.Add(each.AnimationType, each);
        }

        backgroundList = new Dictionary<TransitionBGType, TransitionBG>();
        foreach (var each in backgrounds)
        {
            // The same rule applies to background Type. Every background starts hidden and is
            // shown by the speed-line callbacks.
            backgroundList.Add(each.Type, each);
            each.gameObject.SetActive(false);
        }

        speedLines.gameObject.SetActive(false);

        Factory.Register<TransitionWindow>(this);
    }

    void OnDestroy()
    {
        playQueue.Clear();
        backgroundList.Clear();
        animationList.Clear();

        Factory.Clean<TransitionWindow>();
    }

    public void ClearQueue()
    {
        // This also stops any running fade coroutine, so fadeBG keeps whatever alpha it had
        // reached.
        StopAllCoroutines();
        foreach (var each in playQueue)
        {
            each.gameObject.SetActive(false);
            // Every queued entry's BGType must be in backgroundList, or this lookup throws
            // KeyNotFoundException.
            backgroundList[each.BGType].gameObject.SetActive(false);
        }

        speedLines.gameObject.SetActive(false);
        canvas.SetActive(false);

        playQueue.Clear();
    }

    public void Queue(TransitionAnimationType type)
    {
        playQueue.Add(animationList[type]);
        // A count above 1 means an entry is already playing, so the new one waits until the head
        // is removed.
        if (playQueue.Count == 1)
        {
            canvas.SetActive(true);
            PlayFirstInQueue();
        }
    }

    private void PlayFirstInQueue()
    {
        // FADE_IN_AND_OUT entries are driven here by the window instead of by the animation's own
        // Play.
        if (playQueue[0].AnimationType == TransitionAnimationType.FADE_IN_AND_OUT)
            StartCoroutine(FadeInAndOut());
        else
        {
            playQueue[0].gameObject.SetActive(true);
            playQueue[0].Play();
        }
    }

    private IEnumerator FadeInAndOut()
    {
        yield return StartCoroutine(FadeInBG_Routine());

        // Called at the moment the fade-in has reached full alpha.
        if (onFadeInEnd != null)
        {
            onFadeInEnd();
        }

        // Keeps the screen covered for 0.075 scaled seconds before fading out.
        yield return new WaitForSeconds(0.075f);
        yield return StartCoroutine(FadeOutBG_Routine());

        playQueue.RemoveAt(0);
        if (playQueue.Count > 0)
            PlayFirstInQueue();
        else
            canvas.SetActive(false);
    }

    public void OnAnimationEnded(TransitionAnimation source)
    {
        speedLines.gameObject.SetActive(false);
        backgroundList[source.BGType].gameObject.SetActive(false);
        // Removes the head entry by position, not by looking up source.
        playQueue.RemoveAt(0);

        if (playQueue.Count > 0)
            PlayFirstInQueue();
        else
            canvas.SetActive(false);
    }

    public void FadeInBG(TransitionAnimation source)
    {
        StartCoroutine(FadeInBG_Routine());
    }

    public void FadeOutBG(TransitionAnimation source)
    {
        StartCoroutine(FadeOutBG_Routine());
    }

    public void PlaySpeedLines_UpperRight(TransitionAnimation source)
    {
        speedLines.gameObject.SetActive(true);
        backgroundList[source.BGType].gameObject.SetActive(true);
        speedLines.SetTrigger("ToUpperRight");
    }

    public void PlaySpeedLines_UpperLeft(TransitionAnimation source)
    {
        speedLines.gameObject.SetActive(true);
        backgroundList[source.BGType].gameObject.SetActive(true);
        speedLines.SetTrigger("ToUpperLeft");
    }

    public void CloseSpeedLines(TransitionAnimation source)
    {
        // Only sets the close trigger. Hiding the speed lines and the background happens later in
        // OnAnimationEnded.
        speedLines.SetTrigger("Close");
    }

    public IEnumerator FadeInBG_Routine()
    {
        var imageColor = fadeBG.color;

        var fadeTime = FADE_TIME;
        while (fadeTime > 0)
        {
            fadeTime -= Time.deltaTime;
            if (fadeTime < 0)
                fadeTime = 0;

            // Alpha rises with elapsed time. For example, a 0.05 s frame leaves fadeTime at 0.10
            // and alpha at (0.15 - 0.10) / 0.15 ≈ 0.33, and clamping fadeTime at 0 makes the last
            // frame land exactly on 1.
            imageColor.a = (FADE_TIME - fadeTime) / FADE_TIME;
            fadeBG.color = imageColor;

            yield return null;
        }
    }

    public IEnumerator FadeOutBG_Routine()
    {
        var imageColor = fadeBG.color;

        var fadeTime = FADE_TIME;
        while (fadeTime > 0)
        {
            fadeTime -= Time.deltaTime;
            if (fadeTime < 0)
                fadeTime = 0;

            // The reverse of the fade-in: alpha is remaining time / FADE_TIME and ends at exactly
            // 0.
            imageColor.a = fadeTime / FADE_TIME;
            fadeBG.color = imageColor;

            yield return null;
        }
    }

}
}
