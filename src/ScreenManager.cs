/*
 * Runs the game's screens as a stack and holds what they share. Screens are added with AddScreen;
 * they are loaded at once if the component has already started, or all together at the end of
 * LoadContent if they were added before. Each frame, Update reads input once and walks the stack
 * from the top, so only the topmost screen still transitioning on or active handles input; then it
 * advances the XACT audio and the trial clock. Draw paints the screens that are not hidden, bottom
 * first, so the top one ends up in front. Assets, camera matrices, sounds, music and round state
 * are public fields that screens read and write directly.
 */
using System.Collections.Generic;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace AvaBash
{
    /// <summary>
    /// The sound set that a correct answer plays.
    /// </summary>
    public enum SoundTypes
    {
        Type1,
        Type2,
        Type3,
        Type4
    }

    /// <summary>
    /// Keeps the stack of screens: updates them from the top down, gives the input to the topmost
    /// screen that is on, and draws them from the bottom up. It also holds the assets and the state
    /// that every screen shares.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Seconds of trial play before the trial is over.
        /// </summary>
        const float TRIALTIME = 300.0f;

        #region Fields

        /// <summary>
        /// The stack itself, bottom screen first; the last element is the topmost screen.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Scratch copy refilled each Update, so screens may add or remove screens while the stack
        /// is walked without changing the list being iterated.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// One InputState for all screens, updated once per frame before any screen sees it.
        /// </summary>
        InputState input = new InputState();

        /// <summary>
        /// Set only after base.Initialize has returned. XNA's DrawableGameComponent.Initialize
        /// calls LoadContent, so until then screens are loaded by the loop at the end of
        /// LoadContent; afterwards AddScreen and RemoveScreen load and unload them one by one.
        /// </summary>
        bool isInitialized;

        /// <summary>
        /// Created in LoadContent and pumped by Update every frame, which XACT needs in order for
        /// cues from the SoundBank to play and finish.
        /// </summary>
        AudioEngine audioEngine;
        WaveBank waveBank;

        #endregion

        #region Shared assets

        public SpriteBatch SpriteBatch;

        public SpriteFont Font;
        public SpriteFont Font70;

        public Texture2D BlankTexture;
        public Texture2D BackgroundTexture;
        public Texture2D ScrollingBackgroundTex;
        public Texture2D SelectedTex;
        public Texture2D NotSelectedTex;
        public Texture2D MessageBox;
        public Texture2D SmallA, SmallB, SmallX, SmallY, SmallLB, SmallRB, SmallBack, SmallStart, SmallDPad;

        public Model AModel, BModel, XModel, YModel;
        /// <summary>
        /// One model per digit 0 to 9, indexed by the digit.
        /// </summary>
        public Model[] Numbers = new Model[10];

        public Object3D Floor, BackGround, Pedestal1, Pedestal2, Pedestal3, Pedestal4, Swings, Roundabout,
            RoundAboutShadow, Bin, Lamppost, Bench, BenchShadow, Tree1, Tree2, Tree3, Tick, Cross;

        /// <summary>
        /// The park's layout is a scene, which is not here, so these lists start empty.
        /// </summary>
        public List<Object3D> FencePanels = new List<Object3D>();
        public List<Vector3> BinPositions = new List<Vector3>();
        public List<Vector3> LampPositions = new List<Vector3>();
        public List<Vector3> BenchPositions = new List<Vector3>();
        public List<float> BenchYRotations = new List<float>();
        public List<Vector3> Tree1Positions = new List<Vector3>();
        public List<Vector3> Tree2Positions = new List<Vector3>();
        public List<Vector3> Tree3Positions = new List<Vector3>();
        public List<Vector3> TreeClusters = new List<Vector3>();
        public List<TreeCluster> TreeCluster1Positions = new List<TreeCluster>();

        public Matrix View;
        public Matrix Projection;

        public Viewport ViewPort;
        public Rectangle ViewPortRect;
        public Rectangle OrigTitleSafeArea;

        public SoundBank SoundBank;
        public SoundTypes CurrentSoundType = SoundTypes.Type1;

        public Song ThemeMusic;
        public Song InGameMusic;

        public CustomAvatarAnimationData WalkAnimation;
        public CustomAvatarAnimationData RunAnimation;

        /// <summary>
        /// The avatar that runs on the menus.
        /// </summary>
        public AvatarDude RunningDude;

        public TickerTapeTextured TickerTape;

        #endregion

        #region Shared state

        /// <summary>
        /// LoginScreen.StartGame clears both flags before each round starts.
        /// </summary>
        public bool ScoringExplained;
        public bool ScoringActive;

        /// <summary>
        /// Set by UpdateTrial; once it is true, the trial clock stops counting.
        /// </summary>
        public bool TrialOver;
        /// <summary>
        /// Seconds of game time played in trial mode, compared with TRIALTIME each frame.
        /// </summary>
        public double ElapsedTrialTime;

        public PlayerScoreTable PlayerScores = new PlayerScoreTable();

        /// <summary>
        /// First names for the computer players, at least four of each.
        /// </summary>
        public List<string> MaleNames = new List<string> { "Alan", "Barry", "Colin", "Dave", "Eddie", "Frank" };
        public List<string> FemaleNames = new List<string> { "Alice", "Betty", "Claire", "Diane", "Emma", "Fiona" };

        #endregion

        #region Initialization

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        /// <summary>
        /// Loads the shared assets once, then the content of the screens added before start.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            // The viewport is read once here, so ViewPort, ViewPortRect and OrigTitleSafeArea keep
            // the back buffer size from load time; an 800 x 600 buffer, for example, gives
            // ViewPortRect (0, 0, 800, 600).
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            ViewPort = GraphicsDevice.Viewport;
            ViewPortRect = new Rectangle(0, 0, ViewPort.Width, ViewPort.Height);
            OrigTitleSafeArea = ViewPort.TitleSafeArea;

            Font = content.Load<SpriteFont>(@"Assets\fonts\calibri24");
            Font70 = content.Load<SpriteFont>(@"Assets\fonts\calibri70");

            BlankTexture = content.Load<Texture2D>(@"Assets\textures\blank");
            BackgroundTexture = content.Load<Texture2D>(@"Assets\backgrounds\ground");
            ScrollingBackgroundTex = content.Load<Texture2D>(@"Assets\backgrounds\clouds");
            SelectedTex = content.Load<Texture2D>(@"Assets\textures\selected");
            NotSelectedTex = content.Load<Texture2D>(@"Assets\textures\notSelected");
            MessageBox = content.Load<Texture2D>(@"Assets\textures\messageBox");
            SmallA = content.Load<Texture2D>(@"Assets\buttons\smallA");
            SmallB = content.Load<Texture2D>(@"Assets\buttons\smallB");
            SmallX = content.Load<Texture2D>(@"Assets\buttons\smallX");
            SmallY = content.Load<Texture2D>(@"Assets\buttons\smallY");
            SmallLB = content.Load<Texture2D>(@"Assets\buttons\smallLB");
            SmallRB = content.Load<Texture2D>(@"Assets\buttons\smallRB");
            SmallBack = content.Load<Texture2D>(@"Assets\buttons\smallBack");
            SmallStart = content.Load<Texture2D>(@"Assets\buttons\smallStart");
            SmallDPad = content.Load<Texture2D>(@"Assets\buttons\smallDPad");

            AModel = content.Load<Model>(@"Assets\3DModels\buttons\A");
            BModel = content.Load<Model>(@"Assets\3DModels\buttons\B");
            XModel = content.Load<Model>(@"Assets\3DModels\buttons\X");
            YModel = content.Load<Model>(@"Assets\3DModels\buttons\Y");
            // Loads the asset names "0" through "9" from the numbers folder into the matching
            // slot.
            for (int i = 0; i < Numbers.Length; i++)
            {
                Numbers[i] = content.Load<Model>(@"Assets\3DModels\numbers\" + i);
            }

            Floor = LoadObject(content, "floor");
            BackGround = LoadObject(content, "background");
            // Each LoadObject call makes a new Object3D, so the four pedestals are separate
            // objects, while ContentManager hands back the same cached Model for the repeated
            // asset name.
            Pedestal1 = LoadObject(content, "pedestal");
            Pedestal2 = LoadObject(content, "pedestal");
            Pedestal3 = LoadObject(content, "pedestal");
            Pedestal4 = LoadObject(content, "pedestal");
            Swings = LoadObject(content, "swings");
            Roundabout = LoadObject(content, "roundabout");
            RoundAboutShadow = LoadObject(content, "roundaboutShadow");
            Bin = LoadObject(content, "bin");
            Lamppost = LoadObject(content, "lamppost");
            Bench = LoadObject(content, "bench");
            BenchShadow = LoadObject(content, "benchShadow");
            Tree1 = LoadObject(content, "tree1");
            Tree2 = LoadObject(content, "tree2");
            Tree3 = LoadObject(content, "tree3");
            Tick = LoadObject(content, "tick");
            Cross = LoadObject(content, "cross");

            // The XACT engine is made first because the wave bank and the sound bank are both
            // created against it.
            audioEngine = new AudioEngine(@"Content\Assets\Audio\AvaBash.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Assets\Audio\Wave Bank.xwb");
            SoundBank = new SoundBank(audioEngine, @"Content\Assets\Audio\Sound Bank.xsb");

            ThemeMusic = content.Load<Song>(@"Assets\Audio\Wavs\Happy Boy Theme");
            InGameMusic = content.Load<Song>(@"Assets\Audio\Wavs\TheChase");

            WalkAnimation = content.Load<CustomAvatarAnimationData>(@"Assets\Animations\Walk");
            RunAnimation = content.Load<CustomAvatarAnimationData>(@"Assets\Animations\Run");

            // A random avatar at the origin. The walk and run animations loaded above go into
            // slots 0 and 1, and it starts on Run.
            RunningDude = new AvatarDude("", Vector3.Zero, AvatarDescription.CreateRandom());
            RunningDude.CustomAnimations[0] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(WalkAnimation.Name, WalkAnimation.Length, WalkAnimation.Keyframes);
            RunningDude.CustomAnimations[1] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(RunAnimation.Name, RunAnimation.Length, RunAnimation.Keyframes);
            RunningDude.CurrentType = AnimationType.Run;

            // The tape runs along the bottom of the screen, coming in from the right.
            TickerTape = new TickerTapeTextured(content.Load<Texture2D>(@"Assets\textures\coins"),
                                                new Vector2(ViewPort.Width, ViewPort.Height));

            // The theme music starts as soon as the shared assets are loaded, before any screen's
            // own content is loaded.
            MediaPlayer.Play(ThemeMusic);

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        Object3D LoadObject(ContentManager content, string name)
        {
            Object3D theObject = new Object3D();
            theObject.Model = content.Load<Model>(@"Assets\3DModels\park\" + name);
            return theObject;
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            input.Update();

            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            // Starts as if focus were elsewhere when the game window is not active, so then no
            // screen gets input this frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Top down: only the first screen that is on gets the input, and every screen under a
            // non-popup screen is covered.
            while (screensToUpdate.Count > 0)
            {
                // Example with a stack of background, menu and a popup on top: the popup is
                // updated uncovered and takes the input. Being a popup, it leaves
                // coveredByOtherScreen false, so the menu is updated uncovered but gets no input.
                // The menu is not a popup, so the background is updated as covered.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only a screen that is transitioning on or active can take the input or cover the
                // screens below; one that is transitioning off or hidden does neither.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input, gameTime);
                        otherScreenHasFocus = true;
                    }

                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            audioEngine.Update();

            UpdateTrial(gameTime);
        }

        /// <summary>
        /// Counts the trial's play time; when it runs out the trial is over. A bought game has no
        /// trial to end.
        /// </summary>
        void UpdateTrial(GameTime gameTime)
        {
            // Outside trial mode, TrialOver is set every frame and the clock is never counted.
            if (!Guide.IsTrialMode)
            {
                TrialOver = true;
                return;
            }

            if (!TrialOver)
            {
                // Counts game time, not wall time; at 1/60 s per frame, the 300 s limit is reached
                // after 18000 frames.
                ElapsedTrialTime += gameTime.ElapsedGameTime.TotalSeconds;
                if (ElapsedTrialTime >= TRIALTIME)
                {
                    TrialOver = true;
                    // TrialOver is set just before this, so the TrialOverScreen is loaded only
                    // once.
                    LoadingScreen.Load(this, true, null, new TrialOverScreen());
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Walks a copy, so a screen may add or remove screens during its Draw. Bottom first,
            // so later screens are painted over earlier ones.
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // Ties the screen to this manager and its controlling player before any LoadContent
            // call, since a screen's LoadContent may read ScreenManager, as CreditScreen's does.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            // Also removed from the scratch list, so a screen removed during this frame's Update
            // walk is not updated after its removal.
            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// A copy of the screens, bottom first, so that callers may add or remove screens while
        /// they walk it.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Darkens the whole screen by drawing the blank texture over it in black at the given
        /// alpha.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            // Alpha 0 leaves the frame unchanged, 255 covers it in solid black, and 128 roughly
            // halves every colour's brightness under alpha blending.
            SpriteBatch.Draw(BlankTexture, ViewPortRect, new Color(0, 0, 0, (byte)alpha));
            SpriteBatch.End();
        }

        #endregion
    }
}
