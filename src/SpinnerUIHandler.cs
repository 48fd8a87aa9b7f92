/*
 * Drives the in-round HUD: the RPM readout, the progress bar toward the next multiplier, turns
 * left, the new-best and done notices, and the coin reward animation. The manager calls Initialize
 * once, StartNewRound at each round start to reset flags and read the threshold, and UpdateUI
 * every frame. UpdateUI polls the manager rather than receiving values. Flags stop each notice and
 * the multiplier animation from retriggering frame after frame.
 */
using DG.Tweening;
using GameFramework.GameObjects.Components;
using GameFramework.GameStructure;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpinnerUIHandler : MonoBehaviour
{
    [SerializeField] Text lbCoins;
    [SerializeField] RectTransform iconCoins;

    [Header("Round information")]

    [SerializeField] Text lbRPMSpeed;

    [SerializeField] Text lbNumTurnLeft;
    [SerializeField] GameObject goNumTurnLeft;

    [SerializeField] Text lbMultiplier;


    // RectTransform of the icon of multiplier
    [SerializeField] RectTransform multiplierRTF;
    [SerializeField] Image progressbarFillerImage;

    [Header("Effects and Notifications")]

    [SerializeField] Text lbUpgradedNotification;

    [SerializeField] Text lbNewBest;
    [SerializeField] Text lbDone;
    [SerializeField] GameObject tipsAnimObj;

    [Header("Bottom bars")]

    [SerializeField] CustomizationUI customizeUI;

    /// <summary>
    /// Rounds needed for the next multiplier, cached at round start and after each multiplier
    /// animation. The progress bar divides by it.
    /// </summary>
    int spinForNextMultiplier;

    SpinnerGameManager manager;


    bool isPlayingMultiplierAnimation;
    bool isOutOfTurn;
    bool hasNewHiScore;

    public void UpdateUI()
    {
        lbRPMSpeed.text = manager.GetCurrentSpeed().ToString("F0");

        // Example: 150 rounds against 200 needed fills 0.75 of the bar.
        float progress = Mathf.Clamp01((float)manager.GetCurrentRoundSpinned() / spinForNextMultiplier);
        progressbarFillerImage.fillAmount = progress;

        // Animate the increase of the multiplier & new threshold for multiplier
        if (progress == 1 && !isPlayingMultiplierAnimation)
        {
            // The manager has already raised the multiplier earlier in the same frame. The flag
            // stops a new coroutine from starting every frame during the 0.25 s wait.
            ApplyNewMultiplier();
        }

        // Once a new best is shown, the turns-left counter and the done notice stop updating for
        // the rest of the round.
        if (hasNewHiScore == false)
        {

            int numSpinLeft = manager.GetNumSpinLeft();

            if (!isOutOfTurn)
            {
                // isOutOfTurn makes ShowDone run once, when the last swipe has been used.
                if (numSpinLeft <= 0)
                {
                    isOutOfTurn = true;
                    ShowDone();
                }
                else
                {
                    lbNumTurnLeft.text = numSpinLeft.ToString();
                }   
            }
        }

    }

    public bool HasDialogOpen()
    {
        return customizeUI.IsOpened;
    }

    public void ApplyNewMultiplier()
    {
        StartCoroutine(C_ApplyNewMultiplier());
    }

    IEnumerator C_ApplyNewMultiplier()
    {
        isPlayingMultiplierAnimation = true;

        // Punch Scale for Multiplier to be more juicy
        multiplierRTF.DOPunchScale(Vector3.one * 1.38f, .3f, 1).Play();
        yield return new WaitForSeconds(.25f);

        // Read after the wait, so the bar restarts against the doubled threshold.
        spinForNextMultiplier = manager.GetSpinToUnlockNextMultiplier();
        lbMultiplier.text = string.Format("x{0}", manager.GetCurrentMultiplier());

        float progress = Mathf.Clamp01((float)manager.GetCurrentRoundSpinned() / spinForNextMultiplier);
        progressbarFillerImage.fillAmount = progress;
        isPlayingMultiplierAnimation = false;
        lbUpgradedNotification.gameObject.SetActive(true);
    }

    public void Initialize(SpinnerGameManager manager)
    {
        this.manager = manager;
    }

    public void ShowTips()
    {
        lbDone.gameObject.SetActive(false);
        tipsAnimObj.SetActive(true);
        lbNewBest.gameObject.SetActive(false);
    }

    public void ShowNewBest()
    {
        hasNewHiScore = true;
        lbDone.gameObject.SetActive(false);
        tipsAnimObj.SetActive(false);
        lbNewBest.gameObject.SetActive(true);
        // Hides the turns-left counter, which UpdateUI also stops refreshing after this.
        goNumTurnLeft.SetActive(false);
    }

    public void ShowDone()
    {
        tipsAnimObj.SetActive(false);
        lbDone.gameObject.SetActive(true);
        lbNewBest.gameObject.SetActive(false);
        goNumTurnLeft.SetActive(false);
    }

    public void StartNewRound()
    {
        lbUpgradedNotification.gameObject.SetActive(false);
        lbNewBest.gameObject.SetActive(false);
        lbDone.gameObject.SetActive(false);
        goNumTurnLeft.SetActive(true);
        tipsAnimObj.SetActive(true);
        progressbarFillerImage.fillAmount = 0;

        spinForNextMultiplier = manager.GetSpinToUnlockNextMultiplier();
        lbMultiplier.text = string.Format("x{0}", manager.GetCurrentMultiplier());
        isPlayingMultiplierAnimation = false;
        isOutOfTurn = false;
        hasNewHiScore = false;

        customizeUI.ShowControls();
    }

    internal void SetupUIForPlayingState()
    {
        customizeUI.HideControls();
    }

    public void EndRound()
    {

    }

    public void ShowRewardCoinsAnimation(int rewardCoins)
    {
        var duration = 1.2f;
        int step;
        // Larger rewards get more punches and coin sounds: 15000 coins gives 8 steps, 5000 gives 5
        // and 500 gives 3.
        if (rewardCoins > 10000)
        {
            step = 8;
        }
        else if (rewardCoins > 1000)
        {
            step = 5;
        }
        else
        {
            step = 3;
        }
        StartCoroutine(C_PlayRewardCoinsAnimation(duration, step));
    }

    IEnumerator C_PlayRewardCoinsAnimation(float duration, int step)
    {
       
        // With 8 steps over 1.2 s, a coin sound plays every 0.15 s.
        WaitForSeconds toWait = new WaitForSeconds(duration / step);
        // The coin label scrambles to the balance after RewardCoins has already added the reward.
        lbCoins.DOText(GameManager.Instance.Player.Coins.ToString(), duration, false, ScrambleMode.Numerals).Play();

        iconCoins.DOPunchScale(Vector3.one * 1.5f, duration, step).Play();
        for (int i = 0; i < step; i++)
        {
            yield return toWait;
            SoundManager.Instance.PlaySFX(SFX.CoinAdded);
        }
    }
}
