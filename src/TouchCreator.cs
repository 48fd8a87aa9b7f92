using UnityEngine;

/// <summary>
/// Holds a fake touch's state across frames; Create returns it as a Touch.
/// </summary>
public class TouchCreator
{
    public TouchPhase phase;
    public Vector2 position, deltaPosition;
    public int fingerId;

    public Touch Create()
    {
        return new Touch { phase = phase, position = position, deltaPosition = deltaPosition, fingerId = fingerId };
    }
}
