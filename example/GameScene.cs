/*
 * Builds a playable scene in code and drives it through EngineLoop. The constructor clears any
 * earlier scene and gives each component its own GameObject. It fills private serialized fields by
 * reflection through Set, and only then runs one frame, so Awake and Start find everything wired.
 * Afterwards each action feeds mouse input or calls into the game and runs frames of 1/60 s, and
 * Show reads the result back as text, printing hud and dialogLabels in the order the labels were
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameFramework.GameStructure;
using GameFramework.GameStructure.Levels;
using GameFramework.UI.Dialogs.Components;
using NORRELIX.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the scene as the editor would have it, sets the serialized fields as
/// Unity's loader does, and plays the player's actions through the engine's frame loop.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Each frame advances game time by this much; Frames turns seconds into a count, e.g. 0.5 s
    /// gives 30 frames.
    /// </summary>
    const float FrameTime = 1 / 60f;

    /// <summary>
    /// A label prints only while its own GameObject is active; dialog labels print only while the
    /// dialog is up.
    /// </summary>
    readonly List<Text> hud = new List<Text>(), dialogLabels = new List<Text>();
    readonly Spinner spinner;
    readonly Image spinnerImage, progressBar;
    readonly GameObject panel, dialog;
    readonly Button openCustomize, closeCustomize, collect;
    readonly SpinnerManager spinners = new SpinnerManager();
    readonly SpinnerItem[] items = { Item("Classic", true), Item("Neon", true), Item("Gold", false) };
    readonly SpinnerItemButton[] itemButtons;

    public GameScene()
    {
        // Must run first: it marks an earlier scene's components destroyed, so cached singleton
        // instances test false and are looked up again, and it reloads PlayerPrefs before Player
        // reads coins and high score from them.
        EngineLoop.Clear();
        // WorldToScreenPoint uses these: at orthographicSize 5 one world unit is 1920 / 10 = 192
        // pixels and the origin maps to (540, 960), the pixel space swipes are given in.
        Screen.width = 1080;
        Screen.height = 1920;
        Screen.dpi = 160;

        var gameManager = Add<GameManager>("GameManager");
        Add<LevelManager>("LevelManager");
        Add<SwipeManager>("SwipeManager");
        // Enum.GetNames lists names in value order, so clip i belongs to SFX value i, as PlaySFX
        // indexes them.
        Set(Add<SoundManager>("SoundManager"), "audioSource", Add<AudioSource>("SFX"),
            "sfxClips", Enum.GetNames(typeof(SFX)).Select(n => new AudioClip { name = n }).ToArray());

        spinnerImage = Add<Image>("Spinner");
        spinner = spinnerImage.gameObject.AddComponent<Spinner>();
        var spinSound = Add<AudioSource>("Spin sound");
        spinSound.clip = new AudioClip { name = "Spin" };
        Set(spinner, "image", spinnerImage, "spinSound", spinSound);

        var coins = Label(hud, "Coins", gameManager.Player.Coins.ToString());
        var rpm = Label(hud, "RPM", "0");
        var swipesLeft = Label(hud, "Swipes left", "5");
        var multiplier = Label(hud, "Multiplier", "x1");
        progressBar = Add<Image>("Progress");
        // The Customize button sits on this label, and the same GameObject is CustomizationUI's
        // controls, so hiding the controls also hides the label and makes Click refuse the button.
        var controls = Label(hud, "Controls", "[Customize]").gameObject;
        openCustomize = controls.AddComponent<Button>();
        panel = Label(hud, "Customize panel", "[Close]").gameObject;
        closeCustomize = panel.AddComponent<Button>();
        panel.SetActive(false);
        openCustomize.onClick = () => panel.SetActive(true);
        closeCustomize.onClick = () => panel.SetActive(false);

        var ui = Set(Add<SpinnerUIHandler>("SpinnerUIHandler"), "lbCoins", coins, "iconCoins", coins.rectTransform,
            "lbRPMSpeed", rpm, "lbNumTurnLeft", swipesLeft, "goNumTurnLeft", swipesLeft.gameObject,
            "lbMultiplier", multiplier, "multiplierRTF", multiplier.rectTransform, "progressbarFillerImage", progressBar,
            "lbUpgradedNotification", Label(hud, "Upgraded", "Multiplier upgraded!"), "lbNewBest", Label(hud, "New best", "New best!"),
            "lbDone", Label(hud, "Done", "Done"), "tipsAnimObj", Label(hud, "Tips", "Swipe around the spinner").gameObject,
            "customizeUI", Set(Add<CustomizationUI>("CustomizationUI"), "panel", panel, "controls", controls));

        var dialogInstance = Add<DialogInstance>("Game over dialog");
        dialog = dialogInstance.gameObject;
        dialog.SetActive(false);
        var score = Label(dialogLabels, "Score", "");
        var newBest = Label(dialogLabels, "New best", "NEW BEST!");
        var best = Label(dialogLabels, "Best", "");
        var dialogMultiplier = Label(dialogLabels, "Multiplier", "");
        var reward = Label(dialogLabels, "Reward", "");
        collect = Label(dialogLabels, "Collect", "[Collect]").gameObject.AddComponent<Button>();
        var gameOver = Set(dialog.AddComponent<SpinnerGameOverUI>(), "DialogInstance", dialogInstance, "TimesPlayedBeforeRatingPrompt", 3,
            "lbScore", score, "lbNewBest", newBest, "lbHighscore", best, "lbReward", reward,
            "lbMultiplier", dialogMultiplier, "goMultiplier", dialogMultiplier.rectTransform, "btnCollect", collect);
        collect.onClick = gameOver.CollectReward;

        Set(Add<SpinnerGameManager>("SpinnerGameManager"), "spinner", spinner,
            "inputHandler", Set(Add<SpinnerInputHandler>("SpinnerInputHandler"), "ratio", 20f), "spinnerCamera", Add<Camera>("Main Camera"),
            "uiHandler", ui, "lbSpeed", rpm, "lbNumTurnLeft", swipesLeft, "gameConfig", ScriptableObject.CreateInstance<SpinnerGameConfiguration>());

        var locked = new Sprite { name = "Locked" };
        itemButtons = items.Select(item => Set(Add<SpinnerItemButton>(item.name + " button"),
            "GameItem", item, "DisplayImage", Add<Image>(item.name + " image"), "defaultSprite", locked)).ToArray();
        spinners.Selected = items[0];

        // Awake for every component, then Start, then Update, all after the fields above are set;
        // without this frame the first Show would come before any script started.
        EngineLoop.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        for (int i = Frames(seconds); i > 0; i--) EngineLoop.Frame(FrameTime);
    }

    /// <summary>
    /// A mouse drag in screen pixels, let go at the end point after that time.
    /// </summary>
    public void Swipe(float x1, float y1, float x2, float y2, float seconds)
    {
        // A press at the start in its own frame, then steps frames moving along the line: 0.05 s
        // gives 3 steps at one third, two thirds and the end, 4 frames in all, released only on
        // the last.
        int steps = Frames(seconds);
        Mouse(x1, y1, true);
        for (int i = 1; i <= steps; i++) Mouse(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, i < steps);
    }

    // Each action below is taken during a frame, as a click is, and the frame then runs its course.
    public void Customize(bool open) => Click(open ? openCustomize : closeCustomize);

    /// <summary>
    /// An index outside items throws IndexOutOfRangeException before any frame runs, which Program
    /// reports as an unknown action.
    /// </summary>
    public void Select(int index) => Then(() => spinners.Selected = items[index]);

    public void Collect() => Click(collect);

    public void Video() => Then(SpinnerGameManager.Instance.AddCoinsAfterWatchVideoAds);

    public void Prize() => Then(() => SpinnerGameManager.Instance.RewardCoins(SpinnerGameManager.Instance.GetCoinsRewardForFreePrize()));

    public void Quit() => EngineLoop.Quit();

    public string Upgrade(SpinnerUpgradeType type)
    {
        var manager = SpinnerGameManager.Instance;
        Then(() => manager.UpgradeSpinner(type));
        return $"{type}: {manager.GetCurrentSpinnerUpgradeValue(type)}, next {manager.GetNextSpinnerUpgradeValue(type)}, price {manager.GetPriceForNextSpinnerUpgrade(type)}";
    }

    /// <summary>
    /// What the screen shows: the spinner, the active labels, the customize panel and the dialog.
    /// </summary>
    public string Show()
    {
        // Sprites print by name through Object.ToString, and F0 rounds: a fillAmount of 0.456
        // shows as 46%.
        var lines = new List<string>
        {
            $"Spinner: {spinner.CurrentRPM:F0} RPM, {spinnerImage.sprite} | Score: {GameManager.Instance.Player.Score} | Progress: {progressBar.fillAmount * 100:F0}%",
            Labels(hud)
        };
        if (panel.activeSelf) lines.Add("Spinners: " + string.Join(" | ", itemButtons.Select(b => b.DisplayImage.sprite)));
        if (dialog.activeSelf) lines.Add("Game over: " + Labels(dialogLabels));
        return string.Join(Environment.NewLine, lines);
    }

    static string Labels(List<Text> labels) =>
        string.Join(" | ", labels.Where(l => l.gameObject.activeSelf).Select(l => l.name + ": " + l.text));

    static int Frames(float seconds) => Math.Max(1, (int)Math.Round(seconds / FrameTime));

    static void Mouse(float x, float y, bool held)
    {
        // Set before the frame so each Update in it reads this state; Frame then copies held into
        // wasHeld, which the next frame's down and up checks compare against.
        EngineLoop.SetMouse(new Vector2(x, y), held);
        EngineLoop.Frame(FrameTime);
    }

    static void Click(Button button)
    {
        // Only the button's own GameObject is checked; a hidden button is logged and no frame
        // runs.
        if (button.gameObject.activeSelf) Then(button.onClick);
        else Debug.Log(button.name + " is not on screen");
    }

    static void Then(Action action)
    {
        // The frame after the action is what delivers messages queued on GameManager, whose Update
        // hands them out, so their effects show in the next Show.
        action();
        EngineLoop.Frame(FrameTime);
    }

    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static T Set<T>(T target, params object[] fields)
    {
        // Pairs are looked up on the static type T: inherited public fields are found, a base
        // class's private ones are not; an unknown name gives null and a NullReferenceException, a
        // mistyped value an ArgumentException.
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        return target;
    }

    static Text Label(List<Text> list, string name, string text)
    {
        var label = Add<Text>(name);
        label.text = text;
        list.Add(label);
        return label;
    }

    static SpinnerItem Item(string name, bool unlocked)
    {
        var item = ScriptableObject.CreateInstance<SpinnerItem>();
        item.name = name;
        item.IsUnlocked = unlocked;
        item.Sprite = item.normalSprite = new Sprite { name = name };
        item.highspeedSprite = new Sprite { name = name + " (fast)" };
        return item;
    }
}
