// Stand-in for Rewired.ReInput (Rewired input library, not available here): players and actions read from rewired_input.txt, input fed by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace Rewired
{
    public static class ReInput
    {
        private static PlayerHelper _players;
        private static MappingHelper _mapping;

        internal static readonly Controller keyboard = new Controller(ControllerType.Keyboard);
        internal static readonly Controller mouse = new Controller(ControllerType.Mouse);

        public static PlayerHelper players
        {
            // Here the first read of players or mapping loads the players and actions from the
            // rewired_input.txt resource embedded in this assembly, whereas Rewired takes them
            // from the Input Manager set up in the scene.
            get { Load(); return _players; }
        }

        public static MappingHelper mapping
        {
            get { Load(); return _mapping; }
        }

        /// <summary>
        /// Host input: presses an action (any of its names) for a player from the next frame, held for the seconds given (at least one frame).
        /// A trailing '-' gives the axis value -1, no sign or a trailing '+' gives +1. False for an unknown action or player.
        /// </summary>
        public static bool Press(string actionName, int playerId, float seconds)
        {
            float value = 1f;
            if (actionName.EndsWith("-") || actionName.EndsWith("+"))
            {
                value = actionName.EndsWith("-") ? -1f : 1f;
                actionName = actionName.Substring(0, actionName.Length - 1);
            }
            InputAction action = mapping.GetAction(actionName);
            Player player = players.GetPlayer(playerId);
            if (action == null || player == null)
            {
                return false;
            }
            // Seconds become frames at a fixed 60 per second, whatever the real frame rate: 0.5
            // gives 30 frames, and 0.001 rounds to 0 and is raised to 1.
            int frames = Math.Max(1, (int)Math.Round(seconds * 60f, MidpointRounding.AwayFromZero));
            player.Press(action.id, value, frames);
            return true;
        }

        /// <summary>Drops every press and gives each player back its starting controllers.</summary>
        public static void Reset()
        {
            foreach (Player p in players.allPlayers)
            {
                p.Reset();
            }
        }

        private static void Load()
        {
            if (_players != null)
            {
                return;
            }
            List<Player> list = new List<Player>();
            Player system = null;
            List<InputAction> actions = new List<InputAction>();
            List<string[]> keys = new List<string[]>();
            using (Stream s = typeof(ReInput).Assembly.GetManifestResourceStream("Rewired.rewired_input.txt"))
            using (StreamReader reader = new StreamReader(s))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    string[] f = line.Split('|');
                    string kind = f[0].Trim();
                    int id = int.Parse(f[1].Trim());
                    string name = f[2].Trim();
                    string[] more = f.Length > 3 ? SplitList(f[3]) : new string[0];
                    if (kind == "action")
                    {
                        actions.Add(new InputAction(id, name, more));
                        keys.Add(f.Length > 4 ? SplitList(f[4]) : new string[0]);
                    }
                    else if (kind == "system")
                    {
                        system = new Player(id, name, more);
                    }
                    else
                    {
                        list.Add(new Player(id, name, more));
                    }
                }
            }
            foreach (Player p in list)
            {
                if (Array.IndexOf(p.startControllers, "keyboard") < 0)
                {
                    continue;
                }
                for (int i = 0; i < actions.Count; i++)
                {
                    foreach (string key in keys[i])
                    {
                        p.keyboardMaps.Add(new ActionElementMap(actions[i].id, key, AxisRange.Full));
                    }
                }
            }
            _mapping = new MappingHelper(actions);
            _players = new PlayerHelper(list, system);
        }

        private static string[] SplitList(string field)
        {
            List<string> items = new List<string>();
            foreach (string item in field.Split(','))
            {
                if (item.Trim().Length > 0)
                {
                    items.Add(item.Trim());
                }
            }
            return items.ToArray();
        }

        public sealed class PlayerHelper
        {
            private readonly List<Player> _list;
            internal readonly List<Player> allPlayers;

            internal PlayerHelper(List<Player> list, Player system)
            {
                _list = list;
                allPlayers = new List<Player>(list);
                if (system != null)
                {
                    allPlayers.Add(system);
                }
                Players = list.AsReadOnly();
            }

            /// <summary>The players without the System player.</summary>
            public IList<Player> Players { get; }

            public int playerCount => _list.Count;

            /// <summary>By id; the System player too. Null for an unknown id.</summary>
            public Player GetPlayer(int playerId)
            {
                return allPlayers.Find(p => p.id == playerId);
            }
        }

        public sealed class MappingHelper
        {
            private readonly Dictionary<string, InputAction> _byName = new Dictionary<string, InputAction>();

            internal MappingHelper(List<InputAction> actions)
            {
                Actions = actions.AsReadOnly();
                foreach (InputAction a in actions)
                {
                    _byName[a.name] = a;
                    foreach (string other in a.otherNames)
                    {
                        _byName[other] = a;
                    }
                }
            }

            /// <summary>Every action of the input data, in its order.</summary>
            public IList<InputAction> Actions { get; }

            /// <summary>By its name or any of its other names; null if none has it.</summary>
            public InputAction GetAction(string actionName)
            {
                InputAction action;
                return actionName != null && _byName.TryGetValue(actionName, out action) ? action : null;
            }
        }
    }
}
