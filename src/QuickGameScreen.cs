/*
 * Runs a reaction game in which signed-in players and computer-controlled avatars each stand on
 * one of four pedestals. After a five-second countdown, a random controller button is chosen and a
 * suspense cue plays; the first to press that button, or the bot whose random answer time runs out
 * first, gets a tick and has its pedestal raised one step. The game ends as soon as any pedestal
 * reaches finalY. Update then ranks everyone by pedestal height, adds each place to
 * ScreenManager.PlayerScores once, and plays fanfare, then applause with ticker tape; after a
 * further wait the A button returns to the menu. Human avatars live in each SignedInGamer's Tag
 * and bots in aiPlayers, while the pedestals, sound bank, camera matrices and scenery models are
 * shared through ScreenManager. LoadContent must run before Update or Draw, since it, through
 * LoadAssets, fetches the countdown cue, sets the camera and puts the pedestals at startY.
 */
namespace AvaBash
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    class QuickGameScreen : GameScreen
    {
        #region Fields

        const float PEDESTALMOVE = 0.05f;

        /// <summary>
        /// Shared source for bot names, bot speeds, answer delays, the chosen button and the
        /// end-of-game animation picks.
        /// </summary>
        private Random random = new Random();
        /// <summary>
        /// Reads the base class's IsActive; Update uses it to pause cues while another screen has
        /// focus and to resume them afterwards.
        /// </summary>
        bool IsActive
        {
            get { return base.IsActive; }
        }
        /// <summary>
        /// Created on the first LoadContent and emptied in UnloadContent; the fonts, button
        /// textures and bot pictures are loaded through it.
        /// </summary>
        ContentManager content;

        private SpriteFont calibri70;
        private SpriteFont calibri60;
        private SpriteFont calibri50;
        private SpriteFont calibri28;
        private SpriteFont calibri24;
        private SpriteFont calibri22;
        private SpriteFont calibri10;
        
        /// <summary>
        /// Viewport width over height, read in LoadAssets and handed to every avatar's Update.
        /// </summary>
        private float aspectRatio;

        private Texture2D aTex;
        private Texture2D bTex;
        private Texture2D xTex;
        private Texture2D yTex;

        private List<Model> particleModels = new List<Model>();
        private Particles3D particles = new Particles3D();
        /// <summary>
        /// Passed to each avatar's Update; LoadAssets points it, and targetCamera, at the same
        /// mainCamera object, whose position and target also build ScreenManager.View.
        /// </summary>
        private Camera3D currentCamera = new Camera3D();
        private Camera3D targetCamera = new Camera3D();
        private Camera3D mainCamera = new Camera3D();
        private Vector3 cameraDirection = Vector3.Zero;
        private Vector3 cameraRotation = Vector3.Zero;

        RuleOfThirds thirds;
        int numAI;
        /// <summary>
        /// Started once the fanfare has finished at the end of the game; it is updated and drawn
        /// every frame.
        /// </summary>
        AnimatedModels tickerTape = new AnimatedModels(275);
        /// <summary>
        /// Rebuilt once when the game ends; GetPosition reads each entry's CurrentPlace to choose
        /// end animations and the place digits drawn above heads, falling back to 3 while the list
        /// is empty.
        /// </summary>
        List<PlayerScore> playerScores = new List<PlayerScore>();
        /// <summary>
        /// Copy of the tags passed in; membership decides IsTakingPart, and its order fixes each
        /// human's pedestal index in Update and in the scoring pass.
        /// </summary>
        List<string> gamerTags = new List<string>();
        List<AvatarDude> aiPlayers = new List<AvatarDude>();
        /// <summary>
        /// Four corner spots where avatars appear when created; the first gameplay Update moves
        /// each onto its pedestal spot through GetPedestal. Humans take the first slots in
        /// SignedInGamers order and bots the ones after.
        /// </summary>
        Vector3[] playerStartPositions;
        /// <summary>
        /// The Y given to the four pedestals in LoadAssets. The step size is worked out from this
        /// value and finalY.
        /// </summary>
        float startY = -2.5133057f;
        /// <summary>
        /// Height at which a pedestal ends the game. With startY at -2.5133057 each step is
        /// (2.5133057 + 2) / 5 = 0.90266114, so five steps cover the distance in exact arithmetic.
        /// The step sums absolute values, which only equals the gap while startY is below zero and
        /// finalY above it.
        /// </summary>
        float finalY = 2;
        private Vector3 scorePos = Vector3.Zero;
        SpriteBatch spriteBatch;

        /// <summary>
        /// False until the first gameplay Update has stood every avatar on its pedestal spot; set
        /// once index 3 is handled, when there are no bots, or when fewer than three tags are
        /// listed.
        /// </summary>
        bool positionsSet = false;
        /// <summary>
        /// Stops a repeated LoadContent from building the avatars again.
        /// </summary>
        bool avatarsLoaded = false;
        /// <summary>
        /// Guards the end-of-game ranking so places are added to ScreenManager.PlayerScores only
        /// once per game.
        /// </summary>
        bool placingDone = false;

        Cue fanfare;
        Cue applause;
        Cue countDown;
        /// <summary>
        /// Fetched fresh for each round because an XACT cue can only be played once; answers are
        /// ignored until it stops.
        /// </summary>
        Cue suspense;
        /// <summary>
        /// Seconds of countdown so far. Rounds start once it reaches STARTOFGAMEPAUSE, and bots act
        /// only once it is strictly greater and the countdown cue has stopped.
        /// </summary>
        float startOfGamePauseElapsed;
        const float STARTOFGAMEPAUSE = 5;

        /// <summary>
        /// Bot speed is random.Next(80, 100) / 1000 times a factor in [1.1, 2.1). For example, 90
        /// and 0.5 give 0.09 * 1.6 = 0.144, and the full range runs from 0.088 to just under 0.208.
        /// </summary>
        const int AISPEEDMIN = 80;
        const int AISPEEDMAX = 100;
        /// <summary>
        /// Number of steps a pedestal needs to climb from startY to finalY.
        /// </summary>
        const int GOES = 5;

        /// <summary>
        /// True while a round is open; cleared by the first correct answer in IGotItCorrect or when
        /// AllPlayersAnswered holds.
        /// </summary>
        bool attempt;
        /// <summary>
        /// Counts only while no round is open, so the three-second gap runs from the close of one
        /// round to the start of the next.
        /// </summary>
        float elapsedSinceLastAttempt;
        const float TIMEBETWEENATTEMPTS = 3;
        
        Buttons currentButton;

        /// <summary>
        /// Multiplier on avatar height that sets how far above the avatar's position the tick or
        /// cross model is drawn.
        /// </summary>
        const float HEIGHTADJUST = 1.5f;
        /// <summary>
        /// Bot answer delays are random.Next(45, 100) / 100f seconds, so between 0.45 and 0.99;
        /// they count only after the suspense cue stops.
        /// </summary>
        const int MINTIMETOANSWER = 45;
        const int MAXTIMETOANSWER = 100;
       
        /// <summary>
        /// Starts counting once the fanfare has stopped; at WAITAFTERAPPLAUSE seconds the continue
        /// prompt shows and A leads back to the menu.
        /// </summary>
        float elapsedAfterApplause;
        const float WAITAFTERAPPLAUSE = 5;
        #endregion

        #region Constructor and Initialization
        /// <summary>
        /// Copies the tag list, so later changes to the caller's list do not alter who takes part,
        /// then stores the bot count, the four start corners and the transition times.
        /// </summary>
        public QuickGameScreen(List<string> gamerTags, int numAI)
        {
            this.gamerTags = new List<string>();
            foreach (string gamertag in gamerTags)
            {
                this.gamerTags.Add(gamertag);
            }
            this.numAI = numAI;

            playerStartPositions = new Vector3[4];
            playerStartPositions[0] = new Vector3(-9.033579f, 0, -7.27806f);
            playerStartPositions[1] = new Vector3(9.033579f, 0, -7.27806f);
            playerStartPositions[2] = new Vector3(-9.033579f, 0, 7.27806f);
            playerStartPositions[3] = new Vector3(9.033579f, 0, 7.27806f);

            TransitionOnTime = TimeSpan.FromSeconds(3);
            TransitionOffTime = TimeSpan.FromSeconds(1.25);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            spriteBatch = ScreenManager.SpriteBatch;
            
            // The manager is kept across reloads, so only the first call creates it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            thirds = new RuleOfThirds(ScreenManager.GraphicsDevice);

            calibri70 = content.Load<SpriteFont>("Assets\\fonts\\calibri70");
            calibri60 = content.Load<SpriteFont>("Assets\\fonts\\calibri60");
            calibri50 = content.Load<SpriteFont>("Assets\\fonts\\calibri50");
            calibri28 = content.Load<SpriteFont>("Assets\\fonts\\calibri28");
            calibri24 = content.Load<SpriteFont>("Assets\\fonts\\calibri24");
            calibri22 = content.Load<SpriteFont>("Assets\\fonts\\calibri22");
            calibri10 = content.Load<SpriteFont>("Assets\\fonts\\calibri10");
            
            tickerTape.LoadContent(content);

            // Must come before anything reads countDown, the camera matrices or the pedestal
            // heights; it also puts all four pedestals back at startY for a new game.
            LoadAssets();

            // Each of these cues plays once, because Update calls Play only while IsPrepared
            // holds.
            fanfare = ScreenManager.SoundBank.GetCue("fanfare");
            applause = ScreenManager.SoundBank.GetCue("applause");

            // Stops playback when the active song is the asset named Happy Boy Theme; the outer
            // null check avoids reading Name when nothing is queued.
            if (MediaPlayer.Queue.ActiveSong != null)
            {if (MediaPlayer.Queue.ActiveSong.Name == "Assets\\Audio\\Wavs\\Happy Boy Theme")
                {    MediaPlayer.Stop();
                }}

            if (!avatarsLoaded)
            {
                // Counts from 1, so playerCount - 1 is the start slot for the current human, and
                // after the loop playerCount - 1 equals the number of humans created.
                int playerCount = 1;
                foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                {
                    
                        // Only gamers whose tag was passed to the constructor get an avatar;
                        // anyone else signed in is skipped.
                        if (IsTakingPart(signedInGamer.Gamertag))
                        {
                            AvatarDude player;
                           // Players without a valid avatar get a random look, so every
                           // participant still has a body.
                           if (signedInGamer.Avatar.IsValid)
                           {

                               player = new AvatarDude(
                                 signedInGamer.Gamertag,
                                    playerStartPositions[playerCount - 1],
                                                     new AvatarDescription(signedInGamer.Avatar.Description));
                           }
                           else
                           {
                               player = new AvatarDude(signedInGamer.Gamertag,
                                   playerStartPositions[playerCount - 1],
                                   AvatarDescription.CreateRandom());
                           }
                            player.GamerPic = signedInGamer.GetProfile().GamerPicture;
                            // Slot 0 holds the walk animation and slot 1 the run animation, both
                            // built from the keyframes ScreenManager loaded.
                            player.CustomAnimations[0] = 
                                new CustomAvatarAnimation.CustomAvatarAnimationPlayer(ScreenManager.WalkAnimation.Name,
                                ScreenManager.WalkAnimation.Length, ScreenManager.WalkAnimation.Keyframes);
                            player.CustomAnimations[1] =
                                new CustomAvatarAnimation.CustomAvatarAnimationPlayer(ScreenManager.RunAnimation.Name,
                                ScreenManager.RunAnimation.Length, ScreenManager.RunAnimation.Keyframes);
                            // Each idle slot plays the preset whose enum value equals the slot
                            // index, so slot 0 gets the preset numbered 0, and so on.
                            for (int idleCount = 0; idleCount < player.IdleAnimations.Length; idleCount++)
                            {
                                player.IdleAnimations[idleCount] = new AvatarAnimation((AvatarAnimationPreset)idleCount);
                            }


                            player.Rotation = new Vector3(0, 3, 0);
                            player.PlayRandomIdle();
                            // The avatar is stored on the gamer's Tag; Update, input handling,
                            // drawing and the status helpers all read it back from there.
                            signedInGamer.Tag = player;
                            playerCount++;
                        }
                    
                }

                // Working copies of the name pools. Each bot's name is removed once picked, so no
                // two bots in this game share a name while ScreenManager's lists stay whole.
                List<string> maleNames = new List<string>();
                foreach (string bot in ScreenManager.MaleNames)
                {
                    maleNames.Add(bot);
                }

                List<string> femaleNames = new List<string>();
                foreach (string bot in ScreenManager.FemaleNames)
                {
                    femaleNames.Add(bot);
                }

                for (int botCount = 0; botCount < numAI; botCount++)
                {
                    AvatarDescription description = AvatarDescription.CreateRandom();
                    string name = "";
                    int index;

                    //Get Name
                    if (description.BodyType == AvatarBodyType.Male)
                    {
                        index = random.Next(maleNames.Count);
                        name = maleNames[index];
                        maleNames.RemoveAt(index);
                    }

                    if (description.BodyType == AvatarBodyType.Female)
                    {
                        index = random.Next(femaleNames.Count);
                        name = femaleNames[index];
                        femaleNames.RemoveAt(index);
                    }

                    // Bots take the start corners after the humans. With two humans playerCount is
                    // 3, so bot 0 uses slot 2 and bot 1 uses slot 3.
                    AvatarDude bot = new AvatarDude(name,
                        playerStartPositions[playerCount + botCount - 1],
                         description, true);

                    // Pictures are numbered from 1 in bot order, so the first bot loads CPU1 and
                    // the second CPU2.
                    bot.GamerPic = content.Load<Texture2D>("Assets\\other\\CPU" + (botCount + 1));
                    bot.Speed = random.Next(AISPEEDMIN, AISPEEDMAX) / 1000f * ((float)random.NextDouble() + 1.1f);
                    bot.CustomAnimations[0] =
                                new CustomAvatarAnimation.CustomAvatarAnimationPlayer(ScreenManager.WalkAnimation.Name, 
                                ScreenManager.WalkAnimation.Length, ScreenManager.WalkAnimation.Keyframes);
                    bot.CustomAnimations[1] =
                        new CustomAvatarAnimation.CustomAvatarAnimationPlayer(ScreenManager.RunAnimation.Name, 
                        ScreenManager.RunAnimation.Length,ScreenManager.RunAnimation.Keyframes);

                    for (int idleCount = 0; idleCount < bot.IdleAnimations.Length; idleCount++)
                    {
                        bot.IdleAnimations[idleCount] = new AvatarAnimation((AvatarAnimationPreset)idleCount);
                    }


                    bot.Rotation = new Vector3(0, 3, 0);
                    bot.PlayRandomIdle();
                    aiPlayers.Add(bot);
                    
                }
                avatarsLoaded = true;
            }

            // Keeps the time spent loading from arriving as one long first frame in Update.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Silences the applause if the screen closes while it is playing.
            if (applause.IsPlaying)
            {
                applause.Stop(AudioStopOptions.Immediate);
            }

            // Restarts the theme music when nothing is playing or when the song named TheChase is
            // active; any other song is left alone.
            if (MediaPlayer.Queue.ActiveSong == null)
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }
            else if (MediaPlayer.Queue.ActiveSong.Name == "Assets\\Audio\\Wavs\\TheChase")
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }
                
            // Releases everything loaded through this screen's own content manager.
            content.Unload();
        }

        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Queues the scoring explanation once. ScoringActive stops it being queued again on
            // later frames, and gameplay below waits for ScoringExplained.
            if (!ScreenManager.ScoringExplained && !ScreenManager.ScoringActive)
            {
                ScreenManager.AddScreen(new ScoringExplainScreen(ButtonBashGameScreen.GameType.QuickFinger), null); 
                
                ScreenManager.ScoringActive = true;
            }

          // While another screen has focus, the fanfare, applause and countdown cues are paused;
          // the block below resumes them on the next active frame.
          if (!IsActive)
          {
              if (fanfare.IsPlaying)
              {
                  fanfare.Pause();
              }
              if (applause.IsPlaying)
              {
                  applause.Pause();
              }
              if (countDown.IsPlaying)
              {
                  countDown.Pause();
              }
          }

            // Gameplay advances only while this screen is active and the scoring explanation has
            // been dismissed.
            if (IsActive&&ScreenManager.ScoringExplained)
            {

                if (fanfare.IsPaused)
                {
                    fanfare.Resume();
                    
                }
                if (applause.IsPaused)
                {
                    applause.Resume();
                }

                if (countDown.IsPaused)
                {
                    countDown.Resume();
                    
                }

                // Once any pedestal reaches finalY, ranking runs once, and then fanfare, applause
                // and ticker tape follow in that order.
                if (IsWinner())
                {
                    // Pedestal index, advanced for every listed tag whether or not that gamer is
                    // signed in. Each tag keeps the pedestal its place in gamerTags gives it, and
                    // bots take the indices after all tags.
                    int index = 0;

                    if (!placingDone)
                    {
                        playerScores = new List<PlayerScore>();

                        foreach (string gamertag in gamerTags)
                        {
                            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                            {
                                if (gamertag == signedInGamer.Gamertag)
                                {
                                    if (IsTakingPart(signedInGamer.Gamertag))
                                    {
                                        // A participant's score is the current height of its
                                        // pedestal.
                                        playerScores.Add(new PlayerScore(signedInGamer.Gamertag, 
                                            PlayerScore.PlayerTypes.Player, GetPedestalPosition(index).Y));
                                    }
                                }
                            }
                            index++;
                        }

                        // Bots follow the humans, using the pedestals from index gamerTags.Count
                        // on.
                        for (int botCount = 0; botCount < aiPlayers.Count; botCount++)
                        {
                            playerScores.Add(new PlayerScore(aiPlayers[botCount].GamerTag, 
                                PlayerScore.PlayerTypes.AI, GetPedestalPosition(index).Y));
                            index++;
                        }

                        playerScores.Sort();
                        
                        // The counter advances whenever an entry's score differs from the one
                        // before it, before the entry is given its place, so equal scores share a
                        // place. topScore starts at the best score, so the first entry gets 1.
                        int currentPlace = 1;
                        float topScore = playerScores[0].Score;
                        foreach (PlayerScore ps in playerScores)
                        {
                            if (ps.Score != topScore)
                            {
                                topScore = ps.Score;
                                currentPlace++;
                            }

                            // A fresh copy carries only this game's place count into
                            // ScreenManager.PlayerScores, while ps keeps CurrentPlace for
                            // GetPosition on this screen.
                            PlayerScore playerScore = new PlayerScore(ps.Player, ps.PlayerType, ps.Score);
                            // Only places 1 to 4 are counted. With sorted heights 2.0, 1.1, 1.1
                            // and 0.2, the places come out 1, 2, 2 and 3, so the last entry gets a
                            // third place and nobody gets a fourth.
                            switch (currentPlace)
                            {
                                case 1:
                                    playerScore.FirstPlaces = 1;
                                    break;

                                case 2:
                                    playerScore.SecondPlaces = 1;
                                    break;

                                case 3:
                                    playerScore.ThirdPlaces = 1;
                                    break;

                                case 4:
                                    playerScore.FourthPlaces = 1;
                                    break;
                            }
                            playerScore.CurrentPlace = currentPlace;
                            ps.CurrentPlace = currentPlace;

                            ScreenManager.PlayerScores.AddScore(playerScore);
                        }       
                    
                        placingDone = true;
                    }

                    // Fanfare plays first. Once it stops, applause starts, the ticker tape runs
                    // and the wait before the continue prompt begins counting; IsPrepared is true
                    // only before a cue has been played, so each cue plays once.
                    if (fanfare.IsStopped)
                    {
                        if (applause.IsPrepared)
                        {
                            applause.Play();
                        }

                       if (!tickerTape.IsRunning)
                        {
                            tickerTape.IsRunning = true;
                       }
                        elapsedAfterApplause += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else
                    {
                        if (fanfare.IsPrepared)
                        {
                            fanfare.Play();
                        }
                    }
                }

                tickerTape.Update(gameTime);

                // Pedestal index of the current tag, advanced for every tag in gamerTags; after
                // the loop it equals the number of tags and becomes the first bot index for
                // UpdateAI.
                int playerCount = 0;

                foreach (string gamertag in gamerTags)
                {
                    foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                    {
                        if (gamertag == signedInGamer.Gamertag)
                        {
                            if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                            {
                                AvatarDude player = signedInGamer.Tag as AvatarDude;
                           
                                // First gameplay frame only: the avatar is set idle and moved from
                                // its start corner onto its pedestal spot.
                                if (!positionsSet)
                                {
                                    player.CurrentType = AnimationType.Idle1;
                                    player.Position = GetPedestal(playerCount);
                                    player.UpdateAvatarMovement(gameTime, new Vector2(0, -0.51f));
                                    if (playerCount >= 3)
                                    {
                                        positionsSet = true;
                                    }
                                }
                                // MoveThisUpdate is set by IGotItCorrect. The pedestal rises one
                                // step and the avatar rises by the same amount, but only when
                                // MovePedestal reports that it moved, so avatar and pedestal stay
                                // level; the flag is cleared either way.
                                if (player.MoveThisUpdate)
                                {
                                    if (!IsWinner())
                                    {
                                        float moveBy = (Math.Abs(startY) + Math.Abs(finalY)) / GOES;
                                       
                                            if (MovePedestal(playerCount, moveBy))
                                            {
                                                player.Position.Y += moveBy;
                                            }
                                    }

                                    player.MoveThisUpdate = false;
                                }

                                // After ranking, each time the current animation ends a new one is
                                // picked at random: a commiserate animation for any place after
                                // first, a celebrate animation for first. Resetting EndOfAnimation
                                // then waits for the new one to finish.
                                if (IsWinner() && placingDone)
                                {
                                    if (player.EndOfAnimation)
                                    {
                                        if (GetPosition(player.GamerTag) > 1)
                                        {
                                            int choice = random.Next(3);
                                            switch (choice)
                                            {
                                                case 0:
                                                    player.CurrentType = AnimationType.Commiserate1;
                                                    break;

                                                case 1:
                                                    player.CurrentType = AnimationType.Commiserate2;
                                                    break;

                                                case 2:
                                                    player.CurrentType = AnimationType.Commiserate3;
                                                    break;

                                                default:
                                                    player.CurrentType = AnimationType.Commiserate1;
                                                    break;
                                            }
                            
                                        }
                                        else
                                        {
                                            int choice = random.Next(3);
                                            switch (choice)
                                            {
                                                case 0:
                                                    player.CurrentType = AnimationType.Celebrate1;
                                                    break;

                                                case 1:
                                                    player.CurrentType = AnimationType.Celebrate2;
                                                    break;

                                                case 2:
                                                    player.CurrentType = AnimationType.Celebrate3;
                                                    break;

                                                default:
                                                    player.CurrentType = AnimationType.Celebrate1;
                                                    break;
                                            }
                                        }
                                        player.EndOfAnimation = false;
                                    }
                                }

                     
                                // Runs every frame with no movement input, then advances the
                                // avatar using the shared camera and aspect ratio.
                                player.UpdateAvatarMovement(gameTime, Vector2.Zero);
                                player.Update(gameTime, currentCamera, aspectRatio, true);
                               
                                signedInGamer.Tag = player; 
                            }
                        }
                    }
                    playerCount++;
                }


               // playerCount now equals gamerTags.Count, so the first bot uses the pedestal after
               // the last listed tag.
               UpdateAI(gameTime, playerCount);

                // With fewer than three tags listed, placement is marked done after the first
                // frame, whatever index the loops reached.
                if (playerCount < 3)
                {
                    playerCount = 3;
                    positionsSet = true;
                }

                // Countdown phase: the countdown cue starts once, and STARTOFGAMEPAUSE seconds of
                // game time pass before any round opens.
                if (startOfGamePauseElapsed < STARTOFGAMEPAUSE)
                {
                    if(countDown.IsPrepared)
                    {
                    countDown.Play();
                    
                    }
                    startOfGamePauseElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    if (!IsWinner())
                    {
                        
                        // select a button and enable it
                        if (!attempt)
                        {
                            elapsedSinceLastAttempt += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (elapsedSinceLastAttempt >= TIMEBETWEENATTEMPTS)
                            {
                                suspense = ScreenManager.SoundBank.GetCue("suspense");
                                suspense.Play();

                                elapsedSinceLastAttempt = 0;
                                // random.Next(6) yields 0 to 5, one value for each of the six
                                // cases, so currentButton is always set.
                                int choice = random.Next(6);
                                switch (choice)
                                {
                                    case 0:
                                        currentButton = Buttons.A;
                                        break;

                                    case 1:
                                        currentButton = Buttons.B;
                                        break;

                                    case 2:
                                        currentButton = Buttons.X;
                                        break;

                                    case 3:
                                        currentButton = Buttons.Y;
                                        break;

                                    case 4:
                                        currentButton = Buttons.RightShoulder;
                                        break;

                                    case 5:
                                        currentButton = Buttons.LeftShoulder;
                                        break;

                                }

                                for (int i = 0; i < aiPlayers.Count; i++)
                                {
                                    aiPlayers[i].TimeToAnswer = random.Next(MINTIMETOANSWER, MAXTIMETOANSWER)/100f;
                                }

                                // This also zeroes each bot's answer timer, so delays count from
                                // this round's start.
                                TurnOffStatusModels();
                                SetAnswerLockedIn(false);
                                attempt = true;
                            }
                        }
                        else
                        {
                                // Closes the round once every participant has locked in; a correct
                                // answer closes it sooner through IGotItCorrect.
                                if (AllPlayersAnswered())
                                {
                                    attempt = false;
                                }
                        }
                    }
                }

               
            }
        }

        /// <summary>
        /// Returns true if all players and AIs have selected and locked in their answers 
        /// </summary>
        private bool AllPlayersAnswered()
        {
            // Returns false at the first participant not yet locked in, checking humans through
            // their Tag avatars and then every bot.
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                {
                    AvatarDude player = signedInGamer.Tag as AvatarDude;

                    if (!player.AnswerLockedIn)
                    {
                        return false;
                    }
                }
            }

            for (int index = 0; index < aiPlayers.Count; index++)
            {
                if (!aiPlayers[index].AnswerLockedIn)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the lock-in flag on every participating human's avatar; bots are not touched.
        /// </summary>
        private void SetAnswerLockedIn(bool value)
        {
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                {
                    AvatarDude player = signedInGamer.Tag as AvatarDude;
                    player.AnswerLockedIn = value;
                }
            }
            
        }

        /// <summary>
        /// Sets the flag only on the first participating avatar whose tag matches, then stops.
        /// </summary>
        private void SetAnswerLockedIn(bool value, string gamerTag)
        {
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                {
                    AvatarDude player = signedInGamer.Tag as AvatarDude;

                    if (player.GamerTag == gamerTag)
                    {
                        player.AnswerLockedIn = value;
                        return;
                    }
                }
            }

        }
        
        /// <summary>
        /// Turns off tick and cross models
        /// </summary>
        private void TurnOffStatusModels()
        {
            // Clearing a status removes the tick or cross model drawn over that avatar's head.
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                {
                    AvatarDude player = signedInGamer.Tag as AvatarDude;
                    player.Status = Statuses.None;
                }
            }

            // Resetting ElapsedTimeToAnswer restarts every bot's answer clock for the next round.
            for (int index = 0; index < aiPlayers.Count; index++)
            {
                aiPlayers[index].Status = Statuses.None;
                aiPlayers[index].ElapsedTimeToAnswer = 0;
            }
        }

        /// <summary>
        /// Returns true if the game is over
        /// </summary>
        private bool IsWinner()
        {
            // Checks the four pedestals directly. When any has reached finalY it also clears all
            // statuses, which happens on every call once the game is over.
            if ((ScreenManager.Pedestal1.Position.Y >= finalY) || (ScreenManager.Pedestal2.Position.Y >= finalY) || (ScreenManager.Pedestal3.Position.Y >= finalY) || (ScreenManager.Pedestal4.Position.Y >= finalY))
            {
                TurnOffStatusModels();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the pedestal of the given player up until it reaches the top
        /// </summary>
        /// <param name="currentPlayer"></param>
        /// <param name="moveAmount"></param>
        private bool MovePedestal(int currentPlayer, float moveAmount)
        {
            // Index 0 to 3 selects Pedestal1 to Pedestal4. Rotation grows by the same amount as
            // height, so each pedestal turns as it rises. Returns false once the pedestal is at or
            // above finalY, or for any other index, and callers then leave the avatar where it is.
            switch (currentPlayer)
            {
                case 0:
                    if (ScreenManager.Pedestal1.Position.Y < finalY)
                    {
                        ScreenManager.Pedestal1.Position.Y += moveAmount;
                        ScreenManager.Pedestal1.Rotation += moveAmount; 
                        return true;
                    }
                    return false;

                case 1:
                    if (ScreenManager.Pedestal2.Position.Y < finalY)
                    {
                        ScreenManager.Pedestal2.Position.Y += moveAmount;
                        ScreenManager.Pedestal2.Rotation += moveAmount; 
                        return true;
                    }
                    return false;

                case 2:
                    if (ScreenManager.Pedestal3.Position.Y < finalY)
                    {
                        ScreenManager.Pedestal3.Position.Y += moveAmount;
                        ScreenManager.Pedestal3.Rotation += moveAmount; 
                        return true;
                    }
                    return false;

                case 3:
                    if (ScreenManager.Pedestal4.Position.Y < finalY)
                    {
                        ScreenManager.Pedestal4.Position.Y += moveAmount;
                        ScreenManager.Pedestal4.Rotation += moveAmount; 
                        return true;
                    }
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Linear search by tag. A tag not in playerScores, including every tag before ranking,
        /// gets 3, which the callers treat as not first.
        /// </summary>
        private int GetPosition(string gamerTag)
        {
            for (int i = 0; i < playerScores.Count; i++)
            {
                if (playerScores[i].Player == gamerTag)
                {
                    return playerScores[i].CurrentPlace;
                }
            }
            return 3;
        }

        /// <summary>
        /// Joins the Player names in list order, so entries P1 and P2 give P1P2.
        /// </summary>
        private string GetScoreKey(List<PlayerScore> scores)
        {
            string strKey = "";
            foreach (PlayerScore ps in scores)
            {
                strKey = strKey + ps.Player;
            }
            return strKey;
        }

        /// <summary>
        /// Updates the AI movements.
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateAI(GameTime gameTime, int currentPlayer)
        {

            // With no bots the loop below never runs, so placement is marked done here.
            if (aiPlayers.Count == 0)
            {
                positionsSet = true;
            }

            // currentPlayer starts at the first bot's pedestal index and goes up by one for each
            // bot.
            for (int index = 0; index < aiPlayers.Count; index++)
            {
                if (!positionsSet)
                {
                    aiPlayers[index].CurrentType = AnimationType.Idle1;
                    aiPlayers[index].Position = GetPedestal(currentPlayer);
                    aiPlayers[index].UpdateAvatarMovement(gameTime, new Vector2(0, -0.51f));
                    if (currentPlayer >= 3)
                    {
                        positionsSet = true;
                    }
                }

                // Bots act only after the countdown time has passed and the countdown cue has
                // finished.
                if (startOfGamePauseElapsed > STARTOFGAMEPAUSE && countDown.IsStopped)
                {
                    if (!IsWinner())
                    {
                        // A bot's clock runs only while a round is open and the suspense cue has
                        // stopped. The first bot to reach its delay scores through IGotItCorrect,
                        // which closes the round, so later bots in the same pass stop counting.
                        if (attempt && suspense.IsStopped)
                        {
                            aiPlayers[index].ElapsedTimeToAnswer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (aiPlayers[index].ElapsedTimeToAnswer >= aiPlayers[index].TimeToAnswer)
                            {
                                IGotItCorrect(aiPlayers[index].GamerTag);
                            }
                        }
                        // IGotItCorrect sets MoveThisUpdate within the same pass, so the winning
                        // bot's pedestal rises in the frame it answered.
                        if (aiPlayers[index].MoveThisUpdate)
                        {
                            float moveBy = (Math.Abs(startY) + Math.Abs(finalY)) / GOES;
                            if (MovePedestal(currentPlayer, moveBy))
                            {
                                aiPlayers[index].Position.Y += moveBy;
                            }
                            aiPlayers[index].MoveThisUpdate = false;
                        }
                    }
                    else if (aiPlayers[index].CurrentType < AnimationType.Commiserate1 && placingDone)
                    {
                        if (GetPosition(aiPlayers[index].GamerTag) > 1)
                        {
                            int choice = random.Next(3);
                            switch (choice)
                            {
                                case 0:
                                    aiPlayers[index].CurrentType = AnimationType.Commiserate1;
                                    break;

                                case 1:
                                    aiPlayers[index].CurrentType = AnimationType.Commiserate2;
                                    break;

                                case 2:
                                    aiPlayers[index].CurrentType = AnimationType.Commiserate3;
                                    break;

                                default:
                                    aiPlayers[index].CurrentType = AnimationType.Commiserate1;
                                    break;
                            }
                            
                        }
                        else
                        {
                            int choice = random.Next(3);
                            switch (choice)
                            {
                                case 0:
                                    aiPlayers[index].CurrentType = AnimationType.Celebrate1;
                                    break;

                                case 1:
                                    aiPlayers[index].CurrentType = AnimationType.Celebrate2;
                                    break;

                                case 2:
                                    aiPlayers[index].CurrentType = AnimationType.Celebrate3;
                                    break;

                                default:
                                    aiPlayers[index].CurrentType = AnimationType.Celebrate1;
                                    break;
                            }
                        }
                        aiPlayers[index].EndOfAnimation = false;
                    }
                    
                }
                aiPlayers[index].UpdateAvatarMovement(gameTime, Vector2.Zero);
                aiPlayers[index].Update(gameTime, currentCamera, aspectRatio, false);
                currentPlayer++;
            }
        }

        /// <summary>
        /// Respond to user input, changing state as appropriate.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Once the post-applause wait is over, A on any controller leaves for the menu and
            // skips the rest of the input handling.
            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                PlayerIndex player;
                if (input.IsNewButtonPress(Buttons.A, null, out player))
                {
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(),
                                           new MenuScreen());
                    return;
                }
            }

            // Look up inputs for the active player profile.
            if (input.IsPauseGame(null))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), null);
            } 
            else
            {
                foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                {
                    if (IsTakingPart(signedInGamer.Gamertag) && (countDown.IsStopped)) 
                    {
                        HandlePlayerInput(input, signedInGamer.PlayerIndex, signedInGamer, gameTime);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the game was paused or the gamer has no avatar yet, and true
        /// otherwise; HandleInput does not use the result.
        /// </summary>
        private bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, 
            SignedInGamer gamer, GameTime gameTime)
        {
            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(false), playerIndex);
                return false;
            }
                
            // The avatar is created in LoadContent and stored on the Tag; without one there is
            // nothing to score.
            AvatarDude dude = gamer.Tag as AvatarDude;

            if (dude == null)
            {
                return false;
            }

            Vector2 moveXY = input.CurrentGamePadStates[(int)playerIndex].ThumbSticks.Left;

            scorePos.X += moveXY.X;
            scorePos.Y += moveXY.Y;   
            
            PlayerIndex player;
            // The D-pad sets ScreenManager.CurrentSoundType, which PlayCorrect uses for every
            // participant's correct answers, not just this player's.
            if (input.IsNewButtonPress(Buttons.DPadUp, playerIndex, out player))
            {
                ScreenManager.CurrentSoundType = SoundTypes.Type1;
            }

            if (input.IsNewButtonPress(Buttons.DPadDown, playerIndex, out player))
            {
                ScreenManager.CurrentSoundType = SoundTypes.Type2;
            }

            if (input.IsNewButtonPress(Buttons.DPadLeft, playerIndex, out player))
            {
                ScreenManager.CurrentSoundType = SoundTypes.Type3;
            }

            if (input.IsNewButtonPress(Buttons.DPadRight, playerIndex, out player))
            {
                ScreenManager.CurrentSoundType = SoundTypes.Type4;
            }

            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                if (input.IsNewButtonPress(Buttons.A, playerIndex, out player))
                {
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(),
                                           new MenuScreen());
                }
            }

            // Answers count only while a round is open and the suspense cue has stopped, and only
            // once per round per player, because ProcessButtonPress locks the avatar in.
            if ((attempt)&&(suspense.IsStopped))
            {
                // have they clicked one of the buttons?
                if (!dude.AnswerLockedIn)
                {
                    if (input.IsNewButtonPress(Buttons.A, playerIndex, out player))
                    {
                        ProcessButtonPress(dude, Buttons.A);
                    }

                    if (input.IsNewButtonPress(Buttons.B, playerIndex, out player))
                    {
                        ProcessButtonPress(dude, Buttons.B);
                    }

                    if (input.IsNewButtonPress(Buttons.X, playerIndex, out player))
                    {
                        ProcessButtonPress(dude, Buttons.X);
                    }

                    if (input.IsNewButtonPress(Buttons.Y, playerIndex, out player))
                    {
                        ProcessButtonPress(dude, Buttons.Y);
                    }

                    if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex, out player))
                    {
                        ProcessButtonPress(dude, Buttons.RightShoulder);
                    }

                    if (input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex, out player))
                    {
                        ProcessButtonPress(dude, Buttons.LeftShoulder);
                    }
                }
            } 
            return true;
        }

        /// <summary>
        /// A match scores through IGotItCorrect; a miss marks this avatar with a cross and cancels
        /// any pending move. Either way the avatar is locked in until the next round.
        /// </summary>
        private void ProcessButtonPress(AvatarDude player, Buttons theButton)
        {
            if (currentButton == theButton)
            {
                IGotItCorrect(player.GamerTag);
          
            }
            else
            {
                PlayInCorrect();
                player.MoveThisUpdate = false;
                player.Status = Statuses.Cross;
           
            }
            SetAnswerLockedIn(true, player.GamerTag);
        }

        /// <summary>
        /// The named participant gets a tick and a pending one-step move, and every other human and
        /// bot, answered or not, gets a cross. The round then closes, so later answers in it are
        /// ignored.
        /// </summary>
        private void IGotItCorrect(string gamerTag)
        {
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                {
                    AvatarDude player = signedInGamer.Tag as AvatarDude;

                    if (player.GamerTag == gamerTag)
                    {
                        player.Status = Statuses.Tick;
                        player.MoveThisUpdate = true;
                    }
                    else
                    {
                        player.Status = Statuses.Cross;
                    }
                }
            }

            for (int index = 0; index < aiPlayers.Count; index++)
            {
                if (aiPlayers[index].GamerTag == gamerTag)
                {
                    aiPlayers[index].Status = Statuses.Tick;
                    aiPlayers[index].MoveThisUpdate = true;
                }
                else
                {
                    aiPlayers[index].Status = Statuses.Cross;
                }
            }

            PlayCorrect();

            attempt = false;
        }

        private void ReadPlayerInputs(AvatarDude player,PlayerIndex playerIndex)
        {
            GamePadState state = GamePad.GetState(playerIndex);
            KeyboardState keyState = Keyboard.GetState(playerIndex);
        }

        public override void Draw(GameTime gameTime)
        {            
            // Draw order: clear the screen, then the fixed scenery and the four pedestals, the
            // ticker tape, the repeated scenery, and the avatars with their tick or cross and,
            // after the fanfare, their place digit. The 2D overlays go last in one sprite batch.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);

            DrawModel(ScreenManager.Floor);
            DrawModel(ScreenManager.BackGround);
            DrawModel(ScreenManager.Pedestal1);
            DrawModel(ScreenManager.Pedestal2);
            DrawModel(ScreenManager.Pedestal3);
            DrawModel(ScreenManager.Pedestal4);

            tickerTape.Draw(gameTime, ScreenManager.View, ScreenManager.Projection);

            foreach (Object3D model in ScreenManager.FencePanels)
            {
             DrawModel(model);
            }
 
            DrawModel(ScreenManager.Swings);
            DrawModel(ScreenManager.Roundabout);
            DrawModel(ScreenManager.RoundAboutShadow);

             // Repeated scenery reuses one model drawn at each stored position; benches and their
             // shadows also pass their own Y rotation.
             foreach (Vector3 binPosition in ScreenManager.BinPositions)
            {
                DrawModel(ScreenManager.Bin, binPosition);
            }

            foreach (Vector3 lampPostPosition in ScreenManager.LampPositions)
            {
                DrawModel(ScreenManager.Lamppost, lampPostPosition);
            }

            for (int i = 0; i < ScreenManager.BenchPositions.Count; i++)
            {
                DrawModel(ScreenManager.Bench, ScreenManager.BenchPositions[i], ScreenManager.BenchYRotations[i]);
                DrawModel(ScreenManager.BenchShadow, ScreenManager.BenchPositions[i], ScreenManager.BenchYRotations[i]);
            }

            foreach (Vector3 tree1Position in ScreenManager.Tree1Positions)
            {
                DrawModel(ScreenManager.Tree1, tree1Position);
            }

            foreach (Vector3 tree2Position in ScreenManager.Tree2Positions)
            {
                DrawModel(ScreenManager.Tree2, tree2Position);
            }

            foreach (Vector3 tree3Position in ScreenManager.Tree3Positions)
            {
                DrawModel(ScreenManager.Tree3, tree3Position);
            }

            // Every cluster origin repeats the same layout from TreeCluster1Positions. Each
            // entry's Tree value of 0, 1 or 2 picks the model, and any other value draws Tree1.
            foreach (Vector3 cluster in ScreenManager.TreeClusters)
            {
                foreach (TreeCluster tree in ScreenManager.TreeCluster1Positions)
                {
                    switch (tree.Tree)
                    {
                        case 0:
                            DrawModel(ScreenManager.Tree1, tree.Position + cluster);
                            break;

                        case 1:
                            DrawModel(ScreenManager.Tree2, tree.Position + cluster);
                            break;

                        case 2:
                            DrawModel(ScreenManager.Tree3, tree.Position + cluster);
                            break;

                        default:
                            DrawModel(ScreenManager.Tree1, tree.Position + cluster);
                            break;
                    }
                }
            }
            
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                {

                    AvatarDude player = signedInGamer.Tag as AvatarDude;
                    player.Draw(gameTime, true);
                    DrawStatus(player);

                    if (fanfare.IsStopped)
                    {
                        // Draws the participant's place above its head using the number models.
                        DrawScore(GetPosition(player.GamerTag), GetScorePosition(player));
                    }
                }
            }

            DrawAI(gameTime);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            if (startOfGamePauseElapsed < STARTOFGAMEPAUSE)
            {
                // Truncation turns the time left into a whole number: 1.5 seconds elapsed gives
                // 3.5, shown as 3, and 4.2 elapsed gives 0, shown as GO!. The text is centred in
                // the title-safe area.
                int num = (int)(STARTOFGAMEPAUSE - startOfGamePauseElapsed);
                string texts = num.ToString();
                if (texts == "0")
                {
                    texts = "GO!";
                }
                spriteBatch.DrawString(calibri70, texts, new Vector2(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.X + ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - calibri70.MeasureString(texts).X / 2, ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Y + ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - calibri70.MeasureString(texts).Y / 2), Color.YellowGreen);
            }

            // DrawText draws the # in the prompt as the A button icon.
            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                string continueString = "Press # to Continue";
                DrawText(continueString, new Vector2(ScreenManager.ViewPort.Width /
                         2 - ScreenManager.Font70.MeasureString(continueString).X / 2,
                         ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height - ScreenManager.Font70.MeasureString(continueString).Y), ref spriteBatch, ref ScreenManager.Font70);
            }

            float scale = 1;

            // During an open round, once the suspense cue stops, the icon for the chosen button is
            // drawn centred near the bottom of the safe area. texture starts as the A icon, but
            // each button a round can pick has its own case.
            if ((!IsWinner())&&(attempt)&&(suspense.IsStopped))
            {
               Texture2D texture=ScreenManager.SmallA;
                switch (currentButton)
                {
                    case Buttons.A:
                        texture = ScreenManager.SmallA;
                        break;

                    case Buttons.B:
                        texture = ScreenManager.SmallB;
                        break;

                    case Buttons.X:
                        texture = ScreenManager.SmallX;
                        break;

                    case Buttons.Y:
                        texture = ScreenManager.SmallY;
                        break;

                    case Buttons.RightShoulder:
                        texture = ScreenManager.SmallRB;
                        break;

                    case Buttons.LeftShoulder:
                        texture = ScreenManager.SmallLB;
                        break;
                }

                spriteBatch.Draw(texture, new Rectangle((int)(ScreenManager.ViewPort.Width /
                        2 - texture.Width *scale / 2), (int)(ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height - texture.Width *scale), (int)(texture.Width * scale), (int)(texture.Height * scale)), null, Color.White);
            }


            // Until the game ends, a D-pad hint for changing the sound sits at three-quarter size
            // in the bottom-right corner of the safe area.
            if (!IsWinner())
            {
                scale = 0.75f;
                Viewport viewPort = ScreenManager.ViewPort;
                Rectangle rect = new Rectangle((int)(viewPort.TitleSafeArea.X + ScreenManager.ViewPort.TitleSafeArea.Width -
                    ScreenManager.SmallDPad.Width * scale),
                   (int)(ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height -
                   ScreenManager.SmallDPad.Height * scale), (int)(ScreenManager.SmallDPad.Width * scale),
                    (int)(ScreenManager.SmallDPad.Height * scale));

                spriteBatch.Draw(ScreenManager.SmallDPad, rect, null, Color.White);

                spriteBatch.DrawString(calibri22, "Change\n Sound", new Vector2(rect.X + 20, rect.Y + 
                    ScreenManager.SmallDPad.Height * scale / 4.5f), Color.White);
            }
            spriteBatch.End();

            // Fades toward black while the screen transitions on or off.
            if (TransitionPosition > 0)
               ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
        #endregion

        #region Draw Helper Methods
        /// <summary>
        /// Scale is applied after translation, so the position is scaled too: with scale 0.06, a
        /// position of (100, 50, 0) lands at (6, 3, 0). GetScorePosition divides by 0.06 in advance
        /// for this reason.
        /// </summary>
        private void DrawModel(Matrix[] transforms,Model model, Vector3 rotation, Vector3 position,float scale)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateRotationY(rotation.Y) * Matrix.CreateRotationX(rotation.X) *
                        Matrix.CreateRotationZ(rotation.Z) * Matrix.CreateTranslation(position) *
                        Matrix.CreateScale(scale);
                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }

        }

        /// <summary>
        /// Applies scale, then Y rotation, then translation, so Position is used unscaled; the bone
        /// transforms are copied from the model on each call.
        /// </summary>
        private void DrawModel(Object3D theObject)
        {
            Matrix[] transforms = new Matrix[theObject.Model.Bones.Count];
            theObject.Model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in theObject.Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(theObject.Scale) *
                        Matrix.CreateRotationY(theObject.Rotation) * Matrix.CreateTranslation(theObject.Position);
                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

         /// <summary>
         /// Same transform as the one-argument overload but at a position the caller gives, so one
         /// model can be drawn at many spots.
         /// </summary>
         private void DrawModel(Object3D theObject, Vector3 newPosition)
        {
            Matrix[] transforms = new Matrix[theObject.Model.Bones.Count];
            theObject.Model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in theObject.Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(theObject.Scale) *
                        Matrix.CreateRotationY(theObject.Rotation) * Matrix.CreateTranslation(newPosition);
                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

         /// <summary>
         /// Uses a Y rotation the caller gives in place of the object's own.
         /// </summary>
         private void DrawModel(Object3D theObject, Vector3 newPosition, float yRotation)
         {
             Matrix[] transforms = new Matrix[theObject.Model.Bones.Count];
             theObject.Model.CopyAbsoluteBoneTransformsTo(transforms);

             foreach (ModelMesh mesh in theObject.Model.Meshes)
             {
                 foreach (BasicEffect effect in mesh.Effects)
                 {
                     effect.EnableDefaultLighting();
                     effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(theObject.Scale) *
                         Matrix.CreateRotationY(yRotation) * Matrix.CreateTranslation(newPosition);
                     effect.View = ScreenManager.View;
                     effect.Projection = ScreenManager.Projection;
                 }
                 mesh.Draw();
             }
         }

        #endregion

        /// <summary>
        /// Loads the camera, the button textures and the pedestal start positions.
        /// </summary>
        public void LoadAssets()
        {
            // The camera is fixed. View and Projection are set once on ScreenManager here and read
            // by every DrawModel call; the projection uses a 45 degree field of view with near and
            // far planes at 1 and 10000.
            aspectRatio = ScreenManager.GraphicsDevice.Viewport.AspectRatio;

            countDown = ScreenManager.SoundBank.GetCue("321go");
            mainCamera = new Camera3D();
            mainCamera.Name = "Main Camera";
            mainCamera.Target = new Vector3(0, 2.2311985f, 0f);
            mainCamera.Position = new Vector3(0.01669476f, 2.498015f, 13.55645f);
           
            currentCamera = mainCamera;
            targetCamera = mainCamera;

            ScreenManager.View = Matrix.CreateLookAt(currentCamera.Position, currentCamera.Target, currentCamera.Up);
            ScreenManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 10000.0f);

            aTex = content.Load<Texture2D>("Assets\\buttons\\A");
            bTex = content.Load<Texture2D>("Assets\\buttons\\B");
            xTex = content.Load<Texture2D>("Assets\\buttons\\X");
            yTex = content.Load<Texture2D>("Assets\\buttons\\Y");

            // All pedestals restart at startY; their X positions sit close to the standing spots
            // in GetPedestal.
            ScreenManager.Pedestal1.Position = new Vector3(-6.5f, startY, 0);
            ScreenManager.Pedestal2.Position = new Vector3(-2f, startY, 0);
            ScreenManager.Pedestal3.Position = new Vector3(2f, startY, 0);
            ScreenManager.Pedestal4.Position = new Vector3(6.5f, startY, 0);
        }

        /// <summary>
        /// Draws the AI avatars
        /// </summary>
        /// <param name="gameTime"></param>
        private void DrawAI(GameTime gameTime)
        {
           
            // Bots get the same status model and end-of-game place digit as humans.
            foreach (AvatarDude bot in aiPlayers)
            {
                bot.Draw(gameTime, false);
                DrawStatus(bot);

                if (fanfare.IsStopped)
                {
                    DrawScore(GetPosition(bot.GamerTag), GetScorePosition(bot));
                }
            }
        }
        /// <summary>
        /// Takes the status, position and height directly and draws the model height * HEIGHTADJUST
        /// above the position; Statuses.None draws nothing.
        /// </summary>
        private void DrawStatus(Statuses status, Vector3 position, float height)
        {
            if (status == Statuses.Tick)
            {
                DrawModel(ScreenManager.Tick, new Vector3(position.X, position.Y + height * HEIGHTADJUST, position.Z));
            }
            else
            {
                if (status == Statuses.Cross)
                {
                    DrawModel(ScreenManager.Cross, new Vector3(position.X, position.Y + height * HEIGHTADJUST, position.Z));
                }
            }
        }

        /// <summary>
        /// A height of 1.2 puts the tick or cross 1.8 above the avatar's position; Statuses.None
        /// draws nothing.
        /// </summary>
        private void DrawStatus(AvatarDude dude)
        {
            if (dude.Status == Statuses.Tick)
            {
                DrawModel(ScreenManager.Tick, new Vector3(dude.Position.X, dude.Position.Y + 
                    dude.Description.Height* HEIGHTADJUST, dude.Position.Z));
            }
            else
            {
                if (dude.Status == Statuses.Cross)
                {
                    DrawModel(ScreenManager.Cross, new Vector3(dude.Position.X, dude.Position.Y +
                        dude.Description.Height*HEIGHTADJUST, dude.Position.Z));
                }
            }
        }
        /// <summary>
        /// Works in the number models' unscaled space. The avatar's position is lifted by its
        /// height times Scale and multiplied by Scale / 0.06, so DrawModel's 0.06 scaling lands it
        /// at that point times Scale. Each character of Cash's string form moves the start 2 units
        /// left, which is 0.12 after scaling, and the extra 5 units lift it 0.3.
        /// </summary>
        private Vector3 GetScorePosition(AvatarDude dude)
        {
            float scale = 0.06f;
            Vector3 newPosition = dude.Position;
            newPosition.Y += dude.Description.Height * dude.Scale;
            newPosition.X *= dude.Scale / scale;
            newPosition.Y *= dude.Scale / scale;
            newPosition.Z *= dude.Scale / scale;
            newPosition.X -= 2f * dude.Cash.ToString().Length;
            newPosition.Y += 5;
            return newPosition;
        }

        /// <summary>
        /// Exact, case-sensitive match against the tags passed to the constructor.
        /// </summary>
        private bool IsTakingPart(string tag)
        {
            foreach (string gamertag in gamerTags)
            {
                if (tag == gamertag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps pedestal index 0 to 3 to the current pedestal positions; any other index gets
        /// Pedestal1's.
        /// </summary>
        private Vector3 GetPedestalPosition(int playerCount)
        {
            switch (playerCount)
            {
                case 0:
                    return ScreenManager.Pedestal1.Position;

                case 1:
                    return ScreenManager.Pedestal2.Position;

                case 2:
                    return ScreenManager.Pedestal3.Position;

                case 3:
                    return ScreenManager.Pedestal4.Position;

                default:
                    return ScreenManager.Pedestal1.Position;
            }
        }

        /// <summary>
        /// Standing spots at height 0 for pedestal index 0 to 3, used when avatars are first
        /// placed; any other index gets the first spot.
        /// </summary>
        private Vector3 GetPedestal(int playerCount)
        {
            switch (playerCount)
            {
                case 0:
                    return new Vector3(-6.598777f, 0, 0.13429052f);
                case 1:
                    return new Vector3(-2.098777f, 0, 0.13429052f);
                   
                case 2:
                    return new Vector3(2.098777f, 0, 0.13429052f);
                   
                case 3:
                    return new Vector3(6.598777f, 0, 0.13429052f);
                    
            }
            return new Vector3(-6.598777f, 0, 0.13429052f);
        }

        /// <summary>
        /// Breaks the text into one-character strings and draws them left to right. The characters
        /// #, *, $, ~ and £ become button icons and advance by the icon's width; everything else is
        /// drawn in red and advances by its measured width.
        /// </summary>
        private void DrawText(string text, Vector2 position, ref SpriteBatch spriteBatch, ref SpriteFont font)
        {
            string[] parts = new string[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                parts[i] = text.Substring(i, 1);
            }
            Vector2 newPos = position;
            // The message box is centred under the text using the font width of the whole string,
            // in which each icon character is measured as a glyph, and is raised by a fifth of its
            // own height.
            newPos.X += (font.MeasureString(text).X - ScreenManager.MessageBox.Width) / 2;
            spriteBatch.Draw(ScreenManager.MessageBox, newPos - new Vector2(0, ScreenManager.MessageBox.Height * 0.2f), Color.White);

            foreach (string part in parts)
            {
                switch (part)
                {
                    case "#":
                        spriteBatch.Draw(ScreenManager.SmallA, position, Color.White);
                        position.X += ScreenManager.SmallA.Width;
                        break;

                    case "*":
                        spriteBatch.Draw(ScreenManager.SmallB, position, Color.White);
                        position.X += ScreenManager.SmallB.Width;
                        break;

                    case "$":
                        spriteBatch.Draw(ScreenManager.SmallX, position, Color.White);
                        position.X += ScreenManager.SmallX.Width;
                        break;

                    case "~":
                        spriteBatch.Draw(ScreenManager.SmallBack, position, Color.White);
                        position.X += ScreenManager.SmallBack.Width;
                        break;

                    case "£":
                        spriteBatch.Draw(ScreenManager.SmallStart, position, Color.White);
                        position.X += ScreenManager.SmallStart.Width;
                        break;

                    default:
                        spriteBatch.DrawString(font, part, position, Color.Red);
                        position.X += font.MeasureString(part).X;
                        break;
                }
            }

            
        }


        /// <summary>
        /// Draws num as one number model per decimal digit: 12 gives models 1 and 2, set five
        /// unscaled units apart, which is 0.3 after the 0.06 scale. Any exception, such as the
        /// minus sign of a negative number failing to parse, ends the drawing without an error.
        /// </summary>
        private void DrawScore(int num, Vector3 position)
        {
            try
            {

                int[] digits = new int[num.ToString().Length];

                for (int j = 0; j < num.ToString().Length; j++)
                {
                    digits[j] = int.Parse(num.ToString().Substring(j, 1));
                    Matrix[] transforms = new Matrix[ScreenManager.Numbers[digits[j]].Bones.Count];
                    ScreenManager.Numbers[digits[j]].CopyAbsoluteBoneTransformsTo(transforms);
                    DrawModel(transforms, ScreenManager.Numbers[digits[j]], Vector3.Zero, position, 0.06f);

                    position.X += 5f;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Plays the correct-answer cue for the shared sound type that the D-pad changes.
        /// </summary>
        private void PlayCorrect()
        {
            switch (ScreenManager.CurrentSoundType)
            {
                case SoundTypes.Type1:
                    ScreenManager.SoundBank.PlayCue("chime");
                    break;
                
                case SoundTypes.Type2:
                    ScreenManager.SoundBank.PlayCue("boing");
                    break;

                case SoundTypes.Type3:
                    ScreenManager.SoundBank.PlayCue("twotone");
                    break;

                case SoundTypes.Type4:
                    ScreenManager.SoundBank.PlayCue("fart");
                    break;
            }
        }

        private void PlayInCorrect()
        {
            switch (ScreenManager.CurrentSoundType)
            {
                case SoundTypes.Type1:
                    break;

                case SoundTypes.Type2:
                    break;

                case SoundTypes.Type3:
                    break;

                case SoundTypes.Type4:
                    break;
            }
        }
    }
}
