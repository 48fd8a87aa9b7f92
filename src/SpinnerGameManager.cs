/*
 * Runs a spin round. Swipe speeds from the input handler add to the spinner's RPM up to a cap, and
 * the round ends when the RPM reaches zero; score, multiplier and upgrades also flow through here.
 * Awake wires the input event, hands this manager to the UI handler and loads the saved multiplier
 * and upgrade counts, then Start opens the first round. Each frame, Update checks for the round
 * end and for multiplier progress, then copies rounds spun into the player score and refreshes the
 * UI. Upgrade counts drive the speed cap and friction through RefreshGameLimits, and
 * SavePlayerProgress persists them together with the multiplier.
 */
using DG.Tweening;
using NORRELIX.Utilities;
using NORRELIX.Utilities.MessageBus;
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Preferences;
using GameFramework.GameStructure.GameItems.ObjectModel;
using GameFramework.GameStructure;
using GameFramework.GameStructure.Levels;
using GameFramework.UI.Dialogs.Components;

public class SpinnerGameManager : MonoSingleton<SpinnerGameManager>
{
    [SerializeField] Spinner spinner;
    [SerializeField] SpinnerInputHandler inputHandler;
    [SerializeField] Camera spinnerCamera;

    [SerializeField] SpinnerUIHandler uiHandler;
    [SerializeField] Text lbSpeed;
    [SerializeField] Text lbNumTurnLeft;

    [SerializeField] SpinnerGameConfiguration gameConfig;

    /// <summary>
    /// Swipes allowed per round. OnSwipeDetected ignores input once numSpin reaches this, and the
    /// UI shows the difference as turns left.
    /// </summary>
    int maxSpin = 5;
    int numSpin;
    /// <summary>
    /// Set by the first swipe and cleared by EndRound and StartNewRound. Update checks for the
    /// round end only while it is true, so a spinner resting at zero RPM before any swipe does not
    /// end the round.
    /// </summary>
    bool hasSpinned = false;

    int numRoundSpinned;

    #region Spinner config values
    float maxSpinnerSpeed = 500;
    float environmentFriction = .5f;

    /// <summary>
    /// Three upgrade counters held in one vector so they store as a single preference: x counts
    /// maximum-speed upgrades, y counts friction-reduction upgrades and z counts idle-gain
    /// upgrades. They are held as floats and cast to int wherever they are read.
    /// </summary>
    Vector3 numUpgrade = Vector3.zero;

    const string PREFKEY_MAX_SPEED = "MaxSpinningSpeed";
    const string PREFKEY_ENV_FRICTION = "EnvironmentFriction";
    const string PREFKEY_NUM_UPGRADE = "NumUpgrade";
    #endregion

    Message msgUpgradeChanged = new Message(MessageType.SpinnerUpgradeChanged);

    internal int GetCurrentRoundSpinned()
    {
        return (int)Mathf.Abs(spinner.RoundSpinned);
    }

    private void Awake()
    {
        Initialize();
    }

    private void Start()
    {
        StartNewRound();
    }

    private void Initialize()
    {
        inputHandler.Initialize(spinner.transform, spinnerCamera);
        // The UI handler receives this manager here, before Start runs StartNewRound, which calls
        // into the UI handler that relies on it.
        inputHandler.OnSwipeCompleted += OnSwipeDetected;

        uiHandler.Initialize(this);

        ReadStoredConfigValues();

    }

    int multiplier;
    const string PREFKEY_MULTIPLIER = "Multiplier";
    void ReadStoredConfigValues()
    {
        multiplier = PrefsEditor.SecurePlayerPrefs.GetInt(PREFKEY_MULTIPLIER, 0);
        numUpgrade = PrefsEditor.SecurePlayerPrefs.GetVector3(PREFKEY_NUM_UPGRADE, Vector3.zero).Value;
        // Passing false skips the upgrade-changed message at load, but the speed cap and friction
        // are still recomputed and the friction is pushed to the spinner.
        RefreshGameLimits(false);
    }

    internal void AddCoinsAfterWatchVideoAds()
    {
        RewardCoins(GetCoinsRewardForWatchingVideoAds());
    }

    public int GetCoinsRewardForWatchingVideoAds()
    {
        var highest = Mathf.Max(GameManager.Instance.Player.HighScore, 50);
        // Example: a high score of 120 gives highest 120 and pivot 2, so the reward is 240 times
        // the configured base. Any high score under 50 counts as 50 with pivot 1, giving 50 times
        // the base.
        var pivot = Mathf.FloorToInt(highest / 50);
        return highest * pivot * gameConfig.baseCoinsForRewardVideo;
    }

    public int GetCoinsRewardForFreePrize()
    {
        var highest = Mathf.Max(GameManager.Instance.Player.HighScore, 50);
        // Same curve as the video reward, scaled by the free-prize base instead.
        var pivot = Mathf.FloorToInt(highest / 50);
        return highest * pivot * gameConfig.baseCoinsForFreePrize;
    }

