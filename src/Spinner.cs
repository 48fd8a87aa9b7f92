using GameFramework.GameStructure;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns at its RPM (counter-clockwise positive), counts the round's rotations either way, and
/// slows by friction until it stops at exactly 0.
/// </summary>
public class Spinner : MonoBehaviour
{
    [SerializeField] Image image;
    [SerializeField] AudioSource spinSound;

    // RPM lost each second for each unit of friction.
    const float RpmLossPerFriction = 30;

    SpinnerItem item;
    float friction;

    public float CurrentRPM { get; private set; }
    public float RoundSpinned { get; private set; }

    private void Awake()
    {
        GameManager.SafeAddListener<SpinnerItemChangeMessage>(message => item = message.NewItem);
    }

    private void Update()
    {
        float turns = CurrentRPM / 60 * Time.deltaTime;
        RoundSpinned += Mathf.Abs(turns);
        transform.Rotate(0, 0, turns * 360);
        CurrentRPM = Mathf.MoveTowards(CurrentRPM, 0, friction * RpmLossPerFriction * Time.deltaTime);

        if (item != null)
        {
            image.sprite = Mathf.Abs(CurrentRPM) >= item.rpmToChangeSprite ? item.highspeedSprite : item.normalSprite;
        }
    }

    public void SetRPM(float rpm)
    {
        CurrentRPM = rpm;
    }

    public void Reset()
    {
        RoundSpinned = 0;
    }

    public void SetEnvironmentFrictionValue(float value)
    {
        friction = value;
    }

    public void StartSpinSound()
    {
        spinSound.loop = true;
        spinSound.Play();
    }

    public void EndRound()
    {
        spinSound.Stop();
    }
}
