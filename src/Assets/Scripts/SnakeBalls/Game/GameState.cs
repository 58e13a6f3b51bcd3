/*
 * Holds the game phase and the replay and challenge-mode flags in static fields that any code may
 * read or set.
 */
namespace SnakeBalls
{
    public enum GameState
    {
        OnStart,
        Playing,
        OnEnd
    }

    public static class PKListener
    {
        public static GameState State;
    }

    public static class GameTool
    {
        public static bool IsReplay;
    }

    public static class ChallengeManager
    {
        public static bool CustomChallengeModel;
    }
}
