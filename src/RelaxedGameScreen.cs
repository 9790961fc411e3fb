#region File Description
//-----------------------------------------------------------------------------
// RelaxedGameScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace AvaBash
{
    /// <summary>
    /// This screen implements the game logic of the relaxed game mode.
    /// </summary>
    internal class RelaxedGameScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// ContentManager owned by this screen. LoadContent creates it only when it is null, and
        /// UnloadContent unloads it, so everything loaded through it is released when the screen
        /// goes: fonts, button textures, CPU pictures and the ticker tape assets.
        /// </summary>
        ContentManager content;

        SpriteFont calibri70;
        SpriteFont calibri60;
        SpriteFont calibri50;
        SpriteFont calibri28;
        SpriteFont calibri24;
        SpriteFont calibri22;
        SpriteFont calibri10;

        /// <summary>
        /// Viewport aspect ratio captured in LoadAssets. It feeds the projection matrix and is also
        /// passed to every avatar Update call each frame.
        /// </summary>
        float aspectRatio;

        Texture2D aTex;
        Texture2D bTex;
        Texture2D xTex;
        Texture2D yTex;

        RuleOfThirds thirds;

        /// <summary>
        /// One Random is shared by AI names, AI speeds, AI answer times, AI right or wrong rolls,
        /// button sequences and the end-of-game reaction animations.
        /// </summary>
        Random random = new Random();

        const float PEDESTALMOVE = 0.05f;
        /// <summary>
        /// Length in seconds of the opening countdown. Update adds frame time to
        /// startOfGamePauseElapsed until it reaches this, and Draw shows the remaining whole
        /// seconds as 5, 4, 3, 2, 1 and then GO!.
        /// </summary>
        const float STARTOFGAMEPAUSE = 5f;

        /// <summary>
        /// Bounds for the AI speed roll. random.Next(80, 100) returns 80 to 99, giving a base
        /// factor of 0.080 to 0.099 before LoadContent applies the random multiplier.
        /// </summary>
        const int AISPEEDMIN = 80;
        const int AISPEEDMAX = 100;

        /// <summary>
        /// Number of equal steps between startY and finalY. Each correct answer raises a pedestal
        /// by (|startY| + |finalY|) / GOES = 4.5133057 / 7 ≈ 0.6448, so about seven correct answers
        /// carry a pedestal from startY up to finalY.
        /// </summary>
        const int GOES = 7;

        /// <summary>
        /// Seconds of gap after a round closes (every participant locked in) before the next
        /// sequence is generated. The gap timer only runs while attempt is false.
        /// </summary>
        const float TIMEBETWEENATTEMPTS = 3;

        /// <summary>
        /// Multiplier on avatar height that places the tick or cross model above the head. For
        /// example, a height of 1.8 puts the model 2.7 units above the avatar's Y.
        /// </summary>
        const float HEIGHTADJUST = 1.5f;

        /// <summary>
        /// AI answer-time bounds in hundredths of a second. Next(200, 400) / 100f gives 2.00 to
        /// 3.99 seconds, counted from when the suspense cue stops.
        /// </summary>
        const int MINTIMETOANSWER = 200;
        const int MAXTIMETOANSWER = 400;

        /// <summary>
        /// Seconds counted from the moment the fanfare stops and the applause starts. Once this is
        /// reached, the continue prompt is drawn and pressing A returns to the menu.
        /// </summary>
        const float WAITAFTERAPPLAUSE = 5f;

        /// <summary>
        /// Used both as the length of every button sequence and as the range of random.Next that
        /// picks each button, so the six cases A, B, X, Y, RB and LB are all reachable. Draw also
        /// uses it to centre the strip of icons.
        /// </summary>
        const int NUMBEROFBUTTONS = 6;
        /// <summary>
        /// Seconds the button strip stays on screen after the suspense cue stops. Answers are still
        /// accepted after the strip is hidden, until the player locks in.
        /// </summary>
        const float SHOWBUTTONSFOR = 2.5f;

        List<Model> particleModels = new List<Model>();
        Particles3D particles = new Particles3D();

        /// <summary>
        /// currentCamera is passed to each avatar's Update. LoadAssets points it, and targetCamera,
        /// at mainCamera.
        /// </summary>
        Camera3D currentCamera = new Camera3D();
        Camera3D targetCamera = new Camera3D();
        Camera3D mainCamera = new Camera3D();

        Vector3 cameraDirection = Vector3.Zero;
        Vector3 cameraRotation = Vector3.Zero;

        int numAI;

        /// <summary>
        /// Ticker tape effect. Update switches it on once the fanfare stops, it is updated on every
        /// active frame, and Draw renders it after the pedestals.
        /// </summary>
        AnimatedModels tickerTape = new AnimatedModels(275);

        /// <summary>
        /// Final standings, built once when a pedestal first reaches finalY. GetPosition reads
        /// CurrentPlace from here and returns 3 for any tag not present, which includes everyone
        /// before the game ends.
        /// </summary>
        List<PlayerScore> playerScores = new List<PlayerScore>();

        /// <summary>
        /// Participants' gamer tags. IsTakingPart checks against this list, and its order fixes
        /// which pedestal index each human uses in Update and in the placing code.
        /// </summary>
        List<string> gamerTags = new List<string>();

        /// <summary>
        /// Computer opponents. They take the pedestal indices that follow all human tag slots, and
        /// UpdateAI drives their answers.
        /// </summary>
        List<AvatarDude> aiPlayers = new List<AvatarDude>();

        /// <summary>
        /// Start positions in creation order: humans first, then AI. With four entries, at most
        /// four avatars in total can be placed.
        /// </summary>
        Vector3[] playerStartPositions =
        {
            new Vector3(-9.033579f, 0, -7.27806f),
            new Vector3(9.033579f, 0, -7.27806f),
            new Vector3(-9.033579f, 0, 7.27806f),
            new Vector3(9.033579f, 0, 7.27806f),
        };

        /// <summary>
        /// Pedestal height range. LoadAssets puts all four pedestals at startY, and IsWinner
        /// reports a winner as soon as any pedestal's Y reaches finalY.
        /// </summary>
        float startY = -2.5133057f;
        float finalY = 2.0f;

        SpriteBatch spriteBatch;
        /// <summary>
        /// positionsSet ends the one-time snap of every avatar onto its pedestal spot. After the
        /// first active Update it is true for every player count, because UpdateAI sets it when
        /// there are no AI and Update sets it when fewer than four slots were used.
        /// </summary>
        bool positionsSet = false;
        /// <summary>
        /// Guards avatar creation so that a repeated LoadContent does not create the human and AI
        /// avatars a second time.
        /// </summary>
        bool avatarsLoaded = false;
        /// <summary>
        /// Set once the standings have been computed, so the scores are added to
        /// ScreenManager.PlayerScores only once per game.
        /// </summary>
        bool placingDone = false;

        Vector3 scorePos = Vector3.Zero;
        /// <summary>
        /// Fetched once in LoadContent. Update plays the fanfare first, and when it stops it starts
        /// the applause. Each cue is only played while IsPrepared, so each sounds at most once.
        /// </summary>
        Cue fanfare;
        Cue applause;

        /// <summary>
        /// Fetched in LoadAssets and played during the start pause. Human input and AI answers wait
        /// until this cue reports stopped.
        /// </summary>
        Cue countDown;
        /// <summary>
        /// Re-fetched for every round in Update. The button strip, human input and AI timers all
        /// wait for it to stop.
        /// </summary>
        Cue suspense;
        float startOfGamePauseElapsed = 0.0f;

        /// <summary>
        /// Sequence of the current round. ProcessButtonPress compares each press against the same
        /// index here.
        /// </summary>
        List<Buttons> currentButtons = new List<Buttons>();
        /// <summary>
        /// True while a round is open. It is set when a sequence is generated and cleared when
        /// AllPlayersAnswered returns true.
        /// </summary>
        bool attempt;
        /// <summary>
        /// Gap timer between rounds. It resets to 0 when a new round starts.
        /// </summary>
        float elapsedSinceLastAttempt;
        /// <summary>
        /// Time since the applause began. It only advances once someone has won and the fanfare has
        /// stopped.
        /// </summary>
        float elapsedAfterApplause = 0;
        /// <summary>
        /// Display timer for the button strip. It resets for each round and only advances while the
        /// suspense cue is stopped.
        /// </summary>
        float elapsedButtonsShownFor = 0;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public RelaxedGameScreen(List<string> gamerTags, int numAI)
        {
            // Builds a new list from the caller's tags, so later changes to the caller's list do
            // not change who takes part in this screen.
            this.gamerTags = new List<string>();
            foreach (string tag in gamerTags)
            {
                this.gamerTags.Add(tag);
            }

            this.numAI = numAI;
            
            // Screen transition durations. Draw fades the back buffer while TransitionPosition is
            // above 0.
            TransitionOnTime = TimeSpan.FromSeconds(3.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.25);
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {

            // Shares the ScreenManager's SpriteBatch rather than creating one. Begin and End are
            // called in this screen's Draw.
            spriteBatch = this.ScreenManager.SpriteBatch;

            if (content == null)
            {
                // Created only when missing, so a repeated LoadContent reuses the same manager and
                // UnloadContent can release everything in one call.
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            thirds = new RuleOfThirds(ScreenManager.GraphicsDevice);

            // add Fonts
            calibri70 = content.Load<SpriteFont>(@"Assets\fonts\calibri70");
            calibri60 = content.Load<SpriteFont>(@"Assets\fonts\calibri60");
            calibri50 = content.Load<SpriteFont>(@"Assets\fonts\calibri50");
            calibri28 = content.Load<SpriteFont>(@"Assets\fonts\calibri28");
            calibri24 = content.Load<SpriteFont>(@"Assets\fonts\calibri24");
            calibri22 = content.Load<SpriteFont>(@"Assets\fonts\calibri22");
            calibri10 = content.Load<SpriteFont>(@"Assets\fonts\calibri10");

            // Ticker tape assets go through this screen's content manager, so they are unloaded
            // with the screen.
            tickerTape.LoadContent(content);

            // Must run before the first Update. It fetches the countDown cue, which Update reads
            // on every frame, sets the camera matrices, and puts the shared pedestals back at
            // startY so that IsWinner does not see a raised pedestal from an earlier game.
            LoadAssets();

            // Cues come from the shared SoundBank. A cue that has played cannot play again, which
            // is why Update guards Play with IsPrepared.
            fanfare = ScreenManager.SoundBank.GetCue("fanfare");
            applause = ScreenManager.SoundBank.GetCue("applause");

            // Stops one particular menu song, identified by asset name, if it is the active song.
            // The null check comes first because there is no active song when nothing is queued.
            if (MediaPlayer.Queue.ActiveSong != null)
            {
                if (MediaPlayer.Queue.ActiveSong.Name == @"Assets\Audio\Wavs\Happy Boy Theme")
                {
                    MediaPlayer.Stop();
                }
            }

            #region LoadModels

            if (!avatarsLoaded)
            {
                // Counts from 1 and indexes playerStartPositions[playerCount - 1]. After the human
                // loop it equals the number of humans plus one, and the AI loop continues from
                // there.
                int playerCount = 1;

                // Start positions follow the order of SignedInGamers, not the order of gamerTags.
                // Only gamers whose tag is in gamerTags get an avatar.
                foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                {
                    if (IsTakingPart(signedInGamer.Gamertag))
                    {
                        AvatarDude thisOne;

                        // When the profile avatar is not valid, a random avatar description is
                        // used instead.
                        if (signedInGamer.Avatar.IsValid)
                        {
                            thisOne = new AvatarDude(signedInGamer.Gamertag, playerStartPositions[playerCount - 1], new AvatarDescription(signedInGamer.Avatar.Description));
                        }
                        else
                        {
                            thisOne = new AvatarDude(signedInGamer.Gamertag, playerStartPositions[playerCount - 1], AvatarDescription.CreateRandom());
                        }

                        thisOne.GamerPic = signedInGamer.GetProfile().GamerPicture;

                        // Fills each idle animation slot with the preset whose enum value equals
                        // the slot index.
                        for (int i = 0; i < thisOne.IdleAnimations.Length; i++)
                        {
                            thisOne.IdleAnimations[i] = new AvatarAnimation((AvatarAnimationPreset)i);
                        }

                        // Rotates the avatar 3 radians about Y.
                        thisOne.Rotation = new Vector3(0, 3f, 0);

                        thisOne.PlayRandomIdle();

                        // The avatar is kept only in signedInGamer.Tag. Update, Draw, input
                        // handling and the lock-in helpers all fetch it back with "as AvatarDude",
                        // so gamers without a Tag are skipped everywhere.
                        signedInGamer.Tag = thisOne;

                        playerCount++;
                    }
                }

                #region MakeNames

                    // Names are copied out of ScreenManager's lists, so removing the picked names
                    // below leaves the shared lists unchanged.
                    List<string> maleNames = new List<string>();

                    foreach (string name in ScreenManager.MaleNames)
                    {
                        maleNames.Add(name);
                    }

                    List<string> femaleNames = new List<string>();

                    foreach (string name in ScreenManager.FemaleNames)
                    {
                        femaleNames.Add(name);
                    }
                    #endregion

                // Creates one AI per requested slot. Each gets a random description, a name, a CPU
                // picture, a speed and the same idle animation set as the humans.
                for (int i = 0; i < numAI; i++)
                {
                    AvatarDescription description = AvatarDescription.CreateRandom();

                    string name = "";
                    // The name is drawn from the list that matches the body type and then removed,
                    // so no two AI share a name. A body type that is neither male nor female
                    // leaves the name empty.
                    if (description.BodyType == AvatarBodyType.Male)
                    {
                        int next = random.Next(maleNames.Count);
                        name = maleNames[next];
                        maleNames.RemoveAt(next);
                    }

                    if (description.BodyType == AvatarBodyType.Female)
                    {
                        int next = random.Next(femaleNames.Count);
                        name = femaleNames[next];
                        femaleNames.RemoveAt(next);
                    }

                    // Start index playerCount + i - 1. With one human, playerCount is 2 here, so
                    // the first AI takes entry 1 and the second takes entry 2.
                    AvatarDude thisOne = new AvatarDude(name, playerStartPositions[playerCount + i - 1], description, true);

                    // Picture asset numbered from 1, so the first AI loads CPU1 and the second
                    // loads CPU2.
                    thisOne.GamerPic = content.Load<Texture2D>("Assets\\other\\CPU" + (i + 1));

                    // Speed is the base factor times a multiplier in [1.1, 2.1). For example, a
                    // roll of 90 gives 0.09, and NextDouble 0.5 gives ×1.6, for a speed of 0.144.
                    // Overall the speed ranges from 0.088 to just under 0.208.
                    thisOne.Speed = ((random.Next(AISPEEDMIN, AISPEEDMAX) / 1000f) * ((float)random.NextDouble() + 1.1f));

                    for (int j = 0; j < thisOne.IdleAnimations.Length; j++)
                    {
                        thisOne.IdleAnimations[j] = new AvatarAnimation((AvatarAnimationPreset)j);
                    }

                    thisOne.Rotation = new Vector3(0, 3f, 0);

                    thisOne.PlayRandomIdle();

                    aiPlayers.Add(thisOne);
                }

                // Marks the avatars as created so this block is skipped on any later LoadContent.
                avatarsLoaded = true;
            }
            #endregion

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Cuts the applause off immediately so it does not carry on into the next screen.
            if (applause.IsPlaying)
            {
                applause.Stop(AudioStopOptions.Immediate);
            }
            // Restarts the menu theme when no song is active, or when the active song is one
            // particular track identified by asset name.
            if (MediaPlayer.Queue.ActiveSong == null)
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }
            else if (MediaPlayer.Queue.ActiveSong.Name == @"Assets\Audio\Wavs\TheChase")
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }
            // Releases every asset loaded through this screen's content manager.
            content.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base update runs first so that IsActive and the transition state are current for
            // the checks below.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Adds the scoring explanation screen once. ScoringActive stops it from being added
            // again on each frame until ScoringExplained becomes true, and all game logic below
            // waits for that flag.
            if (!ScreenManager.ScoringExplained && !ScreenManager.ScoringActive)
            {
                ScreenManager.AddScreen(new ScoringExplainScreen(ButtonBashGameScreen.GameType.Relaxed), null);
                ScreenManager.ScoringActive = true;
            }

            // While another screen has focus, such as the pause menu, the fanfare, applause and
            // countdown cues are paused. The suspense cue is not paused here.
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

            // Cues resume, and the game advances, only when the screen is active and the scoring
            // explanation has been dismissed.
            if (IsActive && ScreenManager.ScoringExplained)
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

                #region Player is Winner
                // IsWinner also clears every tick and cross on each call, so status models
                // disappear once the game is won.
                if (IsWinner())
                {
                    #region Place Players

                    // Advances once per tag, exactly as playerCount does in the reset loop below,
                    // so each human's score is read from the same pedestal index their avatar
                    // stands on.
                    int currentPlayer = 0;
                    if (!placingDone)
                    {
                        playerScores = new List<PlayerScore>();
                        foreach (string tag in gamerTags)
                        {
                            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                            {
                                if (tag == signedInGamer.Gamertag)
                                {
                                    if (IsTakingPart(signedInGamer.Gamertag))
                                    {
                                        // The score is the pedestal's current height, so a player
                                        // with more correct answers has a higher score.
                                        playerScores.Add(new PlayerScore(signedInGamer.Gamertag, PlayerScore.PlayerTypes.Player, GetPedestalPosition(currentPlayer).Y));
                                    }
                                }
                            }
                            currentPlayer++;
                        }

                        // AI scores come from the pedestal indices that follow the human tag
                        // slots.
                        for (int i = 0; i < aiPlayers.Count; i++)
                        {
                            playerScores.Add(new PlayerScore(aiPlayers[i].GamerTag, PlayerScore.PlayerTypes.AI, GetPedestalPosition(currentPlayer).Y));
                            currentPlayer++;
                        }

                        // Order comes from PlayerScore's comparison. The placing loop below only
                        // lets tied scores share a placing when they are adjacent after this sort.
                        playerScores.Sort();

                        int placing = 1;
                        float playerScore = playerScores[0].Score;
                        foreach (PlayerScore score in playerScores)
                        {
                            // Placing only goes up when the score differs from the one before, so
                            // players on equal pedestal heights can share a placing. The first
                            // entry has the leader's score, which means the leader ends up with
                            // placing 1.
                            if (score.Score != playerScore)
                            {
                                playerScore = score.Score;
                                placing++;
                            }

                            // A copy carrying one place count goes into ScreenManager.PlayerScores
                            // for the running tally. The entry in playerScores keeps CurrentPlace
                            // so GetPosition can read it. For example, scores 2.0, 1.35, 1.35 and
                            // 0.06 in that order get placings 1, 2, 2 and 3.
                            PlayerScore newScore = new PlayerScore(score.Player, score.PlayerType, score.Score);
                            // Only placings 1 to 4 add a place count. Any higher placing still
                            // gets a CurrentPlace but no counter.
                            switch (placing)
                            {
                                case 1:
                                    newScore.FirstPlaces = 1;
                                    break;
                                case 2:
                                    newScore.SecondPlaces = 1;
                                    break;
                                case 3:
                                    newScore.ThirdPlaces = 1;
                                    break;
                                case 4:
                                    newScore.FourthPlaces = 1;
                                    break;
                            }

                            newScore.CurrentPlace = placing;
                            score.CurrentPlace = placing;

                            ScreenManager.PlayerScores.AddScore(newScore);
                        }
                        placingDone = true;
                    }
                    #endregion

                    // Sequence after a win: the fanfare plays, then once it stops the applause
                    // plays, the ticker tape starts and elapsedAfterApplause begins counting
                    // toward the continue prompt.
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
                    else if (fanfare.IsPrepared)
                    {
                        fanfare.Play();
                    }
                }
                #endregion

                // Updated on every active frame. It only becomes visible after IsRunning is set
                // above.
                tickerTape.Update(gameTime);

                // Pedestal index of the current tag. It goes up once per tag in the loop below.
                int playerCount = 0;

                #region Reset Player Positions
                foreach (string tag in gamerTags)
                {
                    foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                    {
                        if (tag == signedInGamer.Gamertag)
                        {
                            // Gamers whose Tag holds no avatar are skipped. Their index is still
                            // consumed, so the pedestal slots stay aligned.
                            if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                            {
                                AvatarDude thisOne = signedInGamer.Tag as AvatarDude;

                                // First pass only: the avatar is placed on the standing spot of
                                // its pedestal and sent one fixed movement input. Setting
                                // positionsSet on index 3 ends this pass.
                                if (!positionsSet)
                                {
                                    thisOne.CurrentType = AnimationType.Idle1;
                                    thisOne.Position = GetPedestal(playerCount);
                                    thisOne.UpdateAvatarMovement(gameTime, new Vector2(0.0f, -0.51f));
                                    if (playerCount >=3)
                                    {
                                        positionsSet = true;
                                    }
                                }

                                // MoveThisUpdate is set by ProcessButtonPress on a completed
                                // sequence and is consumed here exactly once.
                                if (thisOne.MoveThisUpdate)
                                {
                                    if (!IsWinner())
                                    {
                                        // With startY = -2.5133057 and finalY = 2.0, the step is
                                        // 4.5133057 / 7 ≈ 0.6448.
                                        float spaceToMove = (((Math.Abs(startY) + Math.Abs(finalY)) / GOES));

                                        // The avatar rises only when its pedestal actually moved,
                                        // which keeps it standing on top. Once the pedestal is at
                                        // or above finalY, neither moves.
                                        if (MovePedestal(playerCount, spaceToMove))
                                        {
                                            thisOne.Position.Y += spaceToMove;
                                        }
                                    }
                                    // Cleared even after a win, so a correct answer that arrives
                                    // late does not move anyone once the game has ended.
                                    thisOne.MoveThisUpdate = false;
                                }

                                // After the standings are known, a new reaction is chosen each
                                // time the current animation ends. Placing 1 celebrates, and any
                                // higher placing, or a tag with no placing (which returns 3),
                                // commiserates.
                                if (IsWinner() && placingDone)
                                {
                                    if (thisOne.EndOfAnimation)
                                    {
                                        if (GetPosition(thisOne.GamerTag) > 1)
                                        {

                                            int animation = random.Next(3);
                                            switch (animation)
                                            {
                                                case 0:
                                                    thisOne.CurrentType = AnimationType.Commiserate1;
                                                    break;
                                                case 1:
                                                    thisOne.CurrentType = AnimationType.Commiserate2;
                                                    break;
                                                case 2:
                                                    thisOne.CurrentType = AnimationType.Commiserate3;
                                                    break;
                                                default:
                                                    thisOne.CurrentType = AnimationType.Commiserate1;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            int animation = random.Next(3);
                                            switch (animation)
                                            {
                                                case 0:
                                                    thisOne.CurrentType = AnimationType.Celebrate1;
                                                    break;
                                                case 1:
                                                    thisOne.CurrentType = AnimationType.Celebrate2;
                                                    break;
                                                case 2:
                                                    thisOne.CurrentType = AnimationType.Celebrate3;
                                                    break;
                                                default:
                                                    thisOne.CurrentType = AnimationType.Celebrate1;
                                                    break;
                                            }
                                        }
                                        thisOne.EndOfAnimation = false;
                                    }
                                }

                                // Zero movement input on every frame after the initial placement.
                                thisOne.UpdateAvatarMovement(gameTime, Vector2.Zero);

                                thisOne.Update(gameTime, currentCamera, aspectRatio, true);

                                // Stores the same avatar reference back in the Tag.
                                signedInGamer.Tag = thisOne;
                            }
                        }
                    }
                    // playerCount goes up once per tag, not once per signed-in gamer, so the AI
                    // players take the pedestal indices after all human slots.
                    playerCount++;
                }
                #endregion

                // The AI continue from playerCount, which at this point equals the number of tags,
                // so their pedestal indices follow the humans'.
                UpdateAI(gameTime, playerCount);

                // With fewer than three tag slots, this is what ends the snap-in pass when neither
                // loop reached index 3. For example, one human and one AI fill slots 0 and 1 only.
                if (playerCount < 3)
                {
                    playerCount = 3;
                    positionsSet = true;
                }

                // Countdown phase. The countDown cue is started once, while it is still prepared,
                // and no rounds begin until five seconds of active time have passed.
                if (startOfGamePauseElapsed < STARTOFGAMEPAUSE)
                {
                    if (countDown.IsPrepared)
                    {
                        countDown.Play();
                    }
                    startOfGamePauseElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    // Rounds run only while no pedestal has reached finalY.
                    if (!IsWinner())
                    {
                        if (!attempt)
                        {
                            // The gap timer only advances between rounds, so the three-second gap
                            // starts when the previous round closes.
                            elapsedSinceLastAttempt += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (elapsedSinceLastAttempt >= TIMEBETWEENATTEMPTS)
                            {
                                // A fresh suspense cue is needed for each round because a cue that
                                // has played cannot be played again. The buttons appear once it
                                // stops.
                                suspense = ScreenManager.SoundBank.GetCue("suspense");
                                suspense.Play();
                                elapsedSinceLastAttempt = 0;
                                elapsedButtonsShownFor = 0;
                                // Each of the six slots is rolled independently, so repeats are
                                // allowed. A sequence can be A, A, Y, LB, B, A.
                                currentButtons = new List<Buttons>();
                                for (int j = 0; j < NUMBEROFBUTTONS; j++)
                                {
                                    switch (random.Next(NUMBEROFBUTTONS))
                                    {
                                        case 0:
                                            currentButtons.Add(Buttons.A);
                                            break;
                                        case 1:
                                            currentButtons.Add(Buttons.B);
                                            break;
                                        case 2:
                                            currentButtons.Add(Buttons.X);
                                            break;
                                        case 3:
                                            currentButtons.Add(Buttons.Y);
                                            break;
                                        case 4:
                                            currentButtons.Add(Buttons.RightShoulder);
                                            break;
                                        case 5:
                                            currentButtons.Add(Buttons.LeftShoulder);
                                            break;
                                    }
                                }
                                for (int i = 0; i < aiPlayers.Count; i++)
                                {
                                    
                                    // Each AI gets a new answer delay of 2.00 to 3.99 seconds for
                                    // this round.
                                    aiPlayers[i].TimeToAnswer = ((random.Next(MINTIMETOANSWER, MAXTIMETOANSWER) / 100f));
                                }
                                // Clears the previous round's ticks and crosses and resets the AI
                                // answer timers before input reopens.
                                TurnOffStatusModels();

                                // Unlocks every participant. Setting attempt opens human input in
                                // HandlePlayerInput and AI answering in UpdateAI.
                                SetAnswerLockedIn(false);
                                attempt = true;
                            }
                        }
                        else
                        {
                            // The strip's display time only starts once the suspense cue has
                            // finished.
                            if (suspense.IsStopped)
                            {
                                elapsedButtonsShownFor += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            }
                            // The round closes only when every participant is locked in, whether
                            // they answered right or wrong. The gap timer then starts counting
                            // from 0.
                            if (AllPlayersAnswered())
                            {
                                attempt = false;
                            }
                        }
                    }
                }
            }

        }

        #region AI Game Logic

        /// <summary>
        /// Returns true when every participating human with an avatar, and every AI, has locked in.
        /// With no participants at all it returns true.
        /// </summary>
        private bool AllPlayersAnswered()
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
                    AvatarDude player = gamer.Tag as AvatarDude;
                    if (!player.AnswerLockedIn)
                    {
                        return false;
                    }
                }
            }
            for (int i = 0; i < aiPlayers.Count; i++)
            {
                if (!aiPlayers[i].AnswerLockedIn)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the lock-in flag for every participating human with an avatar and for every AI. It
        /// is called with false when a round opens.
        /// </summary>
        private void SetAnswerLockedIn(bool value)
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
                    AvatarDude player = gamer.Tag as AvatarDude;
                    player.AnswerLockedIn = value;
                }
            }
            foreach (AvatarDude player in aiPlayers)
            {
                player.AnswerLockedIn = value;
            }
        }

        /// <summary>
        /// Sets the flag for the first avatar whose tag matches. Humans are searched before AI, and
        /// the method returns after the first match.
        /// </summary>
        private void SetAnswerLockedIn(bool value, string gamerTag)
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
                    AvatarDude player = gamer.Tag as AvatarDude;
                    if (player.GamerTag == gamerTag)
                    {
                        player.AnswerLockedIn = value;
                        return;
                    }
                }
            }
            foreach (AvatarDude player in aiPlayers)
            {
                if (player.GamerTag == gamerTag)
                {
                    player.AnswerLockedIn = value;
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the tick or cross for everyone. Only AI also have their answer timer reset,
        /// because only UpdateAI advances ElapsedTimeToAnswer.
        /// </summary>
        private void TurnOffStatusModels()
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
                    AvatarDude player = gamer.Tag as AvatarDude;
                    player.Status = Statuses.None;
                }
            }
            for (int i = 0; i < aiPlayers.Count; i++)
            {
                aiPlayers[i].Status = Statuses.None;
                aiPlayers[i].ElapsedTimeToAnswer = 0;
            }
        }

        /// <summary>
        /// A winner exists as soon as any of the four shared pedestals reaches finalY. The status
        /// clearing runs on every call that finds a winner, from Update, UpdateAI and Draw alike.
        /// </summary>
        private bool IsWinner()
        {
            if (ScreenManager.Pedestal1.Position.Y >= finalY ||
                ScreenManager.Pedestal2.Position.Y >= finalY ||
                ScreenManager.Pedestal3.Position.Y >= finalY ||
                ScreenManager.Pedestal4.Position.Y >= finalY)
            {
                TurnOffStatusModels();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Index 0 to 3 maps to Pedestal1 to Pedestal4, and any other index returns false. A
        /// pedestal moves only while it is below finalY, so its last step can take it past finalY
        /// by part of a step. Its Y rotation grows by the same amount, about 0.645 radians per
        /// correct answer.
        /// </summary>
        private bool MovePedestal(int currentPlayer, float moveAmount)
        {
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
            }

            return false;
        }

        /// <summary>
        /// Returns the CurrentPlace of the first standings entry with this tag. It returns 3 when
        /// the tag has no entry, which includes every player before the standings are built.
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

        string GetScoreKey(List<PlayerScore> scores)
        {
            string key = "";
            foreach (PlayerScore score in scores)
            {
                key += score.Player;
            }
            return key;
        }


        /// <summary>
        /// currentPlayer arrives as the number of tag slots and goes up once per AI, matching the
        /// indices used when the standings are built.
        /// </summary>
        private void UpdateAI(GameTime gameTime, int currentPlayer)
        {
            // Not enough AI players
            if (aiPlayers.Count == 0)
            {
                // With no AI there is nothing left to place, so the snap-in pass ends here.
                positionsSet = true;
            }

            for (int i = 0; i < aiPlayers.Count; i++)
            {
                // First pass only: the AI is placed on its pedestal spot the same way as the
                // humans. Reaching index 3 ends the pass.
                if (!positionsSet)
                {
                    aiPlayers[i].CurrentType = AnimationType.Idle1;
                    aiPlayers[i].Position = GetPedestal(currentPlayer);
                    aiPlayers[i].UpdateAvatarMovement(gameTime, new Vector2(0.0f, -0.51f));
                    if (currentPlayer >= 3)
                    {
                        positionsSet = true;
                    }
                }
                
                // AI act only after the start pause, uses a strict greater-than here, and after
                // the countDown cue has stopped.
                if (startOfGamePauseElapsed > STARTOFGAMEPAUSE)
                {
                    if (countDown.IsStopped)
                    {
                        if (!IsWinner())
                        {
                            // An AI's timer only runs while a round is open, the suspense cue has
                            // stopped and it has not locked in. For example, a TimeToAnswer of 2.5
                            // locks it in 2.5 seconds after the buttons appear.
                            if (attempt && suspense.IsStopped && !aiPlayers[i].AnswerLockedIn)
                            {
                                aiPlayers[i].ElapsedTimeToAnswer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (aiPlayers[i].ElapsedTimeToAnswer >= aiPlayers[i].TimeToAnswer)
                                {
                                    // random.Next(4) returns 0 to 3, so each AI answers wrongly
                                    // one time in four and correctly otherwise.
                                    if (random.Next(4) == 0)
                                    {
                                        PlayInCorrect();
                                        aiPlayers[i].MoveThisUpdate = false;
                                        aiPlayers[i].Status = Statuses.Cross;
                                    }
                                    else
                                    {
                                        PlayCorrect();
                                        aiPlayers[i].MoveThisUpdate = true;
                                        aiPlayers[i].Status = Statuses.Tick;
                                    }
                                    SetAnswerLockedIn(true, aiPlayers[i].GamerTag);
                                }
                            }
                            // A correct AI answer moves its pedestal and avatar by the same step
                            // as a human's, and the flag is consumed in the same frame.
                            if (aiPlayers[i].MoveThisUpdate)
                            {
                                float spaceToMove = ((((Math.Abs(startY) + Math.Abs(finalY)) / GOES)));

                                if (MovePedestal(currentPlayer, spaceToMove))
                                {
                                    aiPlayers[i].Position.Y += spaceToMove;
                                }
                                aiPlayers[i].MoveThisUpdate = false;
                            }
                        }
                        else if (aiPlayers[i].CurrentType < AnimationType.Commiserate1 && placingDone)
                        {
                            if (GetPosition(aiPlayers[i].GamerTag) > 1)
                            {

                                int animation = random.Next(3);
                                switch (animation)
                                {
                                    case 0:
                                        aiPlayers[i].CurrentType = AnimationType.Commiserate1;
                                        break;
                                    case 1:
                                        aiPlayers[i].CurrentType = AnimationType.Commiserate2;
                                        break;
                                    case 2:
                                        aiPlayers[i].CurrentType = AnimationType.Commiserate3;
                                        break;
                                    default:
                                        aiPlayers[i].CurrentType = AnimationType.Commiserate1;
                                        break;
                                }
                            }
                            else
                            {
                                int animation = random.Next(3);
                                switch (animation)
                                {
                                    case 0:
                                        aiPlayers[i].CurrentType = AnimationType.Celebrate1;
                                        break;
                                    case 1:
                                        aiPlayers[i].CurrentType = AnimationType.Celebrate2;
                                        break;
                                    case 2:
                                        aiPlayers[i].CurrentType = AnimationType.Celebrate3;
                                        break;
                                    default:
                                        aiPlayers[i].CurrentType = AnimationType.Celebrate1;
                                        break;
                                }
                            }
                            aiPlayers[i].EndOfAnimation = false;
                        }
                    }
                }
                // Every AI is updated on every frame, in every phase of the game.
                aiPlayers[i].UpdateAvatarMovement(gameTime, Vector2.Zero);
                aiPlayers[i].Update(gameTime,currentCamera, aspectRatio, false);
                currentPlayer++;
            }
        }

        #endregion

        #region HandleInput

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Input is required, and a null value throws at once.
            if (input == null)
                throw new ArgumentNullException("input");

            // Once the applause wait has passed, an A press from any controller (null player
            // index) loads the menu. The return skips the rest of the input handling for this
            // frame.
            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                PlayerIndex index;
                if (input.IsNewButtonPress(Buttons.A, null, out index))
                {
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MenuScreen());
                    return;
                }
            }

            // Look up inputs for the active player profile.
            if (input.IsPauseGame(null))
            {
                // A pause request from any controller opens the pause menu, and no gameplay input
                // is processed on that frame.
                ScreenManager.AddScreen(new PauseMenuScreen(), null);
            }
            else
            {
                foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                {
                    if (IsTakingPart(gamer.Gamertag))
                    {
                        // Per-player gameplay input only starts once the countDown cue has
                        // stopped.
                        if (countDown.IsStopped)
                        {
                            HandlePlayerInput(input, gamer.PlayerIndex, gamer, gameTime);
                        }
                    }
                }
            }
        }

        bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, SignedInGamer gamer, GameTime gameTime)
        {
            GamePadState gamePadState = input.CurrentGamePadStates[(int) playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int) playerIndex];

            // A pause from this player, or a disconnected pad that was once connected, opens the
            // pause menu for this player and ends the input handling.
            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(false), playerIndex);
                return false;
            }

            // The human avatar comes from the gamer's Tag. It is null when no avatar was created
            // for this gamer.
            AvatarDude player = gamer.Tag as AvatarDude;

            // Couldn't find player so return
            if (player == null)
                return false;

            Vector2 thumbSticks = input.CurrentGamePadStates[(int)playerIndex].ThumbSticks.Left;

            scorePos.X += thumbSticks.X;
            scorePos.Y += thumbSticks.Y;

            PlayerIndex index;

            // The D-pad picks which correct-answer sound PlayCorrect uses. The choice is shared
            // through ScreenManager, so any player changes it for everyone.
            if (input.IsNewButtonPress(Buttons.DPadUp, playerIndex, out index))
            {
                ScreenManager.CurrentSoundType = SoundTypes.Type1;
            }
            if (input.IsNewButtonPress(Buttons.DPadLeft, playerIndex, out index))
            {
                ScreenManager.CurrentSoundType = SoundTypes.Type2;
            }
            if (input.IsNewButtonPress(Buttons.DPadRight, playerIndex, out index))
            {
                ScreenManager.CurrentSoundType = SoundTypes.Type3;
            }
            if (input.IsNewButtonPress(Buttons.DPadDown, playerIndex, out index))
            {
                ScreenManager.CurrentSoundType = SoundTypes.Type4;
            }
            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                if (input.IsNewButtonPress(Buttons.A, playerIndex, out index))
                {
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MenuScreen());
                }
            }

            // Answer buttons count only while a round is open, the suspense cue has stopped and
            // this player has not locked in. This still holds after the strip has been hidden.
            if (attempt && suspense.IsStopped && !player.AnswerLockedIn)
            {

                // Buttons are checked in a fixed order: A, B, X, Y, RB, LB. Each new press is
                // passed on as the next entry in the player's sequence.
                if (input.IsNewButtonPress(Buttons.A, playerIndex, out index))
                {
                    ProcessButtonPress(player, Buttons.A);
                }
                if (input.IsNewButtonPress(Buttons.B, playerIndex, out index))
                {
                    ProcessButtonPress(player, Buttons.B);
                }
                if (input.IsNewButtonPress(Buttons.X, playerIndex, out index))
                {
                    ProcessButtonPress(player, Buttons.X);
                }
                if (input.IsNewButtonPress(Buttons.Y, playerIndex, out index))
                {
                    ProcessButtonPress(player, Buttons.Y);
                }
                if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex, out index))
                {
                    ProcessButtonPress(player, Buttons.RightShoulder);
                }
                if (input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex, out index))
                {
                    ProcessButtonPress(player, Buttons.LeftShoulder);
                }
            }

            return true;
        }

        /// <summary>
        /// Appends the press and compares it with the sequence entry at the same index. A mismatch
        /// locks the player in with a cross and no movement. Matching the final entry locks them in
        /// with a tick and a pending pedestal move. For example, against A, B, X, ..., pressing A
        /// then Y fails at the second entry.
        /// </summary>
        private void ProcessButtonPress(AvatarDude player, Buttons theButton)
        {
            player.ButtonsPressed.Add(theButton);
            if (currentButtons[player.ButtonsPressed.Count - 1] != theButton)
            {
                PlayInCorrect();
                player.MoveThisUpdate = false;
                player.Status = Statuses.Cross;
                // The press history is cleared so the next round is compared from index 0 again.
                player.ButtonsPressed = new List<Buttons>();

                SetAnswerLockedIn(true, player.GamerTag);
            }
            else if (player.ButtonsPressed.Count == currentButtons.Count)
            {
                PlayCorrect();
                player.MoveThisUpdate = true;
                player.Status = Statuses.Tick;
                // Cleared on success as well, so each round's presses start at the first sequence
                // entry.
                player.ButtonsPressed = new List<Buttons>();

                SetAnswerLockedIn(true, player.GamerTag);
            }
        }

        void ReadPlayerInputs(AvatarDude player, PlayerIndex playerIndex)
        {
            GamePadState gamePadState = GamePad.GetState(playerIndex);
            KeyboardState keyboardState = Keyboard.GetState(playerIndex);

        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Only the colour target is cleared here.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);

            // draw Environment etc...
            DrawModel(ScreenManager.Floor);
            // Static scenery is drawn first, then the pedestals and the ticker tape, then the
            // fences and the park props.
            DrawModel(ScreenManager.BackGround);

            DrawModel(ScreenManager.Pedestal1);
            DrawModel(ScreenManager.Pedestal2);
            DrawModel(ScreenManager.Pedestal3);
            DrawModel(ScreenManager.Pedestal4);

            tickerTape.Draw(gameTime, ScreenManager.View, ScreenManager.Projection);
            foreach (Object3D panel in ScreenManager.FencePanels)
            {
                DrawModel(panel);
            }

            DrawModel(ScreenManager.Swings);
            DrawModel(ScreenManager.Roundabout);

            // The roundabout shadow is drawn as its own model after the roundabout itself.
            DrawModel(ScreenManager.RoundAboutShadow);

            foreach (Vector3 binPos in ScreenManager.BinPositions)
            {
                DrawModel(ScreenManager.Bin, binPos);
            }

            foreach (Vector3 lampPos in ScreenManager.LampPositions)
            {
                DrawModel(ScreenManager.Lamppost, lampPos);
            }

            // Bench position and Y rotation lists are read in step, and each bench is drawn with
            // its shadow at the same transform.
            for (int i = 0; i < ScreenManager.BenchPositions.Count; i++)
            {
                DrawModel(ScreenManager.Bench, ScreenManager.BenchPositions[i], ScreenManager.BenchYRotations[i]);
                DrawModel(ScreenManager.BenchShadow, ScreenManager.BenchPositions[i], ScreenManager.BenchYRotations[i]);
            }
            foreach (Vector3 treePos in ScreenManager.Tree1Positions)
            {
                DrawModel(ScreenManager.Tree1, treePos);
            }
            foreach (Vector3 treePos in ScreenManager.Tree2Positions)
            {
                DrawModel(ScreenManager.Tree2, treePos);
            }
            foreach (Vector3 treePos in ScreenManager.Tree3Positions)
            {
                DrawModel(ScreenManager.Tree3, treePos);
            }

            // Every cluster position repeats the whole template. Each template tree is drawn at
            // its own offset plus the cluster position, so three clusters of five template trees
            // make fifteen draws.
            foreach (Vector3 clusterPos in ScreenManager.TreeClusters)
            {
                foreach (TreeCluster tc in ScreenManager.TreeCluster1Positions)
                {
                    // The tree index selects the model, and any value other than 0, 1 or 2 falls
                    // back to Tree1.
                    switch (tc.Tree)
                    {
                        case 0:
                            DrawModel(ScreenManager.Tree1, tc.Position + clusterPos);
                            break;
                        case 1:
                            DrawModel(ScreenManager.Tree2, tc.Position + clusterPos);
                            break;
                        case 2:
                            DrawModel(ScreenManager.Tree3, tc.Position + clusterPos);
                            break;
                        default:
                            DrawModel(ScreenManager.Tree1, tc.Position + clusterPos);
                            break;
                    }
                }
            }

            // Humans are drawn with their status model. Their placing number is drawn above their
            // head only once the fanfare reports stopped.
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(signedInGamer.Gamertag) && signedInGamer.Tag != null)
                {
                    AvatarDude dude = signedInGamer.Tag as AvatarDude;
                    dude.Draw(gameTime, true);
                    DrawStatus(dude);
                    if (fanfare.IsStopped)
                    {
                        DrawScore(GetPosition(dude.GamerTag), GetScorePosition(dude));
                    }
                }
            }
            // AI are drawn after the humans, with the same status and placing logic.
            DrawAI(gameTime);

            // SaveState restores the device state after the sprites, so the 3D models on the next
            // frame draw with the state they expect.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            if (startOfGamePauseElapsed < STARTOFGAMEPAUSE)
            {
                // The remaining whole seconds are shown. At 0.0 elapsed this shows 5, at 3.4
                // elapsed it shows 1, and from 4.0 on it truncates to 0, which is shown as GO!.
                int count = (int)(STARTOFGAMEPAUSE - startOfGamePauseElapsed);
                string toShow = count.ToString();
                if (toShow == "0")
                {
                    toShow = "GO!";
                }
                // The text is centred in the title-safe area by subtracting half its measured size
                // from the area's centre.
                spriteBatch.DrawString(calibri70, toShow, new Vector2(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.X + (ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Width / 2) - (calibri70.MeasureString(toShow).X / 2), ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Y + (ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Height / 2) - (calibri70.MeasureString(toShow).Y / 2)), Color.YellowGreen);
            }



            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                string continueMsg = "Press # to Continue";
                // The prompt is centred horizontally using Font70's measurement and sits at the
                // bottom of the title-safe area. DrawText renders the # as the A-button image.
                DrawText(continueMsg, new Vector2(ScreenManager.ViewPort.Width / 2 - ScreenManager.Font70.MeasureString(continueMsg).X / 2, ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height - ScreenManager.Font70.MeasureString(continueMsg).Y), ref spriteBatch, ref ScreenManager.Font70);
            }

            float scaleFactor = 1.0f;

            // The strip shows only while a round is open, after the suspense cue has stopped, and
            // for at most SHOWBUTTONSFOR seconds.
            if (!IsWinner() && attempt && suspense.IsStopped && elapsedButtonsShownFor <= SHOWBUTTONSFOR)
            {
                Texture2D theTexture = ScreenManager.SmallA;
                float offset = 0;
                foreach (Buttons theButton in currentButtons)
                {
                    switch (theButton)
                    {
                        case Buttons.A:
                            theTexture = ScreenManager.SmallA;
                            break;
                        case Buttons.B:
                            theTexture = ScreenManager.SmallB;
                            break;
                        case Buttons.X:
                            theTexture = ScreenManager.SmallX;
                            break;
                        case Buttons.Y:
                            theTexture = ScreenManager.SmallY;
                            break;
                        case Buttons.RightShoulder:
                            theTexture = ScreenManager.SmallRB;
                            break;
                        case Buttons.LeftShoulder:
                            theTexture = ScreenManager.SmallLB;
                            break;
                    }
                    // The strip is centred by starting half of six icon widths left of the screen
                    // centre. For example, a 1280-wide viewport with 64-pixel icons starts at 640
                    // - 192 = 448, and the next icons go at 512, 576 and so on. It sits one icon
                    // width above the bottom of the title-safe area.
                    spriteBatch.Draw(theTexture, new Rectangle((int)((ScreenManager.ViewPort.Width / 2) - (theTexture.Width * scaleFactor * NUMBEROFBUTTONS / 2) + offset), (int)(ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height - (theTexture.Width * scaleFactor)), (int)(theTexture.Width * scaleFactor), (int)(theTexture.Height * scaleFactor)), null, Color.White);
                    offset += (theTexture.Width * scaleFactor);
                }
            }

            // Draw DPad

            if (!IsWinner())
            {
                // During play the D-pad hint is drawn at 75 % size in the bottom-right of the
                // title-safe area, with its label placed over it.
                scaleFactor = 0.75f;
                Viewport viewPort = ScreenManager.ViewPort;
                Rectangle rect = new Rectangle((int)(viewPort.TitleSafeArea.X + ScreenManager.ViewPort.TitleSafeArea.Width - (ScreenManager.SmallDPad.Width * scaleFactor)), (int)(ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height - (ScreenManager.SmallDPad.Height * scaleFactor)), (int)(ScreenManager.SmallDPad.Width * scaleFactor), (int)(ScreenManager.SmallDPad.Height * scaleFactor));
                spriteBatch.Draw(ScreenManager.SmallDPad, rect, null, Color.White);
                spriteBatch.DrawString(calibri22, "Change\n Sound", new Vector2(rect.X + 20, rect.Y + (ScreenManager.SmallDPad.Height * scaleFactor / 4.5f)), Color.White);
            }
            spriteBatch.End();

            // Fades the finished frame toward black while the screen transitions on or off.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Translation comes before scale in this product, so the position is multiplied by scale
        /// as well. DrawScore passes 0.06, which is why GetScorePosition divides the world position
        /// by 0.06 before calling here.
        /// </summary>
        private void DrawModel(Matrix[] transforms, Model model, Vector3 rotation, Vector3 position, float scale)
        {
            // Draw the model.
            foreach (ModelMesh mesh in model.Meshes)
            {

                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateRotationY(rotation.Y) *
                        Matrix.CreateRotationX(rotation.X) *
                        Matrix.CreateRotationZ(rotation.Z) *
                        Matrix.CreateTranslation(position) *
                        Matrix.CreateScale(scale);
                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Absolute bone transforms are copied on every draw. The world matrix applies the object's
        /// scale, then its Y rotation in radians, then its position.
        /// </summary>
        private void DrawModel(Object3D theObject)
        {
            Matrix[] transforms = new Matrix[theObject.Model.Bones.Count];
            theObject.Model.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model.
            foreach (ModelMesh mesh in theObject.Model.Meshes)
            {

                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(theObject.Scale) *
                        Matrix.CreateRotationY(theObject.Rotation) *
                        Matrix.CreateTranslation(theObject.Position);

                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same as the single-argument draw, but the model is placed at the given position. This
        /// lets one Object3D be drawn at many places, such as bins, lamps and trees.
        /// </summary>
        private void DrawModel(Object3D theObject, Vector3 newPosition)
        {
            Matrix[] transforms = new Matrix[theObject.Model.Bones.Count];
            theObject.Model.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model.
            foreach (ModelMesh mesh in theObject.Model.Meshes)
            {

                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(theObject.Scale) *
                        Matrix.CreateRotationY(theObject.Rotation) *
                        Matrix.CreateTranslation(newPosition);

                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same as the positioned draw, with the Y rotation also overridden. Benches use this with
        /// their per-bench rotation.
        /// </summary>
        private void DrawModel(Object3D theObject, Vector3 newPosition, float yRotation)
        {
            Matrix[] transforms = new Matrix[theObject.Model.Bones.Count];
            theObject.Model.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model.
            foreach (ModelMesh mesh in theObject.Model.Meshes)
            {

                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(theObject.Scale) *
                        Matrix.CreateRotationY(yRotation) *
                        Matrix.CreateTranslation(newPosition);

                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        #endregion

        /// <summary>
        /// Called from LoadContent. Update relies on the countDown cue and the pedestal reset done
        /// here.
        /// </summary>
        public void LoadAssets()
        {
            aspectRatio = ScreenManager.GraphicsDevice.Viewport.AspectRatio;

            countDown = ScreenManager.SoundBank.GetCue("321go");

            // Fixed camera looking at the pedestal row. The view matrix is built from it at once
            // and stored on ScreenManager for every model draw.
            mainCamera = new Camera3D();
            mainCamera.Name = "Main Camera";
            mainCamera.Target = new Vector3(0.0f, 2.2311985f, 0);
            mainCamera.Position = new Vector3(0.01669476f, 2.498015f, 13.55645f);
            currentCamera = mainCamera;
            targetCamera = mainCamera;
            ScreenManager.View = Matrix.CreateLookAt(currentCamera.Position, currentCamera.Target, currentCamera.Up);
            // Projection with a 45-degree field of view, the viewport aspect ratio, and near and
            // far planes at 1 and 10000.
            ScreenManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), aspectRatio, 1.0f, 10000.0f);

            aTex = content.Load<Texture2D>(@"Assets\buttons\A");
            bTex = content.Load<Texture2D>(@"Assets\buttons\B");
            xTex = content.Load<Texture2D>(@"Assets\buttons\X");
            yTex = content.Load<Texture2D>(@"Assets\buttons\Y");

            // The four pedestals are shared ScreenManager objects. They are lined up at X -6.5,
            // -2, 2 and 6.5 at startY, which GetPedestal's standing spots sit next to.
            ScreenManager.Pedestal1.Position = new Vector3(-6.5f, startY, 0);
            ScreenManager.Pedestal2.Position = new Vector3(-2.0f, startY, 0);
            ScreenManager.Pedestal3.Position = new Vector3(2.0f, startY, 0);
            ScreenManager.Pedestal4.Position = new Vector3(6.5f, startY, 0);
        }

        /// <summary>
        /// Draws every AI avatar, its tick or cross, and, once the fanfare has stopped, its placing
        /// number.
        /// </summary>
        private void DrawAI(GameTime gameTime)
        {
            foreach (AvatarDude dude in aiPlayers)
            {
                dude.Draw(gameTime, false);
                DrawStatus(dude);
                if (fanfare.IsStopped)
                {
                    DrawScore(GetPosition(dude.GamerTag), GetScorePosition(dude));
                }
            }
        }

        private void DrawStatus(Statuses status, Vector3 position, float height)
        {

            switch (status)
            {
                case Statuses.Tick:
                    DrawModel(ScreenManager.Tick, new Vector3(position.X, position.Y + (height * HEIGHTADJUST), position.Z));
                    break;
                case Statuses.Cross:
                    DrawModel(ScreenManager.Cross, new Vector3(position.X, position.Y + (height * HEIGHTADJUST), position.Z));
                    break;
            }
        }

        /// <summary>
        /// Tick and cross are placed above the avatar at height × 1.5. Any other status draws
        /// nothing.
        /// </summary>
        private void DrawStatus(AvatarDude dude)
        {

            switch (dude.Status)
            {
                case Statuses.Tick:
                    DrawModel(ScreenManager.Tick, new Vector3(dude.Position.X, dude.Position.Y + (dude.Description.Height * HEIGHTADJUST), dude.Position.Z));
                    break;
                case Statuses.Cross:
                    DrawModel(ScreenManager.Cross, new Vector3(dude.Position.X, dude.Position.Y + (dude.Description.Height * HEIGHTADJUST), dude.Position.Z));
                    break;
            }
        }

        /// <summary>
        /// Produces a position in the pre-scale space of DrawModel's 0.06 scale. For example, with
        /// Scale 1, position (2, 1, 0), height 1.8 and one-digit cash: Y becomes 2.8; dividing by
        /// 0.06 gives (33.33, 46.67, 0); the shifts give (31.33, 51.67, 0); drawing at 0.06 lands
        /// at (1.88, 3.1, 0). Each cash digit therefore shifts the number 0.12 units left.
        /// </summary>
        Vector3 GetScorePosition(AvatarDude dude)
        {
            float scale = 0.06f;
            Vector3 worldPosition = dude.Position;
            worldPosition.Y += dude.Description.Height * dude.Scale;
            worldPosition.X *= (dude.Scale / scale);
            worldPosition.Y *= (dude.Scale / scale);
            worldPosition.Z *= (dude.Scale / scale);
            worldPosition.X -= 2 * (dude.Cash.ToString()).Length;
            worldPosition.Y += 5;
            return worldPosition;
        }

        /// <summary>
        /// Exact, case-sensitive match against the tags passed to the constructor.
        /// </summary>
        private bool IsTakingPart(string tag)
        {
            foreach (string gamerTag in gamerTags)
            {
                if (tag == gamerTag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a pedestal's live position, which includes its current height. Any index outside
        /// 0 to 3 returns Pedestal1.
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
            }

            return ScreenManager.Pedestal1.Position;
        }

        /// <summary>
        /// Fixed standing spots beside the pedestal X positions set in LoadAssets. Their height is
        /// 0 because the avatar's Y is raised separately as its pedestal moves. Any index outside 0
        /// to 3 returns slot 0.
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
        /// Draws the message box centred on the text's measured width and raised by 20 % of the box
        /// height. It then walks the text one character at a time, drawing each marker character as
        /// a button image and every other character in red, advancing by the width of whatever was
        /// drawn.
        /// </summary>
        private void DrawText(string text, Vector2 position, ref SpriteBatch spriteBatch, ref SpriteFont font)
        {
            string[] letters = new string[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                letters[i] = text.Substring(i, 1);
            }

            Vector2 boxPosition = position;
            boxPosition.X += ((font.MeasureString(text).X - ScreenManager.MessageBox.Width) / 2);

            spriteBatch.Draw(ScreenManager.MessageBox, boxPosition - new Vector2(0, ScreenManager.MessageBox.Height * 0.2f), Color.White);

            foreach (string letter in letters)
            {
                switch (letter)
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
                        spriteBatch.DrawString(font, letter, position, Color.Red);
                        position.X += font.MeasureString(letter).X;
                        break;
                }
            }
        }

        /// <summary>
        /// Splits the number into decimal digits. Each digit indexes the matching model in
        /// ScreenManager.Numbers, and the digits are drawn 5 pre-scale units apart (0.3 world units
        /// at 0.06). For example, 12 draws the 1 and then the 2.
        /// </summary>
        private void DrawScore(int num, Vector3 position)
        {
            try
            {
                int[] numbers = new int[num.ToString().Length];
                for (int i = 0; i < num.ToString().Length; i++)
                {
                    numbers[i] = int.Parse(num.ToString().Substring(i, 1));
                    Matrix[] transforms = new Matrix[ScreenManager.Numbers[numbers[i]].Bones.Count];
                    ScreenManager.Numbers[numbers[i]].CopyAbsoluteBoneTransformsTo(transforms);
                    DrawModel(transforms, ScreenManager.Numbers[numbers[i]], Vector3.Zero, position, 0.06f);
                    position.X += 5;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Plays one of four cues chosen by the sound type the D-pad last selected. Any other sound
        /// type plays nothing.
        /// </summary>
        void PlayCorrect()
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

        void PlayInCorrect()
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

        #endregion
    }
}
