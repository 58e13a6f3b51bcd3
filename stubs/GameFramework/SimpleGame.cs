// Replacement for the GameFramework SimpleGame template: play, pause and game over, sent to each GameBehaviour.
using System;
using System.Collections;
using UnityEngine;

namespace GameFramework.SimpleGame
{
    public class GameBehaviour : MonoBehaviour
    {
        public static bool firstLevelLoad { get; internal set; } = true;

        void Awake() => OnAwake();
        void Start() => OnStart();
        protected virtual void OnAwake() { }
        protected virtual void OnStart() { }
        protected virtual void OnLoadGame() { }
        protected virtual void OnGameOver() { }
    }

    public class Game
    {
        public static readonly Game Instance = new Game();
        public bool IsPause { get; set; }
        public bool IsPlaying { get; set; }

        public void CallFirstLoadGame()
        {
            if (GameBehaviour.firstLevelLoad)
            {
                Send("OnLoadGame");
                GameBehaviour.firstLevelLoad = false;
            }
        }

        public void GameStart() => IsPlaying = true;

        static void Send(string message)
        {
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<GameBehaviour>())
            {
                behaviour.SendMessage(message);
            }
        }

        public void GameOver()
        {
            IsPlaying = false;
            Send("OnGameOver");
        }

        public void PauseGame()
        {
            IsPause = !IsPause;
            Time.timeScale = IsPause ? 0 : 1;
        }

        public void Restart()
        {
            IsPause = false;
            Time.timeScale = 1;
            Send("OnLoadGame");
        }
    }

    public class ContinueManager
    {
        public static readonly ContinueManager Instance = new ContinueManager();

        public void OnRewardedAdEnd(bool watched)
        {
            if (watched)
            {
                Game.Instance.GameStart();
            }
        }
    }

    public static class ScoreManager
    {
        public static Action onBestScoreChange;
    }
}

namespace GameFramework
{
    public class Timer : MonoBehaviour
    {
        static Timer instance;

        public static void DelayToDo(Action action, float seconds)
        {
            if (instance == null)
            {
                instance = new GameObject("[Timer]").AddComponent<Timer>();
            }
            instance.StartCoroutine(Delay(action, seconds));
        }

        static IEnumerator Delay(Action action, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
