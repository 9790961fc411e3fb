/*
 * Runs the game's front menu: each Update advances the shared avatar animation, scrolls two copies
 * of the background side by side, and updates the ticker tape and the active Menu. Draw paints the
 * scene in layers with every colour's alpha set from the screen's transition value. NewMainMenu,
 * NewPlayMenu and NewACDMenu each replace the menu field and set currentMenu, and every item's
 * select and cancel events go to the x_On* handlers. Because those handlers are shared across
 * menus, each one branches on currentMenu to decide whether to open a submenu, launch a game
 * through LoadingScreen and LoginScreen, or show a message box. LoadContent must run before
 * Update, HandleInput or Draw, because it builds the first menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace AvaBash
{
    /// <summary>
    /// The menu screen draws the scrolling background, the running avatar,
    /// the ticker tape and the menus, and handles the menu selections.
    /// </summary>
    class MenuScreen : GameScreen
    {
        /// <summary>
        /// Pixels each background copy moves left per Update call, applied only while the avatar is
        /// in its Run animation.
        /// </summary>
        const float SCROLLSPEED = 2f;

		/// <summary>
		/// Identifies which menu is currently built, so that the shared select and cancel handlers
		/// know which branch to take.
		/// </summary>
		private enum Menus 
		{
			Main,
            NewGame,
            Options,
            Credits,
            ACD
		}

        /// <summary>
        /// Set by each menu builder and by the handlers before they rebuild the menu. It must match
        /// the items actually in the menu, or a selection runs another menu's action.
        /// </summary>
        private Menus currentMenu;

        /// <summary>
        /// Replaced wholesale whenever the screen switches between main and submenus; the old
        /// instance and its event subscriptions are dropped.
        /// </summary>
        Menu menu;

        ContentManager content;

        #region Animation

        /// <summary>
        /// Passed to the avatar's Update every frame. LoadContent replaces this instance, and the
        /// test input nudges its Z position.
        /// </summary>
        Camera3D currentCamera = new Camera3D();

        #endregion

        #region Scrolling Background

        /// <summary>
        /// Screen-space X offsets of the two background copies; they leapfrog each other so one
        /// always fills the gap the other leaves.
        /// </summary>
        Vector2 bg1Position;
        Vector2 bg2Position;
        /// <summary>
        /// Captured once in LoadContent from the viewport, so a later viewport change is not
        /// reflected.
        /// </summary>
        float aspectRatio;

        #endregion

        #region Random Numbers
        Random random = new Random();
        #endregion
		#region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen()
        {
            // Half-second fades in both directions; the fade drives TransitionAlpha, which Draw
            // applies to every sprite.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// preload the contents
        /// </summary>
        public override void LoadContent()
        {
            // create our content manager to load content
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Camera sits 2.5 units along X from its target at the same height and Z, so it views
            // the avatar side-on.
            currentCamera = new Camera3D();
            currentCamera.Name = "";
            currentCamera.Target = new Vector3(0f, 0.75f, 0.3f);
            currentCamera.Position = new Vector3(2.5f, 0.75f, 0.3f);
            // Cached here because the avatar's Update needs the aspect ratio every frame.
            aspectRatio = this.ScreenManager.GraphicsDevice.Viewport.AspectRatio;

            bg1Position = Vector2.Zero;
            // Second copy starts exactly one texture width to the right of the first, so together
            // they cover two widths before any wrap.
            bg2Position = new Vector2(
                this.ScreenManager.ScrollingBackgroundTex.Width, 0);

            // Needs ScreenManager to be attached, since the builder reads fonts, textures and the
            // title-safe area from it.
            NewMainMenu();
        }


        /// <summary>
        /// unload previously loaded contents
        /// </summary>
        public override void UnloadContent()
        {
            // Unload Textures and any preloaded data
            content.Unload();
        }


        #endregion

		#region Update and Draw


        /// <summary>
        /// Updates the menu screen. Unlike most screens, this should not
        /// transition off even if it has been covered by another screen.
        /// This overload forces the coveredByOtherScreen parameter to false
        /// in order to stop the base Update method wanting to transition off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The avatar is updated before the background check, so an animation change made this
            // frame decides whether the background scrolls.
            this.ScreenManager.RunningDude.Update(gameTime, this.currentCamera, this.aspectRatio, true);

            // Update the scrolling background, but only while the avatar is running.
            if (this.ScreenManager.RunningDude.CurrentType == AnimationType.Run)
            {
                // Order matters: bg1 is tested against bg2's position from before bg2 moves this
                // frame, and bg2 is tested against bg1's already-moved position.
                UpdateBackground(ref bg1Position, ref bg2Position);
                UpdateBackground(ref bg2Position, ref bg1Position);
            }
            

            // Update the menu
            this.menu.Update(gameTime);

            // Ticker tape lives on ScreenManager and is advanced here every frame, whether or not
            // the avatar is running.
            this.ScreenManager.TickerTape.Update(gameTime);

            // Passing false keeps the base class from starting a transition-off when a message box
            // or other screen covers this one.
            base.Update(gameTime, otherScreenHasFocus, false);
        }
        /// <summary>
        /// Moves one background copy left and, once it is fully off the left edge, places it just
        /// behind the other copy. Example with width 1280: bg1 goes from 0 to −1282 on the 641st
        /// call, and bg2 is then 0, so bg1 becomes 0 + 1280 − 5 = 1275.
        /// </summary>
        void UpdateBackground(ref Vector2 position, ref Vector2 otherPos)
        {
            // A fixed step per call, so the scroll speed depends on the update rate rather than on
            // elapsed time.
            position.X -= SCROLLSPEED;

            // Strict less-than: a copy sitting exactly at −Width stays there one more step. The −5
            // places the wrapped copy slightly overlapping the other, rather than exactly edge to
            // edge.
            if (position.X < -this.ScreenManager.ScrollingBackgroundTex.Width)
                position.X = otherPos.X + this.ScreenManager.ScrollingBackgroundTex.Width - 5;
        }

		#endregion

		#region Handle Input

        /// <summary>
        /// Allows the screen to handle user actions and update state.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // update the menu actions
            PlayerIndex index;

            // Y and B only react while the avatar is running, so once it switches to Faint or
            // Laugh the background stops scrolling and further presses are ignored.
            if (input.IsNewButtonPress(Buttons.Y, null, out index))
            {
                if (this.ScreenManager.RunningDude.CurrentType == AnimationType.Run)
                {
                    this.ScreenManager.SoundBank.PlayCue("singleShot");
                    this.ScreenManager.RunningDude.CurrentType = AnimationType.Faint;
                }
            }

            if (input.IsNewButtonPress(Buttons.B, null, out index))
            {
                if (this.ScreenManager.RunningDude.CurrentType == AnimationType.Run)
                {
                    this.ScreenManager.SoundBank.PlayCue("fart");
                    this.ScreenManager.RunningDude.CurrentType = AnimationType.Laugh;
                }
            }

            // Passing null accepts the press from any controller; the down and up checks each play
            // a sound and move the highlight once, even if the pad and the stick fire in the same
            // frame.
            if (input.IsNewButtonPress(Buttons.DPadDown, null, out index) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickDown, null, out index))
            {
                this.ScreenManager.SoundBank.PlayCue("swoosh");
                this.menu.NextMenuItem();
            }

            if (input.IsNewButtonPress(Buttons.DPadUp, null, out index) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickUp, null, out index))
            {
                this.ScreenManager.SoundBank.PlayCue("swoosh");
                this.menu.PreviousMenuItem();
            }

            // The out index holds the controller that pressed A and is passed on, so the select
            // handlers can act for that player, for example when checking sign-in for Tell A
            // Friend.
            if (input.IsNewButtonPress(Buttons.A, null, out index))
            {
                this.ScreenManager.SoundBank.PlayCue("metalscrape");
                this.menu.SelectMenuItem(index);
            }

            // Back routes to CancelMenuItem, which ends in x_OnCancel: on the main menu it asks to
            // exit, and in a submenu it rebuilds the main menu.
            if (input.IsNewButtonPress(Buttons.Back, null, out index))
            {
                this.ScreenManager.SoundBank.PlayCue("metalscrape");
                this.menu.CancelMenuItem(index);
            }

            // test code
            if (input.IsBack(null, out index))
            {
                // Debug camera nudge along Z; it runs after the menu checks, so it can fire in the
                // same frame as a menu action.
                this.currentCamera.Position.Z += 0.1f;
            }

            // test code
            if (input.IsStart(null, out index))
            {
                this.currentCamera.Position.Z -= 0.1f;
            }

            base.HandleInput(input, gameTime);
        }

		#endregion

		#region Draw


        /// <summary>
        /// Draws the menu screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Drawing is layered: a flat fill, two background copies, the ground overlay, then the
            // 3D avatar, the ticker tape and the menu on top.
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // Transition alpha from the base screen, 0 to 255, put into every colour below so the
            // whole scene fades in and out together.
            byte fade = TransitionAlpha;

            // SaveStateMode.SaveState restores device state after End, so the sprite pass does not
            // leave render states that affect the avatar's 3D draw.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            // Sets the blank screen in the background
            spriteBatch.Draw(this.ScreenManager.BlankTexture, fullscreen,
                             new Color(Color.White.R, Color.White.G, Color.White.B, fade));

            // Draws the scrolling background
            spriteBatch.Draw(this.ScreenManager.ScrollingBackgroundTex,
                             new Rectangle((int)bg1Position.X, (int)bg1Position.Y, ScreenManager.ViewPort.Width, ScreenManager.ViewPort.Height),
                             new Color(Color.White.R, Color.White.G, Color.White.B, fade));
            // Both copies are stretched to the viewport size at their own X offset, while their
            // spacing and wrap come from the texture width in UpdateBackground.
            spriteBatch.Draw(this.ScreenManager.ScrollingBackgroundTex,
                             new Rectangle((int)bg2Position.X, (int)bg2Position.Y, ScreenManager.ViewPort.Width, ScreenManager.ViewPort.Height),
                             new Color(Color.White.R, Color.White.G, Color.White.B, fade));

            // Draws the ground
            spriteBatch.Draw(this.ScreenManager.BackgroundTexture, fullscreen,
                             new Color(Color.White.R, Color.White.G, Color.White.B, fade));

            // The sprite batch must be ended before the avatar draws, so the backgrounds are
            // flushed underneath it.
            spriteBatch.End();

            // Draw the running man
            this.ScreenManager.RunningDude.Draw(gameTime, false);

            // Draw the ticker tape with selected coins
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            // Separate batch so the ticker tape is drawn over the avatar.
            this.ScreenManager.TickerTape.Draw(gameTime, ref spriteBatch);
            spriteBatch.End();

            // Draws the menu
            menu.Draw(gameTime, ref spriteBatch, ref this.ScreenManager.SelectedTex,
                      ref this.ScreenManager.NotSelectedTex);
        }

		#endregion

		#region Actions

		/// <summary>
		/// Builds the five-item main menu. Exit reuses x_OnCancel for selection, so choosing it
		/// behaves like pressing Back on the main menu and asks for confirmation.
		/// </summary>
		private void NewMainMenu()
		{
            this.currentMenu = Menus.Main;

            // create our menu entries
            this.menu = new Menu("Main Menu", this.ScreenManager.Font70);
            Vector2 position;
            MenuItem entry;

            // Items are laid out from the title-safe corner, 50 px in, each row 0.3 × the
            // selected-texture height below the last; for example, a 100 px texture gives rows at
            // Y + 0, 30, 60, 90 and 120.
            position = new Vector2(this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.X,
                this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Y);
            entry = new MenuItem(position + new Vector2(50, 0));
            entry.Text = "Play";
            entry.Description = "Play a new game.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect1);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (1)));
            entry.Text = "Tell A Friend";
            entry.Description = "This game is brilliant! I must tell everyone I know about it.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect2);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (2)));
            entry.Text = "Credits";
            entry.Description = "See who made this game.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect3);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (3)));
            entry.Text = "Bonus Games";
            entry.Description = "Some bonus games, just for the heck of it.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect4);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (4)));
            entry.Text = "Exit";
            entry.Description = "I've played enough and it really is time I went to sleep now.";
            // Selecting Exit is handled exactly like cancelling on the main menu.
            entry.OnSelect += new MenuItem.EventHandler(x_OnCancel);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);
		}

        /// <summary>
        /// Builds the six-game submenu. Handlers are matched by their NewGame branch, not by item
        /// order: Waggle→x_OnSelect3, Simon Said→5, Simple→1, Alternate→2, Quick Fingers→4,
        /// Relaxed→6.
        /// </summary>
        private void NewPlayMenu()
        {
            this.currentMenu = Menus.NewGame;

            // create our menu entries
            this.menu = new Menu("Play Menu", this.ScreenManager.Font70);
            Vector2 position;
            MenuItem entry;

            position = new Vector2(this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.X,
                this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Y);
            entry = new MenuItem(position + new Vector2(50, 0));
            entry.Text = "Waggle";
            entry.Description = "Waggle. Waggle the LS as fast as you can.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect3);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (1)));
            entry.Text = "Simon Said";
            entry.Description = "Simon Said. Copy the button sequence.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect5);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);
            
            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (2)));
            entry.Text = "Simple";
            entry.Description = "Simple! Bash the A button as fast as you can.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect1);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (3)));
            entry.Text = "Alternate";
            entry.Description = "Alternate. Press the A and B buttons alternately.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect2);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (4)));
            entry.Text = "Quick Fingers";
            entry.Description = "Quick Fingers. Fingers at the ready.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect4);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (5)));
            entry.Text = "Relaxed";
            entry.Description = "Relaxed. Everyone gets a chance to answer.";
            entry.OnSelect +=new MenuItem.EventHandler(x_OnSelect6);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);
		}

        /// <summary>
        /// Builds the three-item cash-dash submenu, reached from Bonus Games; Gold Rush, Rare Coins
        /// and Up'n'down map to x_OnSelect1, 2 and 3.
        /// </summary>
        private void NewACDMenu()
        {
            this.currentMenu = Menus.ACD;
            // create our menu entries
            this.menu = new Menu("Avatar Cash Dash", this.ScreenManager.Font70);
            Vector2 position;
            MenuItem entry;

            position = new Vector2(this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.X,
                this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Y);
            entry = new MenuItem(position + new Vector2(50, 0));
            entry.Text = "Gold Rush";
            entry.Description = "Collect as many gold coins as you can in the time available.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect1);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (1)));
            entry.Text = "Rare Coins";
            entry.Description = "Collect the gold coins as they appear in the park.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect2);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);

            entry = new MenuItem(position + new Vector2(50,
                this.ScreenManager.SelectedTex.Height * 0.3f * (2)));
            entry.Text = "Up'n'down";
            entry.Description = "Collect the gold coins, but avoid the red one's.";
            entry.OnSelect += new MenuItem.EventHandler(x_OnSelect3);
            entry.OnCancel += new MenuItem.EventHandler(x_OnCancel);
            this.menu.AddMenuItem(entry);
		}
		#endregion

        #region EventHandlers

        /// <summary>
        /// Main: Play opens the play submenu. ACD: starts Gold Rush. NewGame: starts the Simple
        /// game (PressA) unless in trial mode.
        /// </summary>
        void x_OnSelect1(object sender, SelectEventArgs e)
        {
            if (this.currentMenu == Menus.Main)
            {
                // add the play sub-menu
                this.currentMenu = Menus.NewGame;
                NewPlayMenu();
            }
            else if (this.currentMenu == Menus.ACD)
            {
                // Go to the game screen
                this.menu.IsActive = false;

                // The menu's IsActive flag is cleared before LoadingScreen takes over, so this
                // menu stops taking selections during the hand-off.
                LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.GoldRush));
            }
            else if (this.currentMenu == Menus.NewGame)
            {
                //Go to the game screen
                if (!Guide.IsTrialMode)
                {
                    // Trial-gated games: PressA, AlternateAB, QuickFinger and Relaxed show a
                    // message instead in trial mode, while Waggle, SimonSaid and the cash-dash
                    // games launch either way.
                    this.menu.IsActive = false;
                    LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.PressA));
                }
                else
                {
                    // The message box is added for ControllingPlayer, and its accept handler does
                    // nothing, so the play menu stays active underneath.
                    MessageBoxScreen messageBox = new MessageBoxScreen(Resources.NotAvailableInTrial,
                                                                        MessageBoxScreen.MsgBoxButtons.Ok);
                    messageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(NotAvailableMessageBoxAccepted);
                    this.ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }
            }
        }

        /// <summary>
        /// Main: Tell A Friend sends a message from the selecting player. ACD: starts Rare Coins.
        /// NewGame: starts AlternateAB unless in trial mode.
        /// </summary>
        void x_OnSelect2(object sender, SelectEventArgs e)
        {
            if (this.currentMenu == Menus.Main)
            {
                // send a "Tell a Friend" message
                // Make sure we have a signed in player
                if (Gamer.SignedInGamers[e.PlayerIndex] != null)
                {
                    // The message text is built from the resource format with the game name and a
                    // literal 0 as its two arguments.
                    PlayerExtensionMethods.ShowSendMessage(e.PlayerIndex,
                        string.Format(Resources.TellAFriendMessage, Resources.GameName, 0));
                }
                else
                {
                    // No gamer is signed in on the selecting controller, so this message box is
                    // shown for that controller rather than for ControllingPlayer.
                    MessageBoxScreen messageBox = new MessageBoxScreen(Resources.CannotSendMessage,
                                                            MessageBoxScreen.MsgBoxButtons.Ok);

                    this.ScreenManager.AddScreen(messageBox, e.PlayerIndex);

                    return;
                }
            }
            else if (this.currentMenu == Menus.ACD)
            {
                // Go to the game screen
                this.menu.IsActive = false;

                LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.RareCoins));
            }
            else if (this.currentMenu == Menus.NewGame)
            {
                //Go to the game screen
                if (!Guide.IsTrialMode)
                {
                    this.menu.IsActive = false;
                    LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.AlternateAB));
                }
                else
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen(Resources.NotAvailableInTrial,
                                                                        MessageBoxScreen.MsgBoxButtons.Ok);
                    messageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(NotAvailableMessageBoxAccepted);
                    this.ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }
            }
        }

        /// <summary>
        /// Main: opens the credits screen. ACD: starts Up'n'down. NewGame: starts Waggle, with no
        /// trial check.
        /// </summary>
        void x_OnSelect3(object sender, SelectEventArgs e)
        {
            if (this.currentMenu == Menus.Main)
            {
                // Go to the credits screen
                this.menu.IsActive = false;

                LoadingScreen.Load(this.ScreenManager, false, null, new CreditScreen());
            }
            else if (this.currentMenu == Menus.ACD)
            {
                // Go to the game screen
                this.menu.IsActive = false;

                LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.UpnDown));
            }
            else if (this.currentMenu == Menus.NewGame)
            {
                this.menu.IsActive = false;

                LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.Waggle));
            }
        }

        /// <summary>
        /// Main: Bonus Games switches to the cash-dash submenu. NewGame: starts QuickFinger unless
        /// in trial mode. In the ACD menu this handler does nothing.
        /// </summary>
        void x_OnSelect4(object sender, SelectEventArgs e)
        {
            if (this.currentMenu == Menus.Main)
            {
                // add the ACD sub-menu
                this.currentMenu = Menus.ACD;
                NewACDMenu();
            }
            else if (this.currentMenu == Menus.NewGame)
            {
                //Go to the game screen
                if (!Guide.IsTrialMode)
                {
                    this.menu.IsActive = false;
                    LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.QuickFinger));
                }
                else
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen(Resources.NotAvailableInTrial,
                                                                                                MessageBoxScreen.MsgBoxButtons.Ok);
                    messageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(NotAvailableMessageBoxAccepted);
                    this.ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }
            }
        }

        /// <summary>
        /// NewGame: starts SimonSaid, with no trial check.
        /// </summary>
        void x_OnSelect5(object sender, SelectEventArgs e)
        {
            if (this.currentMenu == Menus.NewGame)
            {
                //Go to the SimonSaid game
                this.menu.IsActive = false;

                LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.SimonSaid));
            }
            else if (this.currentMenu == Menus.Main)
            {
                // Removes this screen directly, without the confirmation box that x_OnCancel
                // shows.
                ExitScreen();
            }
        }

        /// <summary>
        /// NewGame: starts Relaxed unless in trial mode; on the main menu it does nothing.
        /// </summary>
        void x_OnSelect6(object sender, SelectEventArgs e)
        {
            if (this.currentMenu == Menus.NewGame)
            {
                //Go to the game screen
                if (!Guide.IsTrialMode)
                {
                    this.menu.IsActive = false;
                    LoadingScreen.Load(this.ScreenManager, false, null, new LoginScreen(ButtonBashGameScreen.GameType.Relaxed));
                }
                else
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen(Resources.NotAvailableInTrial,
                                                                        MessageBoxScreen.MsgBoxButtons.Ok);
                    messageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(NotAvailableMessageBoxAccepted);
                    this.ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }
            }
            else if (this.currentMenu == Menus.Main)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Shared cancel for every item. The main menu asks for exit confirmation, and any submenu
        /// rebuilds the main menu, which also resets the highlighted item.
        /// </summary>
        void x_OnCancel(object sender, SelectEventArgs e)
        {
            if (this.currentMenu == Menus.Main)
            {
				// Exit the game
                MessageBoxScreen messageBox = new MessageBoxScreen(Resources.ConfirmExit,
                                                            MessageBoxScreen.MsgBoxButtons.YesNo);
                messageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(ConfirmExitMessageBoxAccepted);

                this.ScreenManager.AddScreen(messageBox, ControllingPlayer);                
            }
            else
            {
                // Go back to the main menu
                this.currentMenu = Menus.Main; 
                // Rebuilding replaces the submenu's Menu object, so the main menu starts fresh
                // rather than resuming its earlier selection.
                NewMainMenu();
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // check if this is the first time they've hit exit in trial mode
            if (!this.ScreenManager.TrialOver)
            {
                // The flag lives on ScreenManager, so only the first confirmed exit shows the
                // trial-over screen; any later confirmation exits the game. ElapsedTrialTime is
                // set to 300 at the same time.
                this.ScreenManager.TrialOver = true;
                this.ScreenManager.ElapsedTrialTime = 300.0f;

                // The true argument makes this a slow load, unlike the menu's game launches, which
                // pass false.
                LoadingScreen.Load(this.ScreenManager, true, null, new TrialOverScreen());
            }
            else
            {
                // we're done with the trial, so exit
                ScreenManager.Game.Exit();
            }
        }

        /// <summary>
        /// Intentionally empty: accepting the not-in-trial message simply closes the box and leaves
        /// the menu as it was.
        /// </summary>
        void NotAvailableMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // stop
        }

        #endregion
    }
}
