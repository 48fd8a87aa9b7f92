using UnityEngine;

/// <summary>
/// The customize panel, which its buttons open and close, and the bottom bar's controls.
/// </summary>
public class CustomizationUI : MonoBehaviour
{
    [SerializeField] GameObject panel;
    [SerializeField] GameObject controls;

    public bool IsOpened => panel.activeSelf;

    public void ShowControls()
    {
        controls.SetActive(true);
    }

    public void HideControls()
    {
        controls.SetActive(false);
    }
}
