/*
 * Process-wide input mode string that starts as InputMode.PLAYER_MOVE; any caller may change it.
 */
namespace TorraRex
{
    public static class SWInput
    {
        public static string GetInputMode() => mode;

        public static void SetInputMode(string m) => mode = m;

        static string mode = InputMode.PLAYER_MOVE;
    }
}
