/*
 * Shows a pause screen over the game: a faded scrolling background, the shared running avatar, the
 * ticker tape and a three-item menu. LoadContent must run before Update, HandleInput or Draw,
 * because it builds the camera, the background positions and the menu that those methods use.
 * Update advances the avatar and scrolls the two background copies only while the avatar runs.
 * HandleInput maps the triggers to avatar reactions and the pad to menu navigation. The menu items
 * call back into handlers that resume with a music change, send a message, or confirm quitting and
 * then load the main menu.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
#endregion

namespace AvaBash
{
    /// <summary>
    /// The pause menu comes up over the top of the game, giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Pixels each background copy moves left per Update call, so the scroll speed follows the
        /// update rate.
        /// </summary>
        const float SCROLLSPEED = 2f;

        private enum Menus
        {
            Main,
            NewGame,
            Options,
            Credits,
            Pause
        }

        Menus currentMenu;
        Menu menu;
        ContentManager content;

        Camera3D currentCamera = new Camera3D();

        /// <summary>
        /// Left edges of two copies of the scrolling texture, kept side by side so that each can
        /// wrap behind the other.
        /// </summary>
        Vector2 bg1Position;
        Vector2 bg2Position;

        Random random = new Random();

        float aspectRatio;

        /// <summary>
        /// When false, resuming while the theme song is active stops the music instead of starting
        /// the in-game song.
        /// </summary>
        bool playMusic = true;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(bool playMusic)
        {
            this.playMusic = playMusic;
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Leaves playMusic at its default of true.
        /// </summary>
        public PauseMenuScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion


        public override void LoadContent()
        {
            // An existing ContentManager is reused if LoadContent runs again; UnloadContent
            // releases it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            currentCamera = new Camera3D();

            currentCamera.Name = "";
            // The camera sits 2.5 units along X from the target, at the same height and depth, so
            // it views the avatar from the side.
            currentCamera.Target = new Vector3(0, 0.75f, 0.3f);
            currentCamera.Position = new Vector3(2.5f, 0.75f, 0.30f);

            // Read once here and handed to the avatar on every Update.
            aspectRatio = ScreenManager.GraphicsDevice.Viewport.AspectRatio;

            bg1Position = Vector2.Zero;
            // The second copy starts exactly one texture width to the right of the first.
            bg2Position = new Vector2(ScreenManager.ScrollingBackgroundTex.Width, 0);

            // The theme starts when nothing is active or when the chase track is active; any other
            // song keeps playing.
            if (MediaPlayer.Queue.ActiveSong == null)
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }
            else if (MediaPlayer.Queue.ActiveSong.Name == @"Assets\Audio\Wavs\TheChase")
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }

            NewPauseMenu();
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #region Handle Input


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The avatar updates whatever the value of otherScreenHasFocus.
            ScreenManager.RunningDude.Update(gameTime, currentCamera, aspectRatio, true);

            if (ScreenManager.RunningDude.CurrentType == AnimationType.Run)
            {
                // The first call may wrap bg1 against bg2's position from before this frame's
                // move, while the second call sees bg1 already updated.
                UpdateBackground(ref bg1Position, ref bg2Position);
                UpdateBackground(ref bg2Position, ref bg1Position);
            }

            menu.Update(gameTime);

            ScreenManager.TickerTape.Update(gameTime);

            // The real coveredByOtherScreen value is replaced with false before it reaches the
            // base class.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        void UpdateBackground(ref Vector2 position, ref Vector2 otherPos)
        {
            position.X -= SCROLLSPEED;

            // Example with a width of 1280: starting at 0 and 1280, after 641 calls the first copy
            // reaches -1282 while the other is still at 0, so it moves to 0 + 1280 - 5 = 1275, a
            // few pixels of overlap.
            if (position.X < -ScreenManager.ScrollingBackgroundTex.Width)
            {
                position.X = otherPos.X + ScreenManager.ScrollingBackgroundTex.Width - 5;
            }
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Input is accepted from any player; the player that actually
            // provided the input is passed on to the menu.
            PlayerIndex playerIndex;

            // Trigger presses are ignored unless the avatar is in its Run animation.
            if (input.IsNewButtonPress(Buttons.RightTrigger, null, out playerIndex))
            {
                if (ScreenManager.RunningDude.CurrentType == AnimationType.Run)
                {
                    ScreenManager.SoundBank.PlayCue("singleShot");
                    ScreenManager.RunningDude.CurrentType = AnimationType.Faint;
                }
            }

            if (input.IsNewButtonPress(Buttons.LeftTrigger, null, out playerIndex))
            {
                if (ScreenManager.RunningDude.CurrentType == AnimationType.Run)
                {
                    ScreenManager.SoundBank.PlayCue("fart");
                    ScreenManager.RunningDude.CurrentType = AnimationType.Laugh;
                }
            }
            // Each button is checked separately, so several actions can fire in the same frame.
            if (input.IsNewButtonPress(Buttons.DPadDown, null, out playerIndex) ||
               input.IsNewButtonPress(Buttons.LeftThumbstickDown, null, out playerIndex))
            {
                ScreenManager.SoundBank.PlayCue("swoosh");
                menu.NextMenuItem();
            }
            if (input.IsNewButtonPress(Buttons.DPadUp, null, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickUp, null, out playerIndex))
            {
                ScreenManager.SoundBank.PlayCue("swoosh");
                menu.PreviousMenuItem();
            }
            // A and B pass on the index of the player who pressed them, which the select handlers
            // use for messaging.
            if (input.IsNewButtonPress(Buttons.A, null, out playerIndex))
            {
                ScreenManager.SoundBank.PlayCue("metalscrape");
                menu.SelectMenuItem(playerIndex);
            }
            if (input.IsNewButtonPress(Buttons.B, null, out playerIndex))
            {
                ScreenManager.SoundBank.PlayCue("metalscrape");
                menu.CancelMenuItem(playerIndex);
            }

            // Back and Start nudge the camera 0.1 units along Z per press.
            if (input.IsBack(null, out playerIndex))
                currentCamera.Position.Z += 0.1f;

            if (input.IsStart(null, out playerIndex))
                currentCamera.Position.Z -= 0.1f;

            // Pass input to base call for esc etc.
            base.HandleInput(input, gameTime);
        }

        /// <summary>
        /// Draws the pause menu screen: the faded scrolling background, the
        /// animated avatar, the ticker tape and then the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // Every background layer uses the transition alpha, so they fade in and out with the
            // screen.
            byte fade = TransitionAlpha;

            // Layers draw in order: blank fill, both scrolling copies stretched to the viewport
            // size, then the overlay texture.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            spriteBatch.Draw(ScreenManager.BlankTexture, fullscreen, new Color(Color.White.R, Color.White.G, Color.White.B, fade));
            spriteBatch.Draw(ScreenManager.ScrollingBackgroundTex, new Rectangle((int)bg1Position.X, (int)bg1Position.Y, ScreenManager.ViewPort.Width, ScreenManager.ViewPort.Height), new Color(Color.White.R, Color.White.G, Color.White.B, fade));
            spriteBatch.Draw(ScreenManager.ScrollingBackgroundTex, new Rectangle((int)bg2Position.X, (int)bg2Position.Y, ScreenManager.ViewPort.Width, ScreenManager.ViewPort.Height), new Color(Color.White.R, Color.White.G, Color.White.B, fade));
            spriteBatch.Draw(ScreenManager.BackgroundTexture, fullscreen, new Color(Color.White.R, Color.White.G, Color.White.B, fade));
            spriteBatch.End();

            // The avatar is drawn between the two sprite batches, so it sits above the background
            // and below the ticker and menu.
            ScreenManager.RunningDude.Draw(gameTime, false);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            ScreenManager.TickerTape.Draw(gameTime, ref spriteBatch);

            spriteBatch.End();

            // Draw the Menu.
            menu.Draw(gameTime, ref spriteBatch, ref ScreenManager.SelectedTex, ref ScreenManager.NotSelectedTex);
        }

        void NewPauseMenu()
        {
            currentMenu = Menus.Pause;

            menu = new Menu("Pause Menu", ScreenManager.Font70);

            Vector2 position;

            // Items start at the title-safe corner, indented 50 pixels, each lower by 30% of the
            // selected texture's height; with a 100-pixel texture the offsets are 0, 30 and 60.
            position = new Vector2(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.X,
                                         ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Y);

            MenuItem item = new MenuItem(position + new Vector2(50, 0));
            item.Text = "Resume";
            item.Description = "Resume the current game.";
            // Every item's cancel resumes the game.
            item.OnSelect += x_OnSelect1;
            item.OnCancel += x_OnCancel;
            menu.AddMenuItem(item);

            item = new MenuItem(position + new Vector2(50, (ScreenManager.SelectedTex.Height * 0.30f) * 1));
            item.Text = "Tell A Friend";
            item.Description = "This game is brilliant! I must tell everyone I know about it.";
            item.OnSelect += x_OnSelect3;
            item.OnCancel += x_OnCancel;
            menu.AddMenuItem(item);

            item = new MenuItem(position + new Vector2(50, (ScreenManager.SelectedTex.Height * 0.30f) * 2));
            item.Text = "Quit";
            item.Description = "I've had enough and want to quit the current game.";
            item.OnSelect += x_OnSelect2;
            item.OnCancel += x_OnCancel;
            menu.AddMenuItem(item);
        }

        /// <summary>
        /// Selecting Resume does the same as cancelling.
        /// </summary>
        void x_OnSelect1(object sender, SelectEventArgs e)
        {
            x_OnCancel(sender, e);
        }

        void x_OnSelect2(object sender, SelectEventArgs e)
        {
            // Quitting only happens once the player accepts this box.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(Resources.ConfirmQuitGame, MessageBoxScreen.MsgBoxButtons.YesNo);
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void x_OnSelect3(object sender, SelectEventArgs e)
        {
            // Sending a message needs the pressing player to be signed in; otherwise that player
            // is shown an explanation box.
            if (Gamer.SignedInGamers[e.PlayerIndex] != null)
            {
                e.PlayerIndex.ShowSendMessage(String.Format(Resources.TellAFriendMessage, Resources.GameName, 0));
            }
            else
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Resources.CannotSendMessage, MessageBoxScreen.MsgBoxButtons.Ok);
                ScreenManager.AddScreen(messageBox, e.PlayerIndex);
            }
        }
        #endregion

        #region Handle Input

        void x_OnCancel(object sender, SelectEventArgs e)
        {
            // If nothing is active, in-game music starts; if the theme is active, playMusic picks
            // in-game music or silence; any other song continues.
            if (MediaPlayer.Queue.ActiveSong == null)
            {
                MediaPlayer.Play(ScreenManager.InGameMusic);
            }
            else if (MediaPlayer.Queue.ActiveSong.Name == @"Assets\Audio\Wavs\Happy Boy Theme")
            {
                if (playMusic)
                {
                    MediaPlayer.Play(ScreenManager.InGameMusic);
                }
                else
                {
                    MediaPlayer.Stop();
                }
            }

            // The screen exits only after the music is settled.
            ExitScreen();
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // The game is replaced by a background screen and the main menu through the loading
            // screen.
            LoadingScreen.Load(ScreenManager, false,
                   null, new BackgroundScreen(), new MenuScreen());
        }
        #endregion
    }
}
