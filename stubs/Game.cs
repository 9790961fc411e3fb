// Stand-in for the XNA Framework 3.1 game loop (Game, GameTime, components, services). Run()
// reads one line of pad input from standard input per frame, steps 1/60 s of game time, updates,
// draws and presents; it ends on Exit() or when the input ends.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalRealTime = totalRealTime;
            ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalRealTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public class GameComponent
    {
        public GameComponent(Game game) { Game = game; }

        public Game Game { get; private set; }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }

        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }

        public virtual void Draw(GameTime gameTime) { }
    }

    public class GameComponentCollection : Collection<GameComponent> { }

    /// <summary>
    /// The game registers no services, so none is found.
    /// </summary>
    public class GameServiceContainer : IServiceProvider
    {
        public object GetService(Type type) { return null; }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.graphicsDeviceManager = this;
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
    }

    public class Game : IDisposable
    {
        private static readonly TimeSpan frameTime = TimeSpan.FromTicks(166667);

        internal GraphicsDeviceManager graphicsDeviceManager;
        private bool exiting;

        public Game()
        {
            Services = new GameServiceContainer();
            Components = new GameComponentCollection();
            Content = new ContentManager(Services);
        }

        public GameServiceContainer Services { get; private set; }
        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; private set; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// The console window always has the focus.
        /// </summary>
        public bool IsActive { get { return true; } }

        public void Exit() { exiting = true; }

        /// <summary>
        /// The stand-in steps game time by 1/60 s whatever the wall clock does, so there is no
        /// long frame to forget.
        /// </summary>
        public void ResetElapsedTime() { }

        public void Run()
        {
            GraphicsDevice = new GraphicsDevice(graphicsDeviceManager.PreferredBackBufferWidth,
                                                graphicsDeviceManager.PreferredBackBufferHeight);
            GamePad.SetFrame("");
            foreach (GameComponent component in new List<GameComponent>(Components))
                component.Initialize();

            TimeSpan total = TimeSpan.Zero;
            string line;
            while (!exiting && (line = Console.In.ReadLine()) != null)
            {
                int frames;
                // Unlike XNA, whose loop runs on the clock, each input line is one frame of pad
                // state, and a line holding just a number N runs N frames with the pad line set
                // empty; for example, "120" steps 2 s of game time.
                if (int.TryParse(line.Trim(), out frames))
                    line = "";
                else
                    frames = 1;
                GamePad.SetFrame(line);

                for (int i = 0; i < frames && !exiting; i++)
                {
                    total += frameTime;
                    GameTime gameTime = new GameTime(total, frameTime, total, frameTime);
                    GraphicsDevice.Frame++;
                    // Every component is updated, then drawn, in the order it was added; XNA
                    // instead skips components that are not Enabled or Visible and sorts them by
                    // UpdateOrder and DrawOrder.
                    foreach (GameComponent component in new List<GameComponent>(Components))
                        component.Update(gameTime);
                    if (exiting)
                        break;
                    foreach (GameComponent component in new List<GameComponent>(Components))
                    {
                        DrawableGameComponent drawable = component as DrawableGameComponent;
                        if (drawable != null)
                            drawable.Draw(gameTime);
                    }
                    GraphicsDevice.Present();
                }
            }
        }

        public void Dispose() { }
    }
}
