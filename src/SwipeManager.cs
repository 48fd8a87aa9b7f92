/*
 * Turns touches into swipes: each Update reads the touches InputHelper gives, stores a Began under
 * its fingerId with position and time, and on the matching Ended removes it, fills in end
 * position, time and distance and raises onSwipe. Moved touches are ignored, an Ended without a
 * stored Began is dropped, and a second Began replaces the pending swipe.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NORRELIX.Utilities
{
    /// <summary>
    /// Pairs each touch's Began with its Ended into one SwipeAction.
    /// </summary>
    public class SwipeManager : MonoSingleton<SwipeManager>
    {
        public event Action<SwipeAction> onSwipe;

        readonly Dictionary<int, SwipeAction> swipes = new Dictionary<int, SwipeAction>();

        private void Update()
        {
            foreach (var touch in InputHelper.GetTouches())
            {
                if (touch.phase == TouchPhase.Began)
                {
                    swipes[touch.fingerId] = new SwipeAction { startPosition = touch.position, startTime = Time.time };
                }
                else if (touch.phase == TouchPhase.Ended && swipes.Remove(touch.fingerId, out var swipe))
                {
                    EndSwipe(swipe, touch.position);
                }
            }
        }

        void EndSwipe(SwipeAction swipe, Vector2 endPosition)
        {
            swipe.endPosition = endPosition;
            swipe.endTime = Time.time;
            // Straight line only: from (100, 200) to (400, 600) gives 500, whatever path the
            // finger took.
            swipe.distance = Vector2.Distance(swipe.startPosition, endPosition);
            onSwipe?.Invoke(swipe);
        }
    }

    public class SwipeAction
    {
        public Vector2 startPosition, endPosition;
        public float startTime, endTime;
        /// <summary>
        /// Straight-line distance in pixels.
        /// </summary>
        public float distance;
    }
}
