/*
 * The SDK's own cheat codes. DealCommand returns true when the SDK handled the code itself, so
 * the game skips it; the SDK has no codes of its own, so every code is left to the game.
 */
namespace RalbeVex.Public
{
    public class AY_Backdoor
    {
        public static bool DealCommand(string command)
        {
            return false;
        }
    }
}
