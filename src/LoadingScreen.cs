#region File Description
//-----------------------------------------------------------------------------
// LoadingScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Threading;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AvaBash
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    internal class LoadingScreen : GameScreen
    {
        #region Fields

        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        System.Random random = new System.Random();

        //3D Models
        float modelScale = 0.25f;

        #endregion
        #region Initialization

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            // Next(4) yields 0 to 3, which matches the four cases in Draw.
            currentModel = random.Next(4);

            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            // if we are going to be doing some slow loading, launch a
            // background thread to take care of it while we just display
            // animations in the main thread.
            if (loadingIsSlow)
            {
                // Only slow loads get a worker and these cached references. Otherwise
                // backgroundThread stays null and Update adds the screens without it.
                backgroundThread = new Thread(BackgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);
                graphicsDevice = screenManager.GraphicsDevice;

                // now grab the services
                IServiceProvider serviceProvider = screenManager.Game.Services;
                networkSession =
                    (NetworkSession)serviceProvider.GetService(typeof(NetworkSession));
                messageDisplay =
                    (IMessageDisplay)serviceProvider.GetService(typeof(IMessageDisplay));
            }
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                if (backgroundThread != null)
                {
                    // This must be set before the thread starts, because GetGameTime builds every
                    // time value from it.
                    loadStartTime = gameTime;
                    backgroundThread.Start();
                }

                ScreenManager.RemoveScreen(this);

                // The worker keeps drawing and updating the network session while these screens
                // are added on this thread. Null entries are skipped.
                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                if (backgroundThread != null)
                {
                    // signal the background thread to exit, and wait for it
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                // This keeps the time spent loading from being reported as one long elapsed
                // interval on the next update.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough to just test
            // whether TransitionState is zero: we only return to zero when the
            // screen is about to actually become active (which happens slightly
            // later, on the next iteration of the Update method).
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // Update reads this flag on its next call, for the reason given above.
                otherScreensAreGone = true;
            }


            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                string message = Resources.Loading;

                // Center the text in the viewport.
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // The text is measured before the dots are appended, so it stays in place while
                // the dots grow to the right. A 1280x720 viewport with 200x40 text gives (540,
                // 340).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                // TransitionAlpha fades the text in along with the screen transition.
                Color color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);

                // Draw the text.
                loadAnimationTimer += gameTime.ElapsedGameTime;

                int numDots;
                // animate the dot in the loading screen.
                numDots = (int)(loadAnimationTimer.TotalSeconds * 5) % 10;

                // create the actual string for this frame
                message += new string('.', numDots);

                switch (currentModel)
                {
                    case 0: DrawModel(ScreenManager.AModel); break;
                    case 1: DrawModel(ScreenManager.BModel); break;
                    case 2: DrawModel(ScreenManager.XModel); break;
                    case 3: DrawModel(ScreenManager.YModel); break;
                }

                // SaveState restores the device state after End, so the next frame's model draw
                // does not inherit the sprite render state.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                {
                    spriteBatch.DrawString(font, message, textPosition, color);
                }
                spriteBatch.End();
            }
        }
        #endregion

        #region Threading

        // the game time at which the background loading started.
        Microsoft.Xna.Framework.GameTime loadStartTime;

        // how long in total the background thread has been working.
        TimeSpan loadTime;

        // Store the graphics device that we will want to draw on,
        // the network session that we want to draw (if any), and the
        // screen manager that will provide the message box services.
        GraphicsDevice graphicsDevice;
        NetworkSession networkSession;
        IMessageDisplay messageDisplay;

        // the background thread that will take care of the loading.
        Thread backgroundThread;

        // Set this flag solely from the main game thread.
        EventWaitHandle backgroundThreadExit;

        // the animation timer is needed so the "Loading..." text animates. we
        // need to store this member variable because between frames of the loading
        // screen we break back into the main game thread for a bit.
        TimeSpan loadAnimationTimer;

        //3D models
        int currentModel;
        /// <summary>
        /// The worker advances this by 0.5 radians per second of measured time.
        /// </summary>
        float modelYRotation;

        /// <summary>
        /// Worker thread function. This runs separately from the rest of the game,
        /// drawing the loading animation and keeping the network session updated.
        /// </summary>
        void BackgroundWorkerThread()
        {
            // timing stuff
            long lastTimerTick = Stopwatch.GetTimestamp();

            // While we haven't been signaled to exit, keep spinning.
            while (!backgroundThreadExit.WaitOne(33, false))
            {
                // we can't use a simple Stopwatch here because we need to set the total real time to
                // use here.
                Microsoft.Xna.Framework.GameTime gameTime = GetGameTime(ref lastTimerTick);

                // update the yaw rotation
                modelYRotation += (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f;

                // animate the frame
                DrawLoadAnimation(gameTime);

                // Each pass waits up to 33 ms on the exit event and stops as soon as it is set,
                // which gives roughly 30 frames a second.
                UpdateNetworkSession();
            }
        }


        /// <summary>
        /// called by the background thread. creates a new GameTime so
        /// that the timing of the background thread's work can be tracked separately from the
        /// game thread.
        /// </summary>
        Microsoft.Xna.Framework.GameTime GetGameTime(ref long lastTimerTick)
        {
            // what is the current tick?
            long tick = System.Diagnostics.Stopwatch.GetTimestamp();

            // determine time elapsed since the last frame
            long elapsedTicks = tick - lastTimerTick;
            // Each call measures only the interval since the previous one. Stopwatch units are
            // multiplied up before dividing, to keep precision: at a frequency of 3,000,000,
            // 100,000 units become 333,333 ticks, about 33 ms.
            lastTimerTick = tick;

            // determine how long in total the background thread has been working
            TimeSpan elapsedTime = TimeSpan.FromTicks((elapsedTicks * TimeSpan.TicksPerSecond) / System.Diagnostics.Stopwatch.Frequency);
            loadTime += elapsedTime;

            // return a new game time data item
            return new Microsoft.Xna.Framework.GameTime(loadStartTime.TotalRealTime + loadTime, elapsedTime, loadStartTime.TotalGameTime + loadTime, elapsedTime);
        }

        /// <summary>
        /// called, possibly repeatedly, by the background thread to provide "Loading..." UI feedback
        /// to the user.
        /// </summary>
        void DrawLoadAnimation(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // After a drawing failure graphicsDevice is set to null, so later frames stop here.
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
                return;

            // this is not the main game thread. As such, occasional glitches can
            // happen during device shutdown.
            try
            {
                // first, clear the screen
                graphicsDevice.Clear(Color.Black);

                // now draw ourselves
                this.Draw(gameTime);

                // and the message box, if it exists
                if (messageDisplay != null)
                {
                    // be sure to update the MessageBox with the same GameTime
                    // as the rest of the game
                    messageDisplay.Update(gameTime);
                    // The message box is updated and drawn with the worker's time, so it keeps
                    // animating during the load.
                    messageDisplay.Draw(gameTime);
                }

                // and flip to the new display. Note that during the loading screen, the
                // main game thread stops drawing entirely, so we want to do this explicitly here.
                graphicsDevice.Present();
            }
            catch
            {
                // something bad happened while we were drawing, most likely because
                // we're in the process of shutting down the game. As such, we will
                // stop trying to draw.
                graphicsDevice = null;
            }
        }

        private void DrawModel(Model theModel)
        {
            Matrix[] transforms = new Matrix[theModel.Bones.Count];
            theModel.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in theModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // The model is scaled to a quarter and spun about Y, and the translation to
                    // the origin leaves it in place. The camera sits 10 units out on Z, looking at
                    // the origin.
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(modelScale) * Matrix.CreateRotationY(modelYRotation) * Matrix.CreateTranslation(Vector3.Zero);
                    effect.View = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), graphicsDevice.Viewport.AspectRatio, 1f, 10000);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// if there is a network session that has not ended, we need to call Update
        /// on it regularly while loading. This method takes care of that.
        /// </summary>
        void UpdateNetworkSession()
        {
            // Ended sessions are not updated.
            if (networkSession == null || networkSession.SessionState == NetworkSessionState.Ended)
                return;

            try
            {
                networkSession.Update();
            }
            catch
            {
                // Dropping the session after a failure stops further updates on it during this
                // load.
                networkSession = null;
            }
        }

        #endregion
    }
}
