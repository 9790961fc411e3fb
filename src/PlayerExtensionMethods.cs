using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AvaBash
{
    /// <summary>
    /// Guide and marketplace calls for the gamer on a pad.
    /// </summary>
    static class PlayerExtensionMethods
    {
        /// <summary>
        /// Opens the Guide's compose-message window for the player with the text filled in.
        /// </summary>
        public static void ShowSendMessage(this PlayerIndex player, string text)
        {
            Guide.ShowComposeMessage(player, text, null);
        }

        /// <summary>
        /// True only when a gamer is signed in on the pad, signed in to Live and allowed to buy.
        /// </summary>
        public static bool PlayerCanBuy(this PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            return gamer != null && gamer.IsSignedInToLive && gamer.Privileges.AllowPurchaseContent;
        }
    }
}
