/*
 * Lets the gamer on each pad join a round before it starts. Joins are kept as gamertags in join
 * order, and Draw lists each pad's state. A Start press by a joined gamer builds the game screen
 * for the chosen type and fills the pedestals that are not taken with computer players.
 * HandleInput works pad by pad each frame. Joining and leaving only change the gamerTags list,
 * which StartGame then hands to the game screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvaBash
{
    /// <summary>
    /// The players on the pads join here before a round; Start begins the round of the chosen
    /// game with computer players on the pedestals left over.
    /// </summary>
    class LoginScreen : GameScreen
    {
        const int PEDESTALS = 4;

        /// <summary>
        /// Chosen by the caller. StartGame maps it to a screen class, and every type without its
        /// own class goes to ButtonBashGameScreen.
        /// </summary>
        ButtonBashGameScreen.GameType gameType;

        /// <summary>
        /// Gamertags in the order they joined, which is the order of their pedestals.
        /// </summary>
        List<string> gamerTags = new List<string>();

        public LoginScreen(ButtonBashGameScreen.GameType gameType)
        {
            this.gameType = gameType;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// A joins the gamer on that pad, or opens the sign-in Guide when nobody is signed in
        /// there; B leaves. B or Back with nobody joined goes back to the main menu, and Start by
        /// a joined player starts the round.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Taken before the loop, so the back-to-menu check at the end sees who had joined at
            // the start of this frame: a player who leaves with B in this frame does not also send
            // everyone to the menu.
            bool anyoneJoined = gamerTags.Count > 0;
            PlayerIndex playerIndex;

            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                PlayerIndex pad = (PlayerIndex)i;
                SignedInGamer gamer = Gamer.SignedInGamers[pad];

                if (input.IsNewButtonPress(Buttons.A, pad, out playerIndex))
                {
                    if (gamer == null)
                    {
                        // One sign-in pane, with offline profiles allowed. This press only opens
                        // the Guide, so the gamer joins with a later A press once signed in.
                        Guide.ShowSignIn(1, false);
                    }
                    else if (!gamerTags.Contains(gamer.Gamertag))
                    {
                        // Contains keeps a gamertag from joining twice, so repeated A presses do
                        // nothing.
                        gamerTags.Add(gamer.Gamertag);
                    }
                }

                // B and Start count only for a gamer who has joined; a signed-in gamer who has not
                // joined can only press A.
                if (gamer != null && gamerTags.Contains(gamer.Gamertag))
                {
                    if (input.IsNewButtonPress(Buttons.B, pad, out playerIndex))
                    {
                        gamerTags.Remove(gamer.Gamertag);
                    }
                    else if (input.IsNewButtonPress(Buttons.Start, pad, out playerIndex))
                    {
                        StartGame();
                        // Returns at once, so no later pad in the loop and not the menu check act
                        // after the game has been started.
                        return;
                    }
                }
            }

            if (!anyoneJoined && input.IsMenuCancel(null, out playerIndex))
            {
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MenuScreen());
            }
        }

        void StartGame()
        {
            // Each round explains its scoring once.
            ScreenManager.ScoringExplained = false;
            ScreenManager.ScoringActive = false;

            // Fills the pedestals: two joined gamers give 4 - 2 = 2 computer players, and four
            // give none.
            int numAI = PEDESTALS - gamerTags.Count;
            GameScreen game;
            switch (gameType)
            {
                case ButtonBashGameScreen.GameType.QuickFinger:
                    game = new QuickGameScreen(gamerTags, numAI);
                    break;
                case ButtonBashGameScreen.GameType.SimonSaid:
                    game = new SimonSaidGameScreen(gamerTags, numAI);
                    break;
                case ButtonBashGameScreen.GameType.Relaxed:
                    game = new RelaxedGameScreen(gamerTags, numAI);
                    break;
                default:
                    game = new ButtonBashGameScreen(gamerTags, numAI, gameType);
                    break;
            }

            LoadingScreen.Load(ScreenManager, true, null, game);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Rectangle safeArea = ScreenManager.ViewPort.TitleSafeArea;
            Color color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            spriteBatch.Draw(ScreenManager.BackgroundTexture, ScreenManager.ViewPortRect, color);

            Vector2 position = new Vector2(safeArea.X, safeArea.Y);
            DrawingHelper.Draw3DText("Join the game", ref ScreenManager.Font70, ref spriteBatch, position, color);
            // Leaves two title line heights before the pad rows; each row then moves down by two
            // lines of the smaller font.
            position.Y += ScreenManager.Font70.LineSpacing * 2;

            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[(PlayerIndex)i];
                string line;
                if (gamer == null)
                    line = "Pad " + (i + 1) + ": press A to sign in";
                else if (gamerTags.Contains(gamer.Gamertag))
                    line = "Pad " + (i + 1) + ": " + gamer.Gamertag + " has joined";
                else
                    line = "Pad " + (i + 1) + ": " + gamer.Gamertag + ", press A to join";

                spriteBatch.DrawString(font, line, position, color);
                position.Y += font.LineSpacing * 2;
            }

            spriteBatch.DrawString(font, "Press Start to play, B to leave, Back for the menu", position, color);

            spriteBatch.End();
        }
    }
}
