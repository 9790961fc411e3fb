/*
 * Event data types for gamepad events: PlayerIndexEventArgs pairs the PlayerIndex that triggered
 * an event with a bool flag, and NullEventArgs carries only the flag. Both set their values once
 * in the constructor and expose them read-only.
 */
using System;
using Microsoft.Xna.Framework;

namespace AvaBash
{
    #region EventArgs for Gamepads
    /// <summary>
    /// Sub class of EventArgs which returns playerindex and bool data
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;
        private bool boolean;

        /// <summary>
        /// MessageBoxScreen raises its Accepted and Cancelled events with false as the flag.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex, bool boolean)
        {
            this.playerIndex = playerIndex;
            this.boolean = boolean;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        public bool Boolean
        {
            get { return boolean; }
        }

    }

    class NullEventArgs : EventArgs
    {
        private bool boolean;

        public NullEventArgs(bool boolean)
        {
            this.boolean = boolean;
        }

        public bool Boolean
        {
            get { return boolean; }
        }
    }
    #endregion
}