    private void OnApplicationQuit()
    {
        SavePlayerProgress();
    }

    public void SavePlayerProgress()
    {
        PrefsEditor.SecurePlayerPrefs.SetInt(PREFKEY_MULTIPLIER, multiplier);

        PrefsEditor.SecurePlayerPrefs.SetVector3(PREFKEY_NUM_UPGRADE, numUpgrade);

        PrefsEditor.SecurePlayerPrefs.Save();
    }

    public void SetNewMultiplier(int multiplierStep)
    {
        // Writes the preference without calling Save; it is flushed when SavePlayerProgress runs.
        multiplier = multiplierStep;
        PrefsEditor.SecurePlayerPrefs.SetInt(PREFKEY_MULTIPLIER, multiplier);
    }

    private void OnSwipeDetected(float swipeSpeed)
    {
        // Swipes are ignored while the customization dialog is open or after the round's spin
        // allowance is used up.
        if (uiHandler.HasDialogOpen() || numSpin >= maxSpin) return;

        // Only the first accepted swipe of a round hides the customization controls and starts the
        // spin sound.
        if (numSpin == 0)
        {
            uiHandler.SetupUIForPlayingState();
            spinner.StartSpinSound();

        }
        numSpin++;
        hasSpinned = true;

        IncreaseSpinnerSpeed(swipeSpeed);
    }

    void IncreaseSpinnerSpeed(float swipeSpeed)
    {
        // A clockwise swipe arrives as a negative speed, so this sum can slow or reverse the
        // spinner; the cap applies in both directions.
        float afterSpeed = spinner.CurrentRPM + swipeSpeed;
        if (Mathf.Abs(afterSpeed) > maxSpinnerSpeed)
        {
            // Example with a cap of 500: a current RPM of 450 plus a swipe of 100 gives 550, which
            // is clamped to 500. A current RPM of -450 plus a swipe of -100 gives -500.
            afterSpeed = Mathf.Sign(afterSpeed) * maxSpinnerSpeed;
        }
        spinner.SetRPM(afterSpeed);
    }

    #region Public functions that related to spinner upgrade
    public int GetCurrentSpinnerUpgradeValue(SpinnerUpgradeType ofType)
    {
        switch (ofType)
        {
            case SpinnerUpgradeType.MaximumSpeed: return GetCurrentMaximumSpinnerSpeed();
            case SpinnerUpgradeType.FrictionReduction: return GetCurrentFrictionReduction();
            case SpinnerUpgradeType.IdleGain: return GetCurrentIdleGain();
        }
        return 0;
    }

    public int GetNextSpinnerUpgradeValue(SpinnerUpgradeType ofType)
    {
        switch (ofType)
        {
            case SpinnerUpgradeType.MaximumSpeed: return GetNextMaximumSpinnerSpeed();
            case SpinnerUpgradeType.FrictionReduction: return GetNextFrictionReduction();
            case SpinnerUpgradeType.IdleGain: return GetNextIdleGain();
        }
        return 0;
    }

    public long GetPriceForNextSpinnerUpgrade(SpinnerUpgradeType ofType)
    {
        switch (ofType)
        {
            case SpinnerUpgradeType.MaximumSpeed: return GetBasePriceUpgrade((int)numUpgrade.x);
            // Each type follows the same cube curve of its own count. Friction upgrades cost twice
            // as much and idle-gain upgrades three times as much.
            case SpinnerUpgradeType.FrictionReduction: return GetBasePriceUpgrade((int)numUpgrade.y) * 2;
            case SpinnerUpgradeType.IdleGain: return GetBasePriceUpgrade((int)numUpgrade.z) * 3;
        }
        return 69696969;
    }

    public void UpgradeSpinner(SpinnerUpgradeType ofType)
    {
        switch (ofType)
        {
            case SpinnerUpgradeType.MaximumSpeed:
                // An unknown type changes no counter, but the limits are still refreshed and
                // progress is still saved.
                numUpgrade.x++;
                break;
            case SpinnerUpgradeType.FrictionReduction:
                numUpgrade.y++;
                break;
            case SpinnerUpgradeType.IdleGain:
                numUpgrade.z++;
                break;
        }
        RefreshGameLimits();
        SavePlayerProgress();
    }

