// Stand-in for the XNA Framework 3.1 pads and keyboard (Microsoft.Xna.Framework.Input). Four pads,
// all connected. Game.Run hands each input line to GamePad.SetFrame: its tokens name the buttons
// held during that frame ("A", "Start", "DPadDown", ...), "LeftThumbstickLeft/Right/Up/Down" push
// the left stick fully that way, and a "2:" prefix names pads 2 to 4 (pad 1 without one). The
// keyboard reports no keys.
using System;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 0x1,
        DPadDown = 0x2,
        DPadLeft = 0x4,
        DPadRight = 0x8,
        Start = 0x10,
        Back = 0x20,
        LeftShoulder = 0x100,
        RightShoulder = 0x200,
        A = 0x1000,
        B = 0x2000,
        X = 0x4000,
        Y = 0x8000,
        LeftThumbstickLeft = 0x200000,
        RightTrigger = 0x400000,
        LeftTrigger = 0x800000,
        LeftThumbstickUp = 0x10000000,
        LeftThumbstickDown = 0x20000000,
        LeftThumbstickRight = 0x40000000
    }

    public struct GamePadThumbSticks
    {
        private readonly Vector2 left;

        public GamePadThumbSticks(Vector2 leftThumbstick) { left = leftThumbstick; }

        public Vector2 Left { get { return left; } }
    }

    public struct GamePadState
    {
        private readonly Buttons buttons;
        private readonly bool connected;

        public GamePadState(Buttons buttons, bool connected)
        {
            this.buttons = buttons;
            this.connected = connected;
        }

        public bool IsConnected { get { return connected; } }

        /// <summary>
        /// The stick is pushed fully in each held thumbstick direction.
        /// </summary>
        public GamePadThumbSticks ThumbSticks
        {
            get
            {
                float x = (IsButtonDown(Buttons.LeftThumbstickRight) ? 1 : 0) - (IsButtonDown(Buttons.LeftThumbstickLeft) ? 1 : 0);
                float y = (IsButtonDown(Buttons.LeftThumbstickUp) ? 1 : 0) - (IsButtonDown(Buttons.LeftThumbstickDown) ? 1 : 0);
                return new GamePadThumbSticks(new Vector2(x, y));
            }
        }

        public bool IsButtonDown(Buttons button) { return (buttons & button) == button; }

        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public static class GamePad
    {
        private static readonly GamePadState[] states = new GamePadState[4];

        public static GamePadState GetState(PlayerIndex playerIndex) { return states[(int)playerIndex]; }

        /// <summary>
        /// Sets the four pads from one input line. Unknown tokens are reported and ignored.
        /// </summary>
        internal static void SetFrame(string line)
        {
            Buttons[] held = new Buttons[4];
            foreach (string token in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int pad = 0;
                string name = token;
                int colon = token.IndexOf(':');
                if (colon > 0 && int.TryParse(token.Substring(0, colon), out pad) && pad >= 1 && pad <= 4)
                {
                    pad--;
                    name = token.Substring(colon + 1);
                }
                else
                {
                    pad = 0;
                }

                Buttons button;
                if (Enum.TryParse(name, out button) && Enum.IsDefined(typeof(Buttons), button))
                    held[pad] |= button;
                else
                    Console.Error.WriteLine("input: unknown button " + token);
            }
            for (int i = 0; i < 4; i++)
                states[i] = new GamePadState(held[i], true);
        }
    }

    /// <summary>
    /// No key is ever down.
    /// </summary>
    public struct KeyboardState
    {
    }

    public static class Keyboard
    {
        public static KeyboardState GetState(PlayerIndex playerIndex) { return new KeyboardState(); }
    }
}
