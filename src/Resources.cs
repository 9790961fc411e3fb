/*
 * Keeps every fixed piece of text that the screens show as a const string in one place. Because
 * they are constants, the values are copied into the code that uses them. A \n inside one, as in
 * the trial and exit messages, breaks the line when a SpriteFont draws it, so those messages show
 * on two lines.
 */
namespace AvaBash
{
    /// <summary>
    /// The strings that the screens show.
    /// </summary>
    static class Resources
    {
        public const string GameName = "AvaBash";

        public const string Yes = "Yes";
        public const string No = "No";
        public const string Ok = "Ok";
        public const string Cancel = "Cancel";
        public const string Buy = "Buy";
        public const string Accept = "Accept";
        public const string Continue = "Continue";
        public const string Loading = "Loading";

        public const string NotAvailableInTrial = "This game is not available in the trial.\nBuy the full game to play it.";
        public const string CannotSendMessage = "A message can only be sent by a signed in gamer.";
        public const string ConfirmExit = "Are you sure you want to exit?";
        public const string ConfirmQuitGame = "Are you sure you want to quit this game?";

        /// <summary>
        /// {0} is the game's name.
        /// </summary>
        public const string TellAFriendMessage = "I've been playing {0}, a button bashing party game. Come and race me up the pedestals!";
    }
}
