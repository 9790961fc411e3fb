/*
 * Ends a trial. It shows a centred message over the shared background, with a Buy prompt at the
 * bottom left and an Exit prompt at the bottom right of the title safe area. X by the controlling
 * player opens the marketplace or the sign-in Guide, and A or B quits the whole game at once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvaBash
{
    /// <summary>
    /// Says the trial is over and offers Buy (X) and Exit (A or B).
    /// </summary>
    class TrialOverScreen : GameScreen
    {
        const string MESSAGE = "Your trial is over.\nBuy the full game to keep bashing.";

        public TrialOverScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            PlayerIndex playerIndex;

            // playerIndex comes back as the pad that pressed X, and that pad then decides whether
            // buying or sign-in is shown.
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex))
            {
                // As the message box does: the marketplace for a player who can buy, else sign in.
                if (playerIndex.PlayerCanBuy())
                {
                    Guide.ShowMarketplace(playerIndex);
                }
                else
                {
                    // One sign-in pane, online profiles only.
                    Guide.ShowSignIn(1, true);
                }
            }
            else if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) ||
                     input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
            {
                // Exits the game itself rather than going back to a menu.
                ScreenManager.Game.Exit();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Rectangle safeArea = ScreenManager.ViewPort.TitleSafeArea;
            Color color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
            float scale = 0.5f;

            Vector2 textSize = font.MeasureString(MESSAGE);
            // Centres the message on the full viewport, not the safe area; for example, 800 x 600
            // with a 400 x 60 text gives (200, 270).
            Vector2 textPosition = (new Vector2(ScreenManager.ViewPort.Width, ScreenManager.ViewPort.Height) - textSize) / 2;
            // Buttons are drawn at half size, so the icon's top sits half its height above the
            // bottom edge of the safe area.
            Vector2 buttonPosition = new Vector2(safeArea.X, safeArea.Y + safeArea.Height - ScreenManager.SmallX.Height * scale);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            spriteBatch.Draw(ScreenManager.BackgroundTexture, ScreenManager.ViewPortRect, color);
            spriteBatch.DrawString(font, MESSAGE, textPosition, color);
            ButtonHelper.Draw(ScreenManager.SmallX, Resources.Buy, spriteBatch, ButtonHelper.TextAlignment.Middle,
                ButtonHelper.TextPosition.Right, buttonPosition, font, color, scale);
            ButtonHelper.Draw(ScreenManager.SmallA, "Exit", spriteBatch, ButtonHelper.TextAlignment.Middle,
                ButtonHelper.TextPosition.Left, new Vector2(safeArea.X + safeArea.Width - ScreenManager.SmallA.Width * scale, buttonPosition.Y),
                font, color, scale);
            spriteBatch.End();
        }
    }
}
