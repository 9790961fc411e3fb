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

    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game) { Game = game; }

        public Game Game { get; private set; }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }

        public void Dispose() { }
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

        protected virtual void UnloadContent() { }

        public virtual void Draw(GameTime gameTime) { }
    }

    public class GameComponentCollection : Collection<IGameComponent> { }

    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider) { services[type] = provider; }

        public object GetService(Type type)
        {
            object provider;
            services.TryGetValue(type, out provider);
            return provider;
        }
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
        internal GraphicsDeviceManager graphicsDeviceManager;
        private bool exiting;

        public Game()
        {
            Services = new GameServiceContainer();
            Components = new GameComponentCollection();
            Content = new ContentManager(Services);
            TargetElapsedTime = TimeSpan.FromTicks(166667);
            IsActive = true;
        }

        public GameServiceContainer Services { get; private set; }
        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public TimeSpan TargetElapsedTime { get; set; }
        public bool IsActive { get; private set; }

        public void Exit() { exiting = true; }

        /// <summary>
        /// The stand-in steps game time by TargetElapsedTime whatever the wall clock does, so there is
        /// no long frame to forget.
        /// </summary>
        public void ResetElapsedTime() { }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in new List<IGameComponent>(Components))
                component.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(Components))
            {
                GameComponent updateable = component as GameComponent;
                if (updateable != null)
                    updateable.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(Components))
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null)
                    drawable.Draw(gameTime);
            }
        }

        public void Run()
        {
            int width = graphicsDeviceManager != null ? graphicsDeviceManager.PreferredBackBufferWidth : 800;
            int height = graphicsDeviceManager != null ? graphicsDeviceManager.PreferredBackBufferHeight : 600;
            GraphicsDevice = new GraphicsDevice(width, height);
            GamePad.Reset();
            Initialize();

            TimeSpan total = TimeSpan.Zero;
            string line;
            while (!exiting && (line = Console.In.ReadLine()) != null)
            {
                int frames;
                if (!int.TryParse(line.Trim(), out frames))
                {
                    frames = 1;
                    GamePad.SetFrame(line);
                }
                else
                {
                    GamePad.SetFrame("");
                }

                for (int i = 0; i < frames && !exiting; i++)
                {
                    total += TargetElapsedTime;
                    GameTime gameTime = new GameTime(total, TargetElapsedTime, total, TargetElapsedTime);
                    GraphicsDevice.Frame++;
                    Update(gameTime);
                    if (exiting)
                        break;
                    Draw(gameTime);
                    GraphicsDevice.Present();
                }
            }
            UnloadContent();
        }

        public void Dispose() { }
    }
}
