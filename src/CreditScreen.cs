/*
 * Shows the credits: a fixed "Credits" title over the shared background, with one line of text
 * carried by a TickerTape that starts at the right edge, half way down. A press of A by the
 * controlling player, or whatever InputState counts as menu cancel, loads the background and main
 * menu screens again. LoadContent must run before Update or Draw, since both use the tape it
 * creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvaBash
{
    /// <summary>
    /// Scrolls the credits across the screen; A, B or Back returns to the main menu.
    /// </summary>
    class CreditScreen : GameScreen
    {
        const string CREDITS = "AvaBash: a party game of button-bashing races for up to four players and computer players. Thanks for playing!";

        TickerTape tickerTape;
        SpriteFont font;

        public CreditScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            font = ScreenManager.Font;
            // The credits come in from the right edge, half way down.
            tickerTape = new TickerTape(CREDITS, new Vector2(ScreenManager.ViewPort.Width, ScreenManager.ViewPort.Height / 2));
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The tape moves on in every Update, whatever the two flags say, so it keeps scrolling
            // while a screen covers this one, as long as the manager still updates it.
            tickerTape.Update(gameTime, ref font);
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            PlayerIndex playerIndex;

            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) ||
                input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MenuScreen());
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Rectangle safeArea = ScreenManager.ViewPort.TitleSafeArea;
            // Plain white with the screen's TransitionAlpha as its alpha, so the background and
            // title fade with the screen's 0.5 s transitions.
            Color color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            spriteBatch.Draw(ScreenManager.BackgroundTexture, ScreenManager.ViewPortRect, color);
            DrawingHelper.Draw3DText("Credits", ref ScreenManager.Font70, ref spriteBatch, new Vector2(safeArea.X, safeArea.Y), color);
            tickerTape.Draw(gameTime, ref spriteBatch, ref font);
            spriteBatch.End();
        }
    }
}
