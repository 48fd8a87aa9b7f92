using UnityEngine;

/// <summary>
/// Tuning for SpinnerGameManager. With no upgrades the speed cap is base + 1 step = 500 RPM.
/// </summary>
public class SpinnerGameConfiguration : ScriptableObject
{
    public float baseMaximumSpinSpeed = 450;
    public float speedAddPerStep = 50;
    public float baseFriction = .5f;
    public float frictionRatioPerStep = .005f;
    public int baseSpinForNextMultiplier = 100;
    public int baseUpgradePrice = 100;
    public int baseCoinsForRewardVideo = 2;
    public int baseCoinsForFreePrize = 1;
}
