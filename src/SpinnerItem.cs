/*
 * Spinner asset definition holding a normal sprite, a high-speed sprite, the RPM at which to
 * switch between them, and identifier prefixes.
 */
using UnityEngine;
using GameFramework.GameStructure.GameItems.ObjectModel;

[CreateAssetMenu(fileName = "Spinner_x", menuName = "Spinner Config")]
public class SpinnerItem : GameItem
{
    public Sprite normalSprite;
    public Sprite highspeedSprite;
    public float rpmToChangeSprite=160;

    public override string IdentifierBase => "Spinner";
    public override string IdentifierBasePrefs => "Sp";
}
