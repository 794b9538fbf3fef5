// Stand-in for Rewired.Player (Rewired input library, not available here): reads the presses the host feeds through ReInput.Press.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        private sealed class Hold
        {
            public int frame;
            public int frames;
            public float value;
        }

        private readonly Dictionary<int, Hold> _holds = new Dictionary<int, Hold>();
        internal readonly string[] startControllers;
        internal readonly List<ActionElementMap> keyboardMaps = new List<ActionElementMap>();
        internal Controller lastActiveController;

        internal Player(int id, string name, string[] startControllers)
        {
            this.id = id;
            this.name = name;
            this.startControllers = startControllers;
            controllers = new ControllerHelper(this);
            Reset();
        }

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        // The host presses between frames; EngineLoop.RunFrame counts the frame up first, so the press starts on the next one.
        internal void Press(int actionId, float value, int frames)
        {
            _holds[actionId] = new Hold { frame = Time.frameCount + 1, frames = frames, value = value };
            lastActiveController = ReInput.keyboard;
        }

        internal void Reset()
        {
            _holds.Clear();
            lastActiveController = null;
            controllers.hasKeyboard = Array.IndexOf(startControllers, "keyboard") >= 0;
            controllers.hasMouse = Array.IndexOf(startControllers, "mouse") >= 0;
        }

        public float GetAxis(int actionId)
        {
            Hold h;
            if (!_holds.TryGetValue(actionId, out h))
            {
                return 0f;
            }
            int f = Time.frameCount;
            return f >= h.frame && f < h.frame + h.frames ? h.value : 0f;
        }

        public bool GetButton(int actionId)
        {
            return GetAxis(actionId) != 0f;
        }

        public bool GetButtonDown(int actionId)
        {
            Hold h;
            return _holds.TryGetValue(actionId, out h) && h.frame == Time.frameCount;
        }

        public float GetAxis(string actionName)
        {
            return GetAxis(IdOf(actionName));
        }

        public bool GetButton(string actionName)
        {
            return GetButton(IdOf(actionName));
        }

        public bool GetButtonDown(string actionName)
        {
            return GetButtonDown(IdOf(actionName));
        }

        private static int IdOf(string actionName)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            return action != null ? action.id : -1;
        }

        public sealed class ControllerHelper
        {
            private readonly Player _player;

            internal ControllerHelper(Player player)
            {
                _player = player;
                maps = new MapHelper(this);
            }

            public bool hasKeyboard { get; set; }
            public bool hasMouse { get; set; }
            public Controller Keyboard => ReInput.keyboard;
            public Controller Mouse => ReInput.mouse;

            /// <summary>No joystick is plugged in.</summary>
            public IList<Joystick> Joysticks { get; } = new Joystick[0];
            public int joystickCount => Joysticks.Count;
            public MapHelper maps { get; }

            /// <summary>Null until this player presses something; then the keyboard.</summary>
            public Controller GetLastActiveController()
            {
                return _player.lastActiveController;
            }

            public sealed class MapHelper
            {
                private readonly ControllerHelper _helper;

                internal MapHelper(ControllerHelper helper)
                {
                    _helper = helper;
                }

                /// <summary>Adds this player's maps of the action on the controller to results; returns how many.</summary>
                public int GetElementMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps, List<ActionElementMap> results)
                {
                    // Unlike Rewired, this stub ignores skipDisabledMaps and only ever returns
                    // keyboard maps, so a mouse controller always gives zero results; Rewired
                    // skips disabled maps when the flag is set.
                    int count = 0;
                    if (controller == ReInput.keyboard && _helper.hasKeyboard)
                    {
                        foreach (ActionElementMap map in _helper._player.keyboardMaps)
                        {
                            if (map.actionId == actionId)
                            {
                                results.Add(map);
                                count++;
                            }
                        }
                    }
                    return count;
                }

                public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
                {
                    List<ActionElementMap> results = new List<ActionElementMap>();
                    return GetElementMapsWithAction(controller, actionId, skipDisabledMaps, results) > 0 ? results[0] : null;
                }
            }
        }
    }
}
