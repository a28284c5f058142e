// Stand-in for Rewired (Guavaman): every player reads the engine's Input, which holds the console device's axes and buttons.
using System.Collections.Concurrent;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        internal Player(int id) => this.id = id;

        public int id { get; }

        public float GetAxis(string actionName) => Input.GetAxis(actionName);

        public bool GetButtonDown(string actionName) => Input.GetButtonDown(actionName);
    }

    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();

        public sealed class PlayerHelper
        {
            readonly ConcurrentDictionary<int, Player> all = new ConcurrentDictionary<int, Player>();

            public Player GetPlayer(int playerId) => all.GetOrAdd(playerId, id => new Player(id));
        }
    }
}
