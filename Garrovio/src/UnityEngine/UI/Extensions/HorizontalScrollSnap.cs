/*
 * Lays the level map pages side by side inside a ScrollRect and tracks which page and which map
 * section is on screen. Setup runs in Awake: it sizes and places every page, then records the
 * content position for each page. Update reads sizes lazily and writes the on-screen section into
 * a reactive property every frame. Ten seconds after Start, each section value is passed to the
 * level map to show. Drag callbacks turn a short, long drag into a one-page step and otherwise
 * pick the nearest recorded page position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(ScrollRect))]
	[AddComponentMenu("Layout/Extensions/Horizontal Scroll Snap")]
	public class HorizontalScrollSnap : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		Transform screensContainer;
		/// <summary>
		/// Frames since the drag started: counted in Update, reset at each drag start, and compared
		/// with fastSwipeTarget when a drag ends.
		/// </summary>
		int fastSwipeCounter = 0; 
		int startingScreen = 1;
		int fastSwipeTarget = 30;
		List<Vector3> positions; 
		ScrollRect scrollRect;
		Vector3 lerpTarget;

		bool lerp;
		bool fastSwipe;

		[Range(5, 30)]
		[SerializeField] float stiffness = 10f;

		public bool UseFastSwipe = true;
		public int FastSwipeThreshold = 100;
		public bool startUpdate = false;

		Vector3 startPosition = new Vector3();
		bool startDrag = false;
		LevelMap levelMap;

        [SerializeField] RectTransform item;

		RectTransform container;
		int screenValue;
		int unitValue;

		/// <summary>
		/// Current page index, kept within 0 and the last map index by the paging methods.
		/// </summary>
		[SerializeField] IntReactiveProperty targetPosition = new IntReactiveProperty(0);
		[SerializeField] IntReactiveProperty sectionPosition = new IntReactiveProperty(0);

		int maxTarget;
		int maxPos;
		Vector2 screenPos = Vector2.zero;

        public int CurrentSegment {
            get { return targetPosition.Value; }
        }

        public IntReactiveProperty SectionPosition
        {
            get { return sectionPosition; }
        }


        void Awake()
        {
            Assertion.AssertNotNull(item);
            Setup();
        }

        void Start ()
		{
            StartCoroutine(StartListener());
		}

        IEnumerator StartListener()
        {
            // Subscribing only after this delay means section changes during the first ten seconds
            // never reach the level map.
            yield return new WaitForSeconds(10f);

            // A reactive property hands its current value to a new subscriber, so the map is shown
            // once at once. TakeUntilDisable ends the subscription when this component is
            // disabled.
            sectionPosition
                .TakeUntilDisable(this)
                .Subscribe(section =>
            {
                levelMap.Show(section);
            });
        }

        void Setup()
        {
            scrollRect = gameObject.GetComponent<ScrollRect>();
            screensContainer = scrollRect.content;

            levelMap = scrollRect.content.GetComponent<LevelMap>();

            // Pages must be placed and the content sized before the positions are sampled, or
            // every sample would be the same.
            DistributePages();

            lerp = false;
            positions = new List<Vector3>(); 

            // Each page's resting position is found by setting the normalized scroll to i/(N-1)
            // and reading back the content. With 4 maps that gives 0, 1/3, 2/3 and 1.
            for (int i = 0; i < levelMap.Maps.Length; i++)
            {
                scrollRect.horizontalNormalizedPosition = ((float)i / ((float)(levelMap.Maps.Length - 1)));
                positions.Add(screensContainer.localPosition);
            }

            // With startingScreen 1 this is 0, the left edge.
            scrollRect.horizontalNormalizedPosition = ((float)(startingScreen - 1) / ((float)(levelMap.Maps.Length - 1)));
        }

		void ResolveCachedValues()
		{
            container = screensContainer.GetComponent<RectTransform>();

            screenValue = Mathf.CeilToInt(scrollRect.GetComponent<RectTransform>().rect.width);
            unitValue = Mathf.CeilToInt(item.rect.width);

            maxTarget = levelMap.Maps.Length - 1;
			// Largest scroll offset before the last page passes the view edge. Example: 5 maps,
			// page 400, view 1000: 4*400 - (1000-400) = 1000.
			maxPos = (maxTarget * unitValue) - (screenValue - unitValue);
		}

        void Update ()
		{
            fastSwipeCounter++;

            // Values are read on the first frame, after layout has given the rects their sizes.
            if (container == null)
            {
                ResolveCachedValues();
            }

			int targetPos = targetPosition.Value * unitValue;

            this.screenPos.x = Mathf.Clamp(targetPos, 0, maxPos) * -1;

            int width = Mathf.CeilToInt(scrollRect.content.sizeDelta.x);

            // Example: content 2000 wide, anchored x -400, page 400: (2000-400-400)/400 = 3, 3-5 =
            // -2, absolute value 2. Set every frame, but subscribers only see changed values.
            this.sectionPosition.Value = Mathf.Abs(Mathf.RoundToInt((width - Mathf.Abs(container.anchoredPosition.x) - unitValue) / unitValue) - 5);
        }

        public void UpdateCurrentSegment(int segment)
        {
            // Refreshed first so maxTarget is valid even when this is called before the first
            // Update.
            ResolveCachedValues();

            targetPosition.Value = Mathf.Clamp(segment, 0, maxTarget);
            lerp = true;
        }

		/// <summary>
		/// Go to the next page if any.
		/// </summary>
		public void NextScreen()
		{
			if (targetPosition.Value < levelMap.Maps.Length - 1)
            {
				targetPosition.Value++;
				lerp = true;
			}
		}

		/// <summary>
		/// Go to the previous page if any.
		/// </summary>
		public void PreviousScreen()
		{
			if (targetPosition.Value > 0)
			{
				targetPosition.Value--;
				lerp = true;
			}
		}

		void NextScreenCommand()
		{
			NextScreen();
		}

		void PrevScreenCommand()
		{
			PreviousScreen();
		}

		/// <summary>
		/// Scans the stored page positions and keeps the first strictly nearer one, so on a tie the
		/// earlier page wins. An empty list gives the zero vector.
		/// </summary>
		Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
		{
			Vector3 closest = Vector3.zero;
			float distance = Mathf.Infinity;

			foreach (Vector3 position in this.positions)
			{
				if (Vector3.Distance(start, position) < distance)
				{
					distance = Vector3.Distance(start, position);
					closest = position;
				}
			}
			return closest; 
		}

		void DistributePages()
		{
			int offset = 0;

            Rect rect = item.rect;
			int width = Mathf.CeilToInt(rect.width);

			int position = 0;

			for (int i = 0; i < levelMap.Maps.Length; i++)
			{
                var page = levelMap.Maps[i];
				// Pages sit one page-width apart from x 0. With 3 pages of 400: 0, 400, 800.
				position = offset + i * width;
                page.anchoredPosition = new Vector2(position, 0);
                page.sizeDelta = item.rect.size;
            }

			// Width of all pages together, 1200 in that example, written as the content's right
			// offset.
			int size = position + width + offset * -1;
            screensContainer.GetComponent<RectTransform>().offsetMax = new Vector2(size, 0);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			startPosition = screensContainer.localPosition;
            fastSwipeCounter = 0; 
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			startDrag = true;

            if (scrollRect.horizontal)
            {
                if (UseFastSwipe)
                {
                    fastSwipe = false;

                    if (fastSwipeCounter <= fastSwipeTarget)
                    {
                        // A drag counts as fast only if the counter is still within
                        // fastSwipeTarget and the content moved more than FastSwipeThreshold
                        // pixels.
                        if (Math.Abs(startPosition.x - screensContainer.localPosition.x) > FastSwipeThreshold)
                        {
                            fastSwipe = true;
                        }
                    }
                    if (fastSwipe)
                    {
                        // The start minus the current x is positive when the content moved left,
                        // for example from 0 to -150, so the next page is chosen.
                        if (startPosition.x - screensContainer.localPosition.x > 0)
                        {
                            NextScreenCommand();
                        }
                        else
                        {
                            PrevScreenCommand();
                        }
                    }
                    else
                    {
                        lerp = true;
                        lerpTarget = FindClosestFrom(screensContainer.localPosition, positions);
                    }
                }
                else
                {
                    lerp = true;
                    lerpTarget = FindClosestFrom(screensContainer.localPosition, positions);
                }
            }
		}

	    public void OnDrag(PointerEventData eventData)
	    {
	        lerp = false;
	        // startDrag is set when a drag ends, so the first drag event after that runs the begin
	        // logic again and records a new start position.
	        if (this.startDrag == true)
	        {
	            OnBeginDrag(eventData);

	            startDrag = false; 
	        }
	    }
    }
}
