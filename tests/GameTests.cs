/*
 * Drives the game headlessly through GameScene and checks three outputs: the text that Show
 * returns, console output captured into a StringWriter, and values read from the GameManager and
 * SpinnerGameManager singletons. Swipes, waits and button presses on the scene advance the
 * simulation. The assertions then check spinner speed, score, multipliers, coins, upgrades, saved
 * progress and the sounds, ads and analytics events printed along the way. Speeds in the comments
 * follow from a 500 RPM cap and a friction loss of 15 RPM a second.
 */
using System;
using System.IO;
using GameFramework.GameStructure;
using NORRELIX.Utilities.MessageBus;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the scene that the example builds, each test from a new scene and cleared
/// PlayerPrefs, and reads what the screen shows and what the sounds and services printed.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Console output goes here, so every printed line from the whole test is kept and searched by
    /// Count.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    GameScene scene;

    /// <summary>
    /// xUnit builds a new instance for each test, so this setup runs once per test. Parallelization
    /// is off because the console writer, PlayerPrefs, the singletons and MessageBus are all
    /// shared.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(log);
        // Clears saved progress before the scene loads, so a test never sees coins, upgrades or a
        // high score from an earlier test.
        PlayerPrefs.DeleteAll();
        scene = new GameScene();
    }

    string Screen => scene.Show();

    /// <summary>
    /// Reads the second word of the screen, the number after "Spinner:", so a negative value means
    /// clockwise.
    /// </summary>
    float SpinnerRpm => float.Parse(Screen.Split(' ')[1]);

    /// <summary>
    /// Splitting on the text gives one more piece than it has occurrences, so "a|b|a" split on "a"
    /// yields 3 pieces and counts 2.
    /// </summary>
    int Count(string printed) => log.ToString().Split(printed).Length - 1;

    // From the spinner's right to its top, counter-clockwise; fast enough to reach the cap.
    void FastSwipe() => scene.Swipe(840, 960, 540, 1260, .05f);

    // About 1.8 RPM: the round ends with a score of 0 within a few frames.
    void SlowSwipe() => scene.Swipe(840, 960, 830, 970, 1);

    void PlayFullRound()
    {
        FastSwipe();
        // A capped 500 RPM spin needs about 33.3 s to reach 0, so 36 s covers the whole round.
        scene.Wait(36);
    }

    [Fact]
    public void SwipeAroundTheSpinnerSpinsItAndStartsTheRound()
    {
        // 424 px at 160 dpi in 0.5 s, times the ratio 20: 106 RPM.
        scene.Swipe(840, 960, 540, 1260, .5f);

        // A single swipe uses one of the five swipes in the round.
        Assert.Contains("RPM: 106 | Swipes left: 4", Screen);
        Assert.DoesNotContain("Controls", Screen);
        Assert.Equal(1, Count("Sound: Spin (loop)"));
    }

    [Fact]
    public void FrictionSlowsTheSpinnerToZeroAndRotationsAreTheScore()
    {
        FastSwipe();
        scene.Wait(5);
        // At 5 s the speed is 500 − 75 = 425, and the average of 462.5 RPM over 5 s gives 38.5
        // rotations, which shows as 38.
        Assert.Contains("Score: 38", Screen);
        Assert.Contains("RPM: 425 | Multiplier: x1 | New best: New best!", Screen);

        scene.Wait(30);
        Assert.StartsWith("Spinner: 0 RPM", Screen);
        // The spin stops at 33.3 s, after 500 × 33.3 / 2 / 60 ≈ 138.9 rotations.
        Assert.Contains("Score: 138", Screen);
    }

    [Fact]
    public void PassingTheThresholdRaisesTheMultiplier()
    {
        FastSwipe();
        // The spin has made about 96.9 rotations by 15 s and about 101.3 by 16 s, so the threshold
        // lies between them.
        scene.Wait(16);

        Assert.Contains("Multiplier: x2 | Upgraded: Multiplier upgraded!", Screen);
        Assert.Equal(1, Count("Sound: NewMultiplierUnlocked"));
    }

    [Fact]
    public void RoundEndOpensTheGameOverDialogWithTheReward()
    {
        PlayFullRound();

        // The reward of 276 is the score of 138 times the x2 multiplier.
        Assert.Contains("Game over: Score: 138 | New best: NEW BEST! | Multiplier: x2 | Reward: 276 | Collect: [Collect]", Screen);
        // The spin loop must be stopped just before the game-over sound plays.
        Assert.Contains("Sound stopped: Spin" + Environment.NewLine + "Sound: GameOver", log.ToString());
        Assert.Equal(1, Count("Analytics: GameOver score=138"));
    }

    [Fact]
    public void CollectCreditsTheRewardAndStartsANewRound()
    {
        PlayFullRound();
        scene.Collect();
        // The 1.5 s wait lets coins be credited over time. A 276 reward plays three coin sounds.
        scene.Wait(1.5f);

        Assert.Contains("Coins: 276 | RPM: 0 | Swipes left: 5", Screen);
        Assert.DoesNotContain("Game over", Screen);
        Assert.Equal(3, Count("Sound: CoinAdded"));
    }

    [Fact]
    public void UpgradesRaiseTheSpeedCapLowerFrictionAndTellTheBus()
    {
        int messages = 0;
        Action<Message> listener = message => messages++;
        MessageBus.AddListener(MessageType.SpinnerUpgradeChanged, listener);
        scene.Upgrade(SpinnerUpgradeType.MaximumSpeed);
        scene.Upgrade(SpinnerUpgradeType.FrictionReduction);
        MessageBus.RemoveListener(MessageType.SpinnerUpgradeChanged, listener);

        FastSwipe();
        // The cap rises to 550 with one MaximumSpeed upgrade.
        Assert.Contains("RPM: 550", Screen);
        // Friction .475 loses 14.25 RPM a second, where .5 would lose 15.
        scene.Wait(4);
        // 550 − 4 × 14.25 = 493.
        Assert.Contains("RPM: 493", Screen);
        // Each of the two upgrades posts one SpinnerUpgradeChanged message.
        Assert.Equal(2, messages);
    }

    [Fact]
    public void VideoAndFreePrizeCreditCoinsFromTheHighScore()
    {
        GameManager.Instance.Player.HighScore = 120;
        scene.Video();
        scene.Wait(1.5f);
        // 480 is 4 × the high score of 120, and the prize then adds 240, which is 2 × 120.
        Assert.Contains("Coins: 480", Screen);

        scene.Prize();
        scene.Wait(1.5f);
        Assert.Contains("Coins: 720", Screen);
    }

    [Fact]
    public void ProgressIsKeptBetweenLaunches()
    {
        PlayFullRound();
        scene.Collect();
        scene.Upgrade(SpinnerUpgradeType.IdleGain);
        scene.Quit();

        scene = new GameScene();
        Assert.Contains("Coins: 276 | RPM: 0 | Swipes left: 5 | Multiplier: x2", Screen);
        Assert.Equal(138, GameManager.Instance.Player.HighScore);
        // The IdleGain level bought before Quit was saved: a first purchase reads "2, next 4", so
        // this is the second.
        Assert.Equal("IdleGain: 4, next 8, price 8100", scene.Upgrade(SpinnerUpgradeType.IdleGain));

        // The OS may end the app without a quit.
        scene = new GameScene();
        // This scene was replaced without calling Quit, yet the purchase made just before it is
        // still there.
        Assert.Equal("IdleGain: 8, next 16, price 19200", scene.Upgrade(SpinnerUpgradeType.IdleGain));
    }

    [Fact]
    public void ChosenSpinnerShowsItsSpritesAndLockedOnesThePlaceholder()
    {
        scene.Customize(true);
        Assert.Contains("Spinners: Classic | Neon | Locked", Screen);
        scene.Customize(false);

        scene.Select(1);
        Assert.StartsWith("Spinner: 0 RPM, Neon |", Screen);
        FastSwipe();
        Assert.StartsWith("Spinner: 500 RPM, Neon (fast) |", Screen);
    }

    [Theory]
    [InlineData(840, 960, 540, 1260, 1)]
    [InlineData(540, 1260, 840, 960, -1)]
    [InlineData(440, 1260, 640, 1260, -1)]
    [InlineData(640, 1260, 440, 1260, 1)]
    [InlineData(840, 960, 840, 960, 0)]
    public void SwipeDirectionGivesTheSignAndATapIsIgnored(float x1, float y1, float x2, float y2, int sign)
    {
        scene.Swipe(x1, y1, x2, y2, .5f);

        // A counter-clockwise swipe spins the spinner positive and a clockwise one negative. Along
        // the top edge, moving right is clockwise.
        Assert.Equal(sign, Math.Sign(SpinnerRpm));
        // A swipe with no movement leaves the speed at 0 and uses no swipe.
        Assert.Contains(sign == 0 ? "Swipes left: 5" : "Swipes left: 4", Screen);
    }

    [Theory]
    [InlineData(840, 960, 540, 1260, 500)]
    [InlineData(540, 1260, 840, 960, -500)]
    public void SpeedIsCappedInBothDirections(float x1, float y1, float x2, float y2, float cap)
    {
        scene.Swipe(x1, y1, x2, y2, .05f);
        // The first fast swipe already passes the cap, so the second shows that the cap holds.
        scene.Swipe(x1, y1, x2, y2, .05f);

        Assert.Equal(cap, SpinnerRpm);
    }

    [Fact]
    public void OnlyFiveSwipesCountInARound()
    {
        GameManager.Instance.Player.HighScore = 1000;
        // Five swipes of 106 RPM give 530, which is capped to 500 with no time passing.
        for (int i = 0; i < 5; i++) scene.Swipe(840, 960, 540, 1260, .5f);
        Assert.Contains("Done: Done", Screen);
        Assert.DoesNotContain("Swipes left", Screen);

        scene.Swipe(540, 1260, 840, 960, .05f);
        // Had the sixth swipe, in the opposite direction, counted, the speed would have fallen
        // well below 500. Staying above 400 shows it was ignored.
        Assert.True(SpinnerRpm > 400);
    }

    [Fact]
    public void SwipesAreIgnoredWhileTheCustomizePanelIsOpen()
    {
        scene.Customize(true);
        FastSwipe();
        Assert.StartsWith("Spinner: 0 RPM", Screen);
        Assert.Contains("Swipes left: 5", Screen);

        scene.Customize(false);
        FastSwipe();
        Assert.Contains("Swipes left: 4", Screen);
    }

    [Fact]
    public void UpgradeValuesAndPricesFollowTheirCurves()
    {
        Assert.Equal("MaximumSpeed: 2, next 4, price 800", scene.Upgrade(SpinnerUpgradeType.MaximumSpeed));
        Assert.Equal("MaximumSpeed: 4, next 7, price 2700", scene.Upgrade(SpinnerUpgradeType.MaximumSpeed));
        Assert.Equal("FrictionReduction: 5, next 10, price 1600", scene.Upgrade(SpinnerUpgradeType.FrictionReduction));
        Assert.Equal("IdleGain: 2, next 4, price 2400", scene.Upgrade(SpinnerUpgradeType.IdleGain));
    }

    [Fact]
    public void TheNextMultiplierNeedsTwiceTheRotations()
    {
        PlayFullRound();
        scene.Collect();
        PlayFullRound();

        // The second round's 138 rotations reading as 69% fit a next threshold of 200.
        Assert.Contains("Progress: 69%", Screen);
        Assert.Contains("Multiplier: x2", Screen);
        Assert.Equal(1, Count("Sound: NewMultiplierUnlocked"));
    }

    [Fact]
    public void VideoRewardCountsAHighScoreUnder50As50()
    {
        GameManager.Instance.Player.HighScore = 10;

        // A high score of 10 is counted as 50, giving 100 coins for the video and 50 for the
        // prize.
        Assert.Equal(100, SpinnerGameManager.Instance.GetCoinsRewardForWatchingVideoAds());
        Assert.Equal(50, SpinnerGameManager.Instance.GetCoinsRewardForFreePrize());
    }

    [Fact]
    public void TheThirdGameOverAsksForARatingAndTheFifthShowsAnAd()
    {
        for (int round = 1; round <= 5; round++)
        {
            SlowSwipe();
            scene.Wait(1.5f);
            scene.Collect();
            // Counts are cumulative, so the rating prompt appears once, in round 3, and is not
            // shown again in rounds 4 or 5.
            Assert.Equal(round >= 3 ? 1 : 0, Count("Rating prompt"));
            Assert.Equal(round == 5 ? 1 : 0, Count("Ad shown: video"));
        }
    }

    [Fact]
    public void GameOverShowsNewBestOnlyWhenTheBestIsBeaten()
    {
        scene.Swipe(840, 960, 540, 1260, .5f);
        scene.Wait(9);
        // 106 RPM stops after about 7.07 s, with 106 × 7.07 / 2 / 60 ≈ 6.2 rotations.
        Assert.Contains("Score: 6 | New best: NEW BEST!", Screen);
        scene.Collect();

        SlowSwipe();
        scene.Wait(1.5f);
        // A score of 0 does not beat the best of 6, so the dialog shows the best instead.
        Assert.Contains("Game over: Score: 0 | Best: BEST: 6", Screen);
    }

    [Theory]
    [InlineData(1000, 3)]
    [InlineData(1001, 5)]
    [InlineData(10001, 8)]
    public void CoinSoundsGrowWithTheReward(int reward, int sounds)
    {
        SpinnerGameManager.Instance.RewardCoins(reward);
        scene.Wait(1.5f);

        // The number of coin sounds steps up as the reward passes 1000 and again as it passes
        // 10000.
        Assert.Equal(sounds, Count("Sound: CoinAdded"));
    }
}
