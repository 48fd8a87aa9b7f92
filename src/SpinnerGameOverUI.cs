/*
 * Game-over dialog for a spin round. Show stores the round's score, computes the coin reward as
 * the score times the current multiplier, and starts two coroutines: one animates the score and
 * the other reveals the multiplier, the reward and the collect button. CollectReward pays the
 * coins, saves, starts a new round and closes the dialog, so the next round starts from that
 * button.
 */
using DG.Tweening;
using NORRELIX.Utilities;
using GameFramework.Social;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Advertisement = UnityEngine.Advertisements.Advertisement;
using GameFramework.GameObjects.Components;
using GameFramework.UI.Dialogs.Components;
using GameFramework.GameStructure;
using GameFramework.Preferences;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class SpinnerGameOverUI : GameOver
{
    [SerializeField] Text lbScore, lbNewBest, lbHighscore;

    [SerializeField] Text lbReward;
    [SerializeField] Text lbMultiplier;
    [SerializeField] RectTransform goMultiplier;
    [SerializeField] Button btnCollect;

    int numGameOver;
    int rewardCoins;

    public float scoreAnimationDuration = 1.2f;

    Vector3 startScale = new Vector3(.5f, .5f);

    public override void Show(bool isWon)
    {
        var level = GameManager.Instance.Levels.Selected;

        level.Score = GameManager.Instance.Player.Score;

        lbNewBest.gameObject.SetActive(false);
        // The reward widgets start hidden on each show and are revealed by C_ShowRewardAnimation.
        btnCollect.gameObject.SetActive(false);
        goMultiplier.gameObject.SetActive(false);

        DialogInstance.Show(null, null, null, null, null, null, null, null, false, DialogInstance.DialogButtonsType.Custom, null);

        if (GameManager.Instance.TimesPlayedForRatingPrompt == TimesPlayedBeforeRatingPrompt)
        {
            GameFeedback feedback = new GameFeedback();
            feedback.GameFeedbackAssumeTheyLikeOptional();
        }

        Analytics.CustomEvent("GameOver", new Dictionary<string, object> { { "score", level.Score } });

        GameManager.Instance.Player.UpdatePlayerPrefs();

        level.UpdatePlayerPrefs();

        // Save all data
        PreferencesFactory.Save();

        // Get current multiplier value
        lbMultiplier.text = string.Format("x{0}", SpinnerGameManager.Instance.GetCurrentMultiplier());
        // Get reward from Multiplier * Points earned during round
        rewardCoins = GameManager.Instance.Player.Score * SpinnerGameManager.Instance.GetCurrentMultiplier();

        numGameOver++;
        // Counts shows on this instance. Every fifth game over plays a video ad, and then the
        // count restarts.
        if (numGameOver >= 5)
        {
            Advertisement.Show("video");
            numGameOver = 0;
        }

        StartCoroutine(C_ShowScoreAnimation());
        // Both coroutines run at once, so the reward sequence does not wait for the score
        // animation to finish.
        StartCoroutine(C_ShowRewardAnimation(scoreAnimationDuration));
    }

    private IEnumerator C_ShowScoreAnimation()
    {
        yield return null;
        var score = GameManager.Instance.Player.Score;
        lbScore.DOText(score.ToString(), scoreAnimationDuration, false, ScrambleMode.Numerals).Play();
        yield return new WaitForSeconds(scoreAnimationDuration);

        // HighScore was already raised in EndRound, so a value that differs from OldHighScore
        // marks a new best.
        if (GameManager.Instance.Player.OldHighScore != GameManager.Instance.Player.HighScore)
        {
            lbHighscore.gameObject.SetActive(false);
            lbNewBest.gameObject.SetActive(true);
            lbNewBest.rectTransform.DOShakeScale(.4f, 2, 3).Play();
        }
        else
        {
            lbNewBest.gameObject.SetActive(false);
            lbHighscore.gameObject.SetActive(true);
            lbHighscore.text = string.Format("BEST: {0}", GameManager.Instance.Player.HighScore);
        }
    }

    private IEnumerator C_ShowRewardAnimation(float delay)
    {
        yield return null;
        yield return new WaitForSeconds(0.1f);
        goMultiplier.gameObject.SetActive(true);
        goMultiplier.localScale = startScale;
        goMultiplier.DOScale(Vector3.one, .25f).Play();

        yield return new WaitForSeconds(0.1f);

        // The reward label scrambles to its final value, 0.1 s after the multiplier badge starts
        // to scale in.
        lbReward.DOText(rewardCoins.ToString(), scoreAnimationDuration, false, ScrambleMode.Numerals).Play();

        yield return new WaitForSeconds(0.1f);

        btnCollect.gameObject.SetActive(true);
        btnCollect.transform.localScale = startScale;
        btnCollect.transform.DOScale(Vector3.one, .25f).Play();
    }

    public void CollectReward()
    {
        // rewardCoins was set in Show; for example, a score of 150 at x2 gives 300. RewardCoins
        // adds the coins and plays the HUD coin animation before progress is saved.
        SpinnerGameManager.Instance.RewardCoins(rewardCoins);

        GameManager.Instance.Player.UpdatePlayerPrefs();
        // Save all data
        PreferencesFactory.Save();

        SpinnerGameManager.Instance.StartNewRound();

        DialogInstance.Done();
    }

    public void OpenFacebookPage()
    {
    }
}
