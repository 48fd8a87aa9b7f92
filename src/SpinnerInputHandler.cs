/*
 * Turns swipes from SwipeManager into a signed spin-speed event. The direction around the
 * spinner's screen position sets the sign, with clockwise negative, and the swipe speed in inches
 * per second times ratio sets the size. Initialize must run first to subscribe and to cache the
 * spinner's screen position and the DPI.
 */
using NORRELIX.Utilities;
using System;
using UnityEngine;

public class SpinnerInputHandler : MonoBehaviour
{
    public event Action<float> OnSwipeCompleted;

    Vector2 spinnerPos;
    float screenDPI;

    public float ratio;

    public void Initialize(Transform spinnerTF, Camera spinnerCamera)
    {
        SwipeManager.Instance.onSwipe += HandleSwipe;
        spinnerPos = spinnerCamera.WorldToScreenPoint(spinnerTF.position);

        screenDPI = Screen.dpi;
        // Screen.dpi can report 0; falling back to 96 keeps the inch conversion finite.
        if (Mathf.Approximately(screenDPI, 0))
        {
            screenDPI = 96;
        }
    }

    void HandleSwipe(SwipeAction swipeAction)
    {
        bool shouldSpinClockwise;

        try
        {
            shouldSpinClockwise = ShouldSpinClockwise(swipeAction.startPosition, swipeAction.endPosition);

        }
        catch (Exception)
        {
            // Equal start and end positions make ShouldSpinClockwise throw, so no event is raised
            // for a tap.
            return; // it's a TAP
        }

        float swipeSpeed = ParseSpinSpeedFromSwipe(swipeAction);
        swipeSpeed *= shouldSpinClockwise ? -1 : 1;

        OnSwipeCompleted?.Invoke(swipeSpeed);
    }

    bool ShouldSpinClockwise(Vector2 beginPos, Vector2 endPos)
    {
        if (beginPos != endPos)
        {
            // Atan2 with x first measures the angle from screen-up, growing clockwise. Negative
            // angles are shifted into the 0 to 360 range.
            float beginAngle = Mathf.Atan2(beginPos.x - spinnerPos.x, beginPos.y - spinnerPos.y) * 180 / Mathf.PI;

            if (beginAngle < 0)
                beginAngle += 360;
            float endAngle = Mathf.Atan2(endPos.x - spinnerPos.x, endPos.y - spinnerPos.y) * 180 / Mathf.PI;

            if (endAngle < 0)
                endAngle += 360;


            // Handles swipes that cross the top. A start of 350 and an end of 10 becomes 350 to
            // 370, a +20 clockwise turn; a start of 10 and an end of 350 becomes 370 to 350, which
            // is -20.
            if (endAngle > 270 && beginAngle < 90)
            {
                beginAngle += 360;
            }
            else if (beginAngle > 270 && endAngle < 90)
            {
                endAngle += 360;
            }
            return endAngle - beginAngle > 0;
        }
        else
        {
            throw new Exception("It's a TAP!!!!");
        }
    }


    float ParseSpinSpeedFromSwipe(SwipeAction swipe)
    {
        float durationForSwipe = swipe.endTime - swipe.startTime;

        float swipeDistance = swipe.distance;
        swipeDistance /= screenDPI;
        if (durationForSwipe == 0)
        {
            return 0;
        }
        // Example: 480 px at 160 dpi is 3 inches, and over 0.5 s that gives 6 times ratio.
        return swipeDistance / durationForSwipe*ratio;
    }
}
