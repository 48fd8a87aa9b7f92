/*
 * Shop button that keeps the base display but swaps in defaultSprite while the item is still
 * locked.
 */
using GameFramework.GameStructure.Characters.Components;
using UnityEngine.UI;
using UnityEngine;

public class SpinnerItemButton : CharacterButton
{
    public Sprite defaultSprite;

    public override void SetupDisplay()
    {
        base.SetupDisplay();
        if (!GameItem.IsUnlocked)
        {
            DisplayImage.sprite = defaultSprite;
        }
    }
}
