using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace AvaBash
{
    /// <summary>
    /// Scoring explanation screen
    /// </summary>
    class ScoringExplainScreen : GameScreen
    {
        #region Fields

        // used for loading content
        ContentManager content;

        // textfont
        SpriteFont gameFont;

        /// <summary>
        /// This is recomputed on every Draw from the original title-safe area.
        /// </summary>
        Vector2 buttonVector;

        // store the game type to return to
        ButtonBashGameScreen.GameType gameType;

        Texture2D bgImage;

        /// <summary>
        /// The text is reset to empty on every load and nothing else here sets it, so the drawn
        /// text is empty.
        /// </summary>
        string scoringText = "";

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScoringExplainScreen(ButtonBashGameScreen.GameType gameType)
        {
            this.gameType = gameType;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // The ContentManager is created once per screen and owned by it, so UnloadContent
            // frees only this screen's assets.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("Assets\\fonts\\calibri22");
            // This is the default background in case gameType matches no case in the switch below.
            bgImage = content.Load<Texture2D>("Assets\\backgrounds\\aButton");

            scoringText = "";

            // change the background based on game type
            switch (gameType)
            {
                case ButtonBashGameScreen.GameType.PressA:
                    bgImage = content.Load<Texture2D>("Assets\\backgrounds\\aButton");
                    break;
                case ButtonBashGameScreen.GameType.AlternateAB:
                    bgImage = content.Load<Texture2D>("Assets\\backgrounds\\alternateButton");
                    break;
                case ButtonBashGameScreen.GameType.Waggle:
                    bgImage = content.Load<Texture2D>("Assets\\backgrounds\\waggle");
                    break;
                case ButtonBashGameScreen.GameType.QuickFinger:
                    bgImage = content.Load<Texture2D>("Assets\\backgrounds\\quickFingers");
                    break;
                case ButtonBashGameScreen.GameType.SimonSaid:
                    bgImage = content.Load<Texture2D>("Assets\\backgrounds\\simonSaid");
                    break;
                case ButtonBashGameScreen.GameType.Relaxed:
                    bgImage = content.Load<Texture2D>("Assets\\backgrounds\\relaxed");
                    break;
            }

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Unload graphics content used by the screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to user input, closing the screen when the player continues.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            if (ControllingPlayer.HasValue)
            {
                // Only the controlling player can dismiss the screen once one is set.
                HandlePlayerInput(input, ControllingPlayer.Value);
            }
            else
            {
                // Otherwise any player can continue.
                HandlePlayerInput(input, PlayerIndex.One);
                HandlePlayerInput(input, PlayerIndex.Two);
                HandlePlayerInput(input, PlayerIndex.Three);
                HandlePlayerInput(input, PlayerIndex.Four);
            }

        }

        /// <summary>
        /// Handles input for an individual player.
        /// </summary>
        bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex;

            // continue once the player presses A
            if (input.IsNewButtonPress(Buttons.A, playerIndex, out actualPlayerIndex))
            {
                // This flag is set before ExitScreen so other screens can see the explanation was
                // already shown.
                ScreenManager.ScoringExplained = true;

                ExitScreen();
            }
            // This always returns true, whether or not A was pressed.
            return true;
        }

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // SaveState restores the device render states after End, so the 3D drawing on the
            // screens behind is not disturbed.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            // Draw background
            spriteBatch.Draw(bgImage, ScreenManager.ViewPortRect, Color.White);

            // Draw the scoring text
            spriteBatch.DrawString(gameFont, scoringText,
                                            new Vector2(
                                                ScreenManager.ViewPort.TitleSafeArea.X,
                                                ScreenManager.ViewPort.TitleSafeArea.Y),
                                            Color.Yellow);

            // button support
            float scale = 0.5f;
            // The X position leaves room for the icon plus the width of the Continue label.
            buttonVector = new Vector2(ScreenManager.OrigTitleSafeArea.X +
                ScreenManager.OrigTitleSafeArea.Width -
               (ScreenManager.SmallA.Width * scale + ScreenManager.Font.MeasureString(Resources.Continue).X + 25),
                ScreenManager.OrigTitleSafeArea.Y + ScreenManager.OrigTitleSafeArea.Height -
                ScreenManager.SmallA.Height * scale - ScreenManager.SmallB.Height * scale - 25);
            ButtonHelper.Draw(ScreenManager.SmallA, Resources.Continue, spriteBatch, ButtonHelper.TextAlignment.Middle,
                ButtonHelper.TextPosition.Right, buttonVector, ScreenManager.Font, Color.White, scale);

            spriteBatch.End();

            // The screen fades to black only while transitioning; TransitionAlpha of 255 means no
            // fade.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion
    }
}
