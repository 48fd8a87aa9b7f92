/// <summary>
/// The three spinner upgrades; Program's upgrade command parses these names, ignoring case.
/// </summary>
public enum SpinnerUpgradeType
{
    MaximumSpeed,
    FrictionReduction,
    IdleGain
}