    private void RefreshGameLimits(bool sendMessage = true)
    {
        // The maximum-speed level is 1 with no upgrades, so the cap already sits one step above
        // the base. Friction drops linearly: with 2 friction upgrades the reduction is 10, times
        // frictionRatioPerStep.
        maxSpinnerSpeed = gameConfig.baseMaximumSpinSpeed + GetCurrentMaximumSpinnerSpeed() * gameConfig.speedAddPerStep;
        environmentFriction = gameConfig.baseFriction - GetCurrentFrictionReduction() * gameConfig.frictionRatioPerStep;

        if (sendMessage)
            MessageBus.Dispatch(msgUpgradeChanged);
        spinner.SetEnvironmentFrictionValue(environmentFriction);
    }
    public int GetCurrentMaximumSpinnerSpeed()
    {
        int count = (int)numUpgrade.x;
        // Adds a triangular term to the count: 0 upgrades give 1, 3 give 3 + 3 + 1 = 7, and 4 give
        // 4 + 6 + 1 = 11, so each step adds more than the last.
        return count + count * (count - 1) / 2 + 1;
    }
    public int GetNextMaximumSpinnerSpeed()
    {
        int count = (int)numUpgrade.x + 1;
        return count + count * (count - 1) / 2 + 1;
    }
    public int GetCurrentFrictionReduction()
    {
        int count = (int)numUpgrade.y;
        // Adds 5 per upgrade, so 2 upgrades give 10.
        return (int)(5f * count);
    }
    public int GetNextFrictionReduction()
    {
        int count = (int)numUpgrade.y + 1;
        return (int)(5f * count);
    }
    public int GetCurrentIdleGain()
    {
        int count = (int)numUpgrade.z;
        // Doubles per upgrade: 0 upgrades give 1 and 3 give 8.
        return (int)Mathf.Pow(2f, count);
    }
    public int GetNextIdleGain()
    {
        int count = (int)numUpgrade.z + 1;
        return (int)Mathf.Pow(2f, count);
    }
    public long GetBasePriceUpgrade(int currentUpgrade)
    {
        // Price grows with the cube of the next level. At 2 upgrades the next level is 3, which
        // costs 27 times baseUpgradePrice.
        currentUpgrade = currentUpgrade + 1;
        return currentUpgrade * currentUpgrade * currentUpgrade * gameConfig.baseUpgradePrice;
    }
    #endregion

    private void Update()
    {
        if (hasSpinned)
        {
            // The round ends only when the spinner reports an RPM of exactly 0. EndRound clears
            // hasSpinned, so this fires once per round.
            if (spinner.CurrentRPM == 0)
            {
                EndRound();
            }
            CheckMultiplierProgress();
        }
        UpdateUI();
    }

    void CheckMultiplierProgress()
    {
        int currentRound = (int)spinner.RoundSpinned;

        // The threshold doubles with each multiplier step, so one crossing raises the multiplier
        // once. A further raise needs the round count to pass the new, doubled threshold.
        if (currentRound >= GetSpinToUnlockNextMultiplier())
        {
            IncreaseMultiplier();
        }
    }

    private void IncreaseMultiplier()
    {
        SetNewMultiplier(multiplier + 1);
        SoundManager.Instance.PlaySFX(SFX.NewMultiplierUnlocked);
    }

    private void UpdateUI()
    {
        // Every frame the score mirrors the rounds spun, truncated to an int.
        GameManager.Instance.Player.Score = (int)spinner.RoundSpinned;
        uiHandler.UpdateUI();
        if (GameManager.Instance.Player.Score > GameManager.Instance.Player.HighScore)
        {
            uiHandler.ShowNewBest();
        }
    }

    public void RewardCoins(int rewardCoins)
    {
        GameManager.Instance.Player.AddCoins(rewardCoins);
        uiHandler.ShowRewardCoinsAnimation(rewardCoins);
    }

    public int GetSpinToUnlockNextMultiplier()
    {
        // Example: with a base of 100 and multiplier step 2, the next unlock needs 400 rounds and
        // GetCurrentMultiplier shows x4.
        return gameConfig.baseSpinForNextMultiplier * (int)Mathf.Pow(2, multiplier);
    }

    public int GetNumSpinLeft()
    {
        return maxSpin - numSpin;
    }

    public int GetCurrentMultiplier()
    {
        return (int)Mathf.Pow(2, multiplier);
    }

    public float GetCurrentSpeed()
    {
        return Mathf.Abs(spinner.CurrentRPM);
    }

    public void EndRound()
    {
        spinner.EndRound();
        SoundManager.Instance.PlaySFX(SFX.GameOver);
        hasSpinned = false;
        uiHandler.EndRound();

        // The high score is raised here, before the game-over dialog shows, so the dialog detects
        // a new best by comparing it against OldHighScore.
        if (GameManager.Instance.Player.Score > GameManager.Instance.Player.HighScore)
        {
            GameManager.Instance.Player.HighScore = GameManager.Instance.Player.Score;
        }

        LevelManager.Instance.EndLevel(true);

        GameOver.Instance.Show(true);
    }

    public void StartNewRound()
    {
        hasSpinned = false;
        // Called from Start and after a reward is collected. It resets the swipe count and RPM
        // before the UI handler rereads the multiplier threshold.
        numSpin = 0;
        numRoundSpinned = 0;
        spinner.SetRPM(0);
        spinner.Reset();
        uiHandler.StartNewRound();

        GameManager.Instance.Player.Score = 0;

        LevelManager.Instance.StartLevel();
    }
}
