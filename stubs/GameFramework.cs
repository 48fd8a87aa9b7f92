// Small replacement for the GameFramework asset: only the members that the game's scripts call.
using System;
using System.Collections.Generic;
using GameFramework.GameObjects.Components;
using GameFramework.GameStructure.GameItems.ObjectModel;
using GameFramework.GameStructure.Levels;
using GameFramework.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework.GameObjects.Components
{
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        static T instance;

        public static T Instance => instance ? instance : instance = FindObjectOfType<T>();
    }
}

namespace GameFramework.Messaging
{
    public abstract class BaseMessage { }
}

namespace GameFramework.GameStructure
{
    public class GameManager : Singleton<GameManager>
    {
        public Player Player = new Player();
        public GameItemManager<Level, GameItem> Levels = new GameItemManager<Level, GameItem> { Selected = ScriptableObject.CreateInstance<Level>() };
        public int TimesPlayedForRatingPrompt;

        readonly List<BaseMessage> queue = new List<BaseMessage>();
        readonly List<Action<BaseMessage>> listeners = new List<Action<BaseMessage>>();

        /// <summary>
        /// The message reaches the listeners on the next frame.
        /// </summary>
        public static void SafeQueueMessage(BaseMessage message) => Instance.queue.Add(message);

        public static void SafeAddListener<T>(Action<T> listener) where T : BaseMessage =>
            Instance.listeners.Add(message => { if (message is T typed) listener(typed); });

        void Update()
        {
            var messages = queue.ToArray();
            queue.Clear();
            foreach (var message in messages)
                foreach (var listener in listeners.ToArray()) listener(message);
        }
    }

    public class Player
    {
        public int Score, OldHighScore;
        public int HighScore = PlayerPrefs.GetInt("Player.HighScore");
        public int Coins = PlayerPrefs.GetInt("Player.Coins");

        public void AddCoins(int coins) => Coins += coins;

        public void UpdatePlayerPrefs()
        {
            PlayerPrefs.SetInt("Player.HighScore", HighScore);
            PlayerPrefs.SetInt("Player.Coins", Coins);
        }
    }
}

namespace GameFramework.GameStructure.GameItems.ObjectModel
{
    public class GameItem : ScriptableObject
    {
        public int Number;
        public bool IsUnlocked;
        public Sprite Sprite;

        public virtual string IdentifierBase => "Item";
        public virtual string IdentifierBasePrefs => "I";
    }

    public class GameItemManager<T, TParent> where T : GameItem
    {
        T selected;

        public T Selected
        {
            get => selected;
            set
            {
                var old = selected;
                selected = value;
                if (value != old) OnSelectedChanged(value, old);
            }
        }

        public virtual void OnSelectedChanged(T newSelection, T oldSelection) { }
    }
}

namespace GameFramework.GameStructure.Levels
{
    public class Level : GameItem
    {
        public int Score;

        public override string IdentifierBasePrefs => "L";

        public void UpdatePlayerPrefs() => PlayerPrefs.SetInt(IdentifierBasePrefs + Number + ".Score", Score);
    }

    public class LevelManager : Singleton<LevelManager>
    {
        public void StartLevel()
        {
            var player = GameManager.Instance.Player;
            player.OldHighScore = player.HighScore;
        }

        public void EndLevel(bool isWon) => GameManager.Instance.TimesPlayedForRatingPrompt++;
    }
}

namespace GameFramework.GameStructure.Characters.Components
{
    public class CharacterButton : MonoBehaviour
    {
        public GameItem GameItem;
        public Image DisplayImage;

        protected void Start() => SetupDisplay();

        public virtual void SetupDisplay() => DisplayImage.sprite = GameItem.Sprite;
    }
}

namespace GameFramework.UI.Dialogs.Components
{
    public class DialogInstance : MonoBehaviour
    {
        public enum DialogButtonsType { Custom }

        /// <summary>
        /// Every argument is ignored in this stub and the dialog is only activated, whereas
        /// GameFramework's dialog shows the given title and text.
        /// </summary>
        public void Show(string title, string text, string text2, Sprite sprite, Action<DialogInstance> doneCallback, string titleKey,
            string textKey, string text2Key, bool translate, DialogButtonsType dialogButtons, GameObject content) => gameObject.SetActive(true);

        public void Done() => gameObject.SetActive(false);
    }

    public abstract class GameOver : Singleton<GameOver>
    {
        public DialogInstance DialogInstance;
        public int TimesPlayedBeforeRatingPrompt;

        public abstract void Show(bool isWon);
    }
}

namespace GameFramework.Preferences
{
    public static class PreferencesFactory
    {
        public static void Save() => PlayerPrefs.Save();
    }
}

namespace GameFramework.Social
{
    /// <summary>
    /// Stand-in for the store's rating prompt: it prints that the player was asked.
    /// </summary>
    public class GameFeedback
    {
        public void GameFeedbackAssumeTheyLikeOptional() => Debug.Log("Rating prompt: the player is asked to rate the game");
    }
}
