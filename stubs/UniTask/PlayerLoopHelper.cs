// Stand-in for UniTask's PlayerLoopHelper (Cysharp): runs steps on the engine's frame loop; the other plug-in stand-ins share it.
using System;
using UnityEngine.StandIn;

namespace Cysharp.Threading.Tasks
{
    internal static class PlayerLoopHelper
    {
        /// Calls step once per frame on the loop thread, from the next frame on, until it returns false;
        /// early steps run before the scripts' Update, as UniTask's own waits do.
        public static void AddAction(Func<bool> step, bool early = false)
        {
            Action tick = null;
            tick = () =>
            {
                if (!step())
                {
                    Engine.Frame -= tick;
                    Engine.EarlyFrame -= tick;
                }
            };
            if (early)
            {
                Engine.EarlyFrame += tick;
            }
            else
            {
                Engine.Frame += tick;
            }
        }

        public static void NextFrame(Action action) => AddAction(() =>
        {
            action();
            return false;
        });
    }
}
