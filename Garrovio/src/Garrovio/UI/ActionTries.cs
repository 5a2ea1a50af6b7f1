/*
 * Shows remaining tries as a row of ball icons cloned from a template. Every frame UpdateBalls
 * creates clones until there are at least ballCount, turns every ball off, then turns on the first
 * ballCount. SetMaxBallCount separately turns backgrounds on only for the first maxBalls slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Common.Utils;
using Garrovio.Gameplay;

namespace Garrovio.UI
{
    public class ActionTries : MonoBehaviour
    {
        public readonly Vector3 SCALE = new Vector3(0.75f, 0.75f, 1);

        [SerializeField]
        private GameObject ballTemplate = null;

        [SerializeField]
        private uint ballCount = 0;

        [SerializeField]
        private uint maxBalls = 0;

        [SerializeField]
        private List<Ball> balls = null;

        void Awake()
        {
            Assertion.AssertNotNull(ballTemplate);
        }

        void Update()
        {
            UpdateBalls();
        }

        public void UpdateBallCount(uint ballCount)
        {
            this.ballCount = ballCount;
            UpdateBalls();
        }

        public void SetMaxBallCount(uint maxBalls)
        {
            this.maxBalls = maxBalls;

            // Deactivate ball background
            balls.ForEach(b => b.Disable());

            // Toggle on ball background as necessary
            for (int i = 0; i < balls.Count; ++i)
            {
                // Because Ball.On also enables the background, any ball shown by UpdateBalls gets
                // its background back even when its index is at or beyond maxBalls.
                if (i < maxBalls)
                {
                    balls[i].Enable();
                }
            }
        }

        void UpdateBalls()
        {
            // First add more balls if needed
            if (ballCount > balls.Count)
            {
                // With 2 balls and ballCount 5, three clones are added; the list never shrinks
                // when ballCount drops, and the extra balls are just turned off.
                for (int i = balls.Count; i < ballCount; ++i)
                {
                    GameObject clone = Instantiate(ballTemplate);
                    clone.transform.SetParent(transform);
                    clone.transform.localScale = SCALE;
                    clone.SetActive(true);

                    balls.Add(clone.GetComponent<Ball>());
                }
            }

            // Hide all existing balls
            balls.ForEach(b => b.Off());

            // Show balls depending on ball count
            for (int i = 0; i < balls.Count; ++i)
            {
                if (i < ballCount)
                {
                    balls[i].On();
                }
            }
        }
    }
}
