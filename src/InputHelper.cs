/*
 * Builds each frame's touch list from the real touches plus one synthetic touch with finger id 0
 * that mirrors the left mouse button. The static lastFakeTouch carries the position between calls,
 * so Moved and Ended phases can report a delta. It is dropped once the button is idle and rebuilt
 * on the next call.
 */
using System.Collections.Generic;
using UnityEngine;

public static class InputHelper
{
    static TouchCreator lastFakeTouch;
	public static List<Touch> GetTouches() {
		List<Touch> trueOrFakeTouches = new List<Touch>();
		trueOrFakeTouches.AddRange(Input.touches);

		//fallback to mouse Input
		if (lastFakeTouch == null)
        {
			lastFakeTouch = new TouchCreator();
		}
		if (Input.GetMouseButtonDown(0))
        {
			lastFakeTouch.phase = TouchPhase.Began;
			lastFakeTouch.deltaPosition = new Vector2(0, 0);
			lastFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			lastFakeTouch.fingerId = 0;
		}
        else if (Input.GetMouseButtonUp(0))
        {
			lastFakeTouch.phase = TouchPhase.Ended;
			Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			// The delta is measured against the position stored by the previous call, so it spans
			// the time between two GetTouches calls.
			lastFakeTouch.deltaPosition = mousePos - lastFakeTouch.position;
			lastFakeTouch.position = mousePos;
			lastFakeTouch.fingerId = 0;
		}
        else if (Input.GetMouseButton(0))
        {
			lastFakeTouch.phase = TouchPhase.Moved;
			Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			lastFakeTouch.deltaPosition = mousePos - lastFakeTouch.position;
			lastFakeTouch.position = mousePos;
			lastFakeTouch.fingerId = 0;
		}
        else
        {
			lastFakeTouch = null;
		}

		if (lastFakeTouch != null)
        {
			trueOrFakeTouches.Add(lastFakeTouch.Create());
		}
		return trueOrFakeTouches;
	}
}
