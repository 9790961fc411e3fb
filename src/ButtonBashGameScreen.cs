using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework.Media;

using Microsoft.Xna.Framework.Audio;

namespace AvaBash
{
    /// <summary>
    /// Screen for one race round. The pedestals, scenery models, music, fonts and score table all
    /// belong to ScreenManager, so this screen moves and reads shared objects rather than owning
    /// them.
    /// </summary>
    class ButtonBashGameScreen : GameScreen
    {
        /// <summary>
        /// Chosen by the caller and fixed for the round. It picks which input rule
        /// HandlePlayerInput applies and whether computer speeds get the WAGGLEADJUST boost, and it
        /// is passed to ScoringExplainScreen.
        /// </summary>
        public enum GameType
        {
            PressA = 0,
            AlternateAB = 1,
            Waggle = 2,
            QuickFinger = 3,
            SimonSaid = 4,
            Relaxed = 5,
            GoldRush = 6,
            RareCoins = 7,
            UpnDown = 8

        }
        /// <summary>
        /// The constructor always overwrites this default with the caller's game type.
        /// </summary>
        GameType currentGameType = GameType.AlternateAB;
        /// <summary>
        /// Created lazily in LoadContent and emptied in UnloadContent. The fonts, button textures
        /// and CPU pictures all come from it, so none of them may be used after unloading.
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
        /// Taken from the viewport in LoadAssets. It feeds the projection matrix and is passed to
        /// every avatar Update.
        /// </summary>
        float aspectRatio;

        Texture2D aTex;
        Texture2D bTex;
        Texture2D xTex;
        Texture2D yTex;

        Random random = new Random();

        List<Model> particleModels = new List<Model>();
        Particles3D particles = new Particles3D();

        Camera3D currentCamera = new Camera3D();
        Camera3D targetCamera = new Camera3D();
        Camera3D mainCamera = new Camera3D();

        Vector3 cameraDirection = Vector3.Zero;
        Vector3 cameraRotation = Vector3.Zero;

        /// <summary>
        /// Starts running only after a win, once the fanfare cue has stopped. Update advances it on
        /// every active frame and Draw draws it on every frame.
        /// </summary>
        AnimatedModels tickerTape = new AnimatedModels(275);

        /// <summary>
        /// Rebuilt once when a win is first seen, then sorted and given places. GetPosition looks
        /// places up here, so it stays empty until placingDone turns true.
        /// </summary>
        List<PlayerScore> playerScores = new List<PlayerScore>();
        /// <summary>
        /// Private copy of the participating gamertags. Its order, not the order of
        /// Gamer.SignedInGamers, decides which pedestal each human gets in Update.
        /// </summary>
        List<String> gamerTags = new List<String>();
        /// <summary>
        /// Computer opponents. They take pedestal indexes after the last gamertag, in list order.
        /// </summary>
        List<AvatarDude> aiPlayers = new List<AvatarDude>();

        /// <summary>
        /// Height added to a pedestal for each accepted human input. Pedestals start at Y
        /// -2.5133057 and win at 2.0, a rise of 4.5133057; 90 steps reach only 1.9866943, so the
        /// 91st step wins.
        /// </summary>
        private const float PEDESTALMOVE = 0.05f;
        /// <summary>
        /// Winning height. MovePedestal only raises a pedestal while it is below this value, and
        /// IsWinner fires as soon as any pedestal reaches it.
        /// </summary>
        float finalY = 2.0f;

        /// <summary>
        /// Seconds of countdown before computer players may move. Draw shows the whole seconds
        /// remaining, replacing 0 with GO!.
        /// </summary>
        const float STARTOFGAMEPAUSE = 5.0f;

        /// <summary>
        /// random.Next excludes its upper bound, so the base speed is 80 to 99, divided by 1000 to
        /// give 0.080 to 0.099.
        /// </summary>
        const int AISPEEDMIN = 80;
        const int AISPEEDMAX = 100;

        /// <summary>
        /// Added to NextDouble, which lies in [0, 1), so the random multiplier on computer speed
        /// lies in [1.1, 2.1).
        /// </summary>
        const float SPEEDFUDGEFACTOR = 1.1f;
        /// <summary>
        /// Extra multiplier for computer speed in Waggle rounds only. For example, a base of 0.09
        /// with a multiplier of 1.5 gives 0.135, and 0.23625 in Waggle.
        /// </summary>
        const float WAGGLEADJUST = 1.75f;

        /// <summary>
        /// Seconds counted after the fanfare stops. After this wait the continue prompt is drawn
        /// and the GOTONEXTBUTTON press is accepted.
        /// </summary>
        const float WAITAFTERAPPLAUSE = 5.0f;

        Vector3 scorePos = Vector3.Zero;
        RuleOfThirds thirds;

        /// <summary>
        /// Number of computer players to create. Together with the humans it must not exceed the
        /// four entries of playerStartPositions.
        /// </summary>
        int numAI = 0;

        /// <summary>
        /// Four start spots that mirror each other across X and Z. Humans fill them in sign-in
        /// order, and computer players fill the slots that follow.
        /// </summary>
        Vector3[] playerStartPositions;

        SpriteBatch spriteBatch;

        /// <summary>
        /// Wraps the base screen's IsActive. Update uses it to pause the cues while another screen
        /// is on top and to resume them afterwards.
        /// </summary>
        bool IsActive
        {
            get { return base.IsActive; }
        }

        /// <summary>
        /// While false, avatars are snapped onto their pedestal spots each frame. It turns true
        /// once index 3 is reached, when there are no computer players, or after the first frame
        /// with fewer than three gamertags.
        /// </summary>
        bool positionsSet = false;
        /// <summary>
        /// Keeps avatar creation to a single pass if LoadContent runs again on the same screen
        /// instance.
        /// </summary>
        bool avatarsLoaded = false;
        /// <summary>
        /// Set when places have been computed. It keeps the ranking from being rebuilt every frame,
        /// since IsWinner stays true once a pedestal has reached finalY.
        /// </summary>
        bool placingDone = false;

        const Buttons GOTONEXTBUTTON = Buttons.A;

        /// <summary>
        /// Fanfare and applause are fetched in LoadContent and countDown in LoadAssets. Update
        /// calls Play only while a cue reports IsPrepared, so each cue starts at most once.
        /// </summary>
        Cue fanfare;
        Cue applause;
        Cue countDown;

        /// <summary>
        /// Accumulates frame time only while it is below STARTOFGAMEPAUSE, so it stops just at or
        /// above 5 seconds.
        /// </summary>
        float startOfGamePauseElapsed = 0.0f;
        /// <summary>
        /// Counts up only after the fanfare has stopped following a win, and gates the continue
        /// prompt and the return to the menu.
        /// </summary>
        float elapsedAfterApplause = 0.0f;

        /// <summary>
        /// Copies the tags into a new list, so adding or removing entries in the caller's list
        /// later does not change who takes part.
        /// </summary>
        public ButtonBashGameScreen(List<String> gamerTags, int numAI, GameType newGameType)
        {
            this.gamerTags = new List<string>();
            foreach (String s in gamerTags)
            {
                this.gamerTags.Add(s);
            }
            this.numAI = numAI;
            this.currentGameType = newGameType;

            // The X values mirror at plus or minus 9.033579 and the Z values at plus or minus
            // 7.27806, giving the four corners of a rectangle around the origin.
            playerStartPositions = new Vector3[4];
            playerStartPositions[0] = new Vector3(-9.033579f, 0.0f, -7.27806f);
            playerStartPositions[1] = new Vector3(9.033579f, 0.0f, -7.27806f);
            playerStartPositions[2] = new Vector3(-9.033579f, 0.0f, 7.27806f);
            playerStartPositions[3] = new Vector3(9.033579f, 0.0f, 7.27806f);
  
            // Three seconds to fade in and 1.25 seconds to fade out. Draw uses TransitionPosition
            // to apply the fade.
            TransitionOnTime = TimeSpan.FromSeconds(3.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.25);
        }

        /// <summary>
        /// Loads the fonts and the ticker tape first, then LoadAssets, which sets the camera, the
        /// countdown cue and the pedestal heights, and then fetches the result cues and may switch
        /// the music. Avatars for the humans and the computer players are built only the first time
        /// through.
        /// </summary>
        public override void LoadContent()
        {

            spriteBatch = ScreenManager.SpriteBatch;

            // Reuses an existing manager so a repeated load does not create a second one.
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

            LoadAssets();

            // Each cue is fetched once per load. Update starts the fanfare on the first winning
            // frames and the applause once the fanfare has stopped.
            fanfare = ScreenManager.SoundBank.GetCue("fanfare");
            applause = ScreenManager.SoundBank.GetCue("applause");

            // Switches to the in-game music only when the menu theme named here is the active
            // song; any other song keeps playing.
            if (MediaPlayer.Queue.ActiveSong != null)
                if (MediaPlayer.Queue.ActiveSong.Name == "Assets\\Audio\\Wavs\\Happy Boy Theme")
                {
                    MediaPlayer.Play(ScreenManager.InGameMusic);
                }

            // Guarded so that a repeated LoadContent does not add duplicate avatars or computer
            // players.
            if (!avatarsLoaded)
            {
                // Starts at 1 and is used as playerCount - 1, so the first human takes slot 0.
                // After the loop it equals the human count plus one, which the computer loop
                // relies on.
                int playerCount = 1;
                // Start slots follow the order of SignedInGamers, while pedestals in Update follow
                // gamertag order, so the two orders may differ.
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (IsTakingPart(gamer.Gamertag))
                    {
                        // Load the player assets. 
                        AvatarDude player;
                        // Uses the profile avatar when one is available, and falls back to a
                        // random avatar so every participant still gets a body.
                        if (gamer.Avatar.IsValid)
                        {
                            player = new AvatarDude(gamer.Gamertag, playerStartPositions[playerCount - 1], new AvatarDescription(gamer.Avatar.Description));
                            
                        }
                        else
                        {
                            player = new AvatarDude(gamer.Gamertag, playerStartPositions[playerCount - 1], AvatarDescription.CreateRandom());
                        }

                        // The gamer picture is stored on the avatar together with the name.
                        player.GamerPic = gamer.GetProfile().GamerPicture;

                        // Slot 0 holds the walk animation and slot 1 the run animation. Each
                        // avatar gets its own players built from ScreenManager's shared keyframes,
                        // so playback position is not shared.
                        player.CustomAnimations[0] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(ScreenManager.WalkAnimation.Name, ScreenManager.WalkAnimation.Length, ScreenManager.WalkAnimation.Keyframes);
                        player.CustomAnimations[1] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(ScreenManager.RunAnimation.Name, ScreenManager.RunAnimation.Length, ScreenManager.RunAnimation.Keyframes);

                        // Casts each index to AvatarAnimationPreset, so the idle slots hold the
                        // first IdleAnimations.Length presets in enum order.
                        for (int i = 0; i < player.IdleAnimations.Length; i++)
                        {
                            player.IdleAnimations[i] = new AvatarAnimation((AvatarAnimationPreset)i);
                        }

                        // Turn the model to face backwards.
                        player.Rotation = new Vector3(0, 3, 0);

                        player.PlayRandomIdle();
                        // The avatar is attached to the gamer object. Update, HandlePlayerInput
                        // and Draw all recover it with an as cast and skip the gamer when it is
                        // missing.
                        gamer.Tag = player;

                        playerCount++;
                    }
                }

                // Copies the shared name lists so that names can be removed once picked. Each list
                // must hold at least as many names as there are computer avatars of that body
                // type, because random.Next on an empty list returns 0 and indexing the list then
                // throws.
                List<String> malenames = new List<string>();
                foreach (String name in ScreenManager.MaleNames)
                {
                    malenames.Add(name);
                }

                List<String> femalenames = new List<string>();
                foreach (String name in ScreenManager.FemaleNames)
                {
                    femalenames.Add(name);
                }

                for (int i = 0; i < numAI; i++)
                {
                    AvatarDescription playerDesc = AvatarDescription.CreateRandom();

                    String playerName = "";

                    // The name comes from the list that matches the random body type, and removing
                    // it keeps computer names distinct within the round.
                    if (playerDesc.BodyType == AvatarBodyType.Male)
                    {
                        int randName = random.Next(malenames.Count);
                        playerName = malenames[randName];
                        malenames.RemoveAt(randName);
                    }
                    if (playerDesc.BodyType == AvatarBodyType.Female)
                    {
                        int randName = random.Next(femalenames.Count);
                        playerName = femalenames[randName];
                        femalenames.RemoveAt(randName);
                    }

                    AvatarDude player;
                    // Computer slots follow the humans. For example, with two humans playerCount
                    // is 3, so computer 0 takes slot 2 and computer 1 takes slot 3.
                    player = new AvatarDude(playerName, playerStartPositions[playerCount + i - 1], playerDesc, true);
                    // Computer i uses the picture asset numbered i + 1, so the first computer uses
                    // CPU1.
                    player.GamerPic = content.Load<Texture2D>("Assets\\other\\CPU"+(i+1));

                    // Speed scales the per-update pedestal rise in UpdateAI. A speed of 0.1 moves
                    // 0.005 per update, about 903 updates to the win, or roughly 15 seconds at 60
                    // updates a second.
                    if (currentGameType == GameType.Waggle)
                    {
                        player.Speed = (random.Next(AISPEEDMIN, AISPEEDMAX) / 1000.0f) * (((float)random.NextDouble() + SPEEDFUDGEFACTOR)) * WAGGLEADJUST;
                    }
                    else
                    {
                        player.Speed = (random.Next(AISPEEDMIN, AISPEEDMAX) / 1000.0f) * (((float)random.NextDouble() + SPEEDFUDGEFACTOR));
                    }

                    player.CustomAnimations[0] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(ScreenManager.WalkAnimation.Name, ScreenManager.WalkAnimation.Length, ScreenManager.WalkAnimation.Keyframes);
                    player.CustomAnimations[1] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(ScreenManager.RunAnimation.Name, ScreenManager.RunAnimation.Length, ScreenManager.RunAnimation.Keyframes);

                    for (int j = 0; j < player.IdleAnimations.Length; j++)
                    {
                        player.IdleAnimations[j] = new AvatarAnimation((AvatarAnimationPreset)j);
                    }

                    // Turn the model to face backwards.
                    player.Rotation = new Vector3(0, 3, 0);

                    player.PlayRandomIdle();
                    aiPlayers.Add(player);

                }
                // Marks the avatars as built so a later LoadContent skips the whole block above.
                avatarsLoaded = true;
            }

            // Once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Stops the applause, restores the theme music when nothing is queued or the chase track
        /// is playing, and releases every asset loaded through this screen's content manager.
        /// </summary>
        public override void UnloadContent()
        {
            if (applause.IsPlaying)
            {
                applause.Stop(AudioStopOptions.Immediate);
            }
            
            if (MediaPlayer.Queue.ActiveSong == null)
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }
            else if (MediaPlayer.Queue.ActiveSong.Name == "Assets\\Audio\\Wavs\\TheChase")
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }

            content.Unload();
        }

        #region "Update Screen"

		/// <summary>
		/// Shows the scoring explanation once, and pauses or resumes the cues as this screen loses
		/// or regains focus. After the explanation it handles the win, places and moves the humans,
		/// updates the computer players and runs the countdown timer.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		
            // ScoringActive is set straight after the screen is added, so the explanation is
            // queued only once. The race logic below waits until ScoringExplained turns true.
            if (!ScreenManager.ScoringExplained && !ScreenManager.ScoringActive)
            {
                ScreenManager.AddScreen(new ScoringExplainScreen(currentGameType), null);
                ScreenManager.ScoringActive = true;
            }

            // While a pause menu or the explanation covers this screen, any playing cue is paused
            // rather than stopped, so it can resume where it left off.
            if (!this.IsActive)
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

            // All race logic runs only while the screen has focus and the scoring has been
            // explained, so the countdown timer and the pedestals freeze otherwise.
            if (this.IsActive && ScreenManager.ScoringExplained)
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

                // A win is checked before movement, so on the frame a pedestal first reaches
                // finalY the places are computed from the heights at that moment.
                if (IsWinner())
                {
                    // The pedestal index follows gamertag order and advances for every tag, even
                    // one whose gamer is no longer signed in, so it matches the index Update uses
                    // to move pedestals.
                    int thisPlayerCount = 0;
                    if (!placingDone)
                    {
                        playerScores = new List<PlayerScore>();
                        foreach (String tag in gamerTags)
                        {
                            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                            {
                                if (tag == gamer.Gamertag)
                                {
                                    if (IsTakingPart(gamer.Gamertag))
                                    {
                                        // The score is the pedestal's current height, so a taller
                                        // pedestal means a further position in the race.
                                        playerScores.Add(new PlayerScore(gamer.Gamertag, PlayerScore.PlayerTypes.Player, GetPedestalPosition(thisPlayerCount).Y));
                                    }
                                }
                            }
                            thisPlayerCount++;
                        }

                        // Computer scores are read from the pedestals after the humans, in
                        // aiPlayers order, mirroring the indexes UpdateAI moves.
                        for (int i = 0; i < aiPlayers.Count; i++)
                        {
                            // store the score.
                            playerScores.Add(new PlayerScore(aiPlayers[i].GamerTag, PlayerScore.PlayerTypes.AI, GetPedestalPosition(thisPlayerCount).Y));
                            thisPlayerCount++;
                        }

                        // Sorting relies on PlayerScore's own ordering. The place loop gives place
                        // 1 to whichever entry comes first.
                        playerScores.Sort();

                        Int32 currentPlace = 1;
                        // Seeds the tie check with the first sorted entry, so that entry and every
                        // entry with an equal height take place 1.
                        float playerHeight = playerScores[0].Score;

                        // Equal scores share a place. currentPlace only moves forward when a score
                        // differs from the one before it. Example: heights 2.0, 2.0, 1.5 give
                        // places 1, 1, 2.
                        foreach (PlayerScore player in playerScores)
                        {
                            // Store information about the players winning position
                            // based on their score - if it's the same as the player before
                            // then they are both winners.
                            if (player.Score != playerHeight)
                            {
                                playerHeight = player.Score;
                                currentPlace++;
                            }

                            // A fresh copy goes to the shared table with a single place count set,
                            // while the local entry keeps CurrentPlace for GetPosition.
                            PlayerScore thisPlayer = new PlayerScore(player.Player, player.PlayerType, player.Score);
                            switch (currentPlace)
                            {
                                case 1:
                                    thisPlayer.FirstPlaces = 1;
                                    break;
                                case 2:
                                    thisPlayer.SecondPlaces = 1;
                                    break;
                                case 3:
                                    thisPlayer.ThirdPlaces = 1;
                                    break;
                                case 4:
                                    thisPlayer.FourthPlaces = 1;
                                    break;
                                // Places beyond 4 add no place count, although CurrentPlace is
                                // still recorded.
                                default:
                                    break;
                            }
                            thisPlayer.CurrentPlace = currentPlace;
                            player.CurrentPlace = currentPlace;
                            ScreenManager.PlayerScores.AddScore(thisPlayer);
                        }

                        // Stops the ranking from running again on later frames of the same win.
                        placingDone = true;
                    }

                    // Order after a win: the fanfare plays first, then the applause starts, the
                    // ticker tape runs and the continue wait starts counting.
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

                // The ticker tape is advanced every active frame; its IsRunning flag decides
                // whether anything happens.
                tickerTape.Update(gameTime);

                // Pedestal index by gamertag order. It advances for every tag, even ones not found
                // among the signed-in gamers.
                int currentPlayer = 0;

                foreach (String tag in gamerTags)
                {
                    foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                    {
                        if (tag == gamer.Gamertag)
                        {
                            if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                            {
                                AvatarDude player = gamer.Tag as AvatarDude;

                                // Places the avatar on its pedestal spot at Y 0 with the first
                                // idle animation, then makes a single movement call with a fixed
                                // input vector.
                                if (!positionsSet)
                                {
                                    player.CurrentType = AnimationType.Idle1;
                                    player.Position = GetPedestal(currentPlayer);
                                    player.UpdateAvatarMovement(gameTime, new Vector2(0, -0.51f));

                                    // Index 3 is the last pedestal, so reaching it means every
                                    // spot has been assigned.
                                    if (currentPlayer >= 3)
                                    {
                                        positionsSet = true;
                                    }
                                }

                                // MoveThisUpdate is a flag, so several qualifying inputs between
                                // two updates still give a single step.
                                if (player.MoveThisUpdate)
                                {
                                    if (!IsWinner())
                                    {
                                        // The avatar rises only if its pedestal did, so the two
                                        // stay level. Once the pedestal reaches finalY,
                                        // MovePedestal returns false and both stop.
                                        if (MovePedestal(currentPlayer, PEDESTALMOVE))
                                        {
                                            player.Position.Y += PEDESTALMOVE;
                                        }
                                    }
                                    player.MoveThisUpdate = false;
                                }

                                // A reaction is chosen only after the current animation has ended,
                                // and clearing EndOfAnimation below keeps it from being replaced
                                // every frame.
                                if (IsWinner() && placingDone && player.EndOfAnimation)
                                {
                                    // Determine winner and loser states.
                                    if (GetPosition(player.GamerTag) > 1)
                                    {
                                        //tell the loser they lost and give some words of encouragement whilst the ticker tape is rolling
                                        switch (random.Next(3))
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
                                        //tell the winner(s) they won!
                                        switch (random.Next(3))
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
                                    // Set it to false so we don't play one of these every update and don't
                                    // interrupt an animation that's already playing.
                                    player.EndOfAnimation = false;
                                }

                                // A zero movement vector keeps the avatar standing where it is;
                                // the vertical change comes only from the pedestal step above.
                                player.UpdateAvatarMovement(gameTime, new Vector2(0, 0));
                                player.Update(gameTime, currentCamera, aspectRatio, true);
                                // Stores the avatar back on the gamer, the same object this update
                                // changed.
                                gamer.Tag = player;
                            }
                        }
                    }
                    currentPlayer++;
                }

                // currentPlayer now equals the number of gamertags, so the first computer player
                // uses the pedestal after the last human.
                UpdateAI(gameTime, currentPlayer);
                // Runs after UpdateAI, so on the first frame the computer avatars are still
                // snapped to their spots before positionsSet is forced on.
                if (currentPlayer < 3)
                {
                    currentPlayer = 3;
                    positionsSet = true;
                }

                // Plays the countdown cue once, and advances the timer until it reaches
                // STARTOFGAMEPAUSE; Draw and UpdateAI both read it.
                if (startOfGamePauseElapsed < STARTOFGAMEPAUSE)
                {
                    if (countDown.IsPrepared)
                    {
                        countDown.Play();
                    }
                    startOfGamePauseElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// True once any of the four pedestals is at or above finalY. It stays true for the rest of
        /// the round, since only LoadAssets lowers the pedestals again.
        /// </summary>
        private bool IsWinner()
        {
            if (ScreenManager.Pedestal1.Position.Y >= finalY || ScreenManager.Pedestal2.Position.Y >= finalY || ScreenManager.Pedestal3.Position.Y >= finalY || ScreenManager.Pedestal4.Position.Y >= finalY)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps index 0 to 3 onto the four shared pedestals and raises the chosen one by
        /// moveAmount. Rotation grows by the same amount, so the pedestal turns as it climbs.
        /// Returns true only when it moved; an index above 3, or a pedestal already at finalY,
        /// returns false.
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
                    break;
                case 1:
                    if (ScreenManager.Pedestal2.Position.Y < finalY)
                    {
                        ScreenManager.Pedestal2.Position.Y += moveAmount;
                        ScreenManager.Pedestal2.Rotation += moveAmount;
                        return true;
                    }
                    break;
                case 2:
                    if (ScreenManager.Pedestal3.Position.Y < finalY)
                    {
                        ScreenManager.Pedestal3.Position.Y += moveAmount;
                        ScreenManager.Pedestal3.Rotation += moveAmount;
                        return true;
                    }
                    break;
                case 3:
                    if (ScreenManager.Pedestal4.Position.Y < finalY)
                    {
                        ScreenManager.Pedestal4.Position.Y += moveAmount;
                        ScreenManager.Pedestal4.Rotation += moveAmount;
                        return true;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Linear search for the tag's place. It returns 3 when the tag is not found, which is the
        /// case before places are computed.
        /// </summary>
        private Int32 GetPosition(string gamerTag)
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
        /// Joins the player names in list order with no separator; for example, tags "x" and "y"
        /// give "xy".
        /// </summary>
        private string GetScoreKey(List<PlayerScore> scores)
        {
            string key = "";
            foreach (PlayerScore s in scores)
            {
                key += s.Player;
            }
            return key;
        }

        /// <summary>
        /// Moves and animates computer players starting at pedestal index currentPlayer. Movement
        /// starts only after the countdown, and a reaction is chosen only once placingDone is true
        /// and the player is in an idle type.
        /// </summary>
        private void UpdateAI(GameTime gameTime, int currentPlayer)
        {
            // With no computer players the human loop alone decides placement, so snapping is
            // ended here.
            if (aiPlayers.Count == 0)
            {
                positionsSet = true;
            }

            for (int i = 0; i < aiPlayers.Count; i++)  
            {
                if (!positionsSet)
                {
                    aiPlayers[i].CurrentType = AnimationType.Idle1;
                    // Each computer avatar is snapped to the next pedestal spot, because
                    // currentPlayer is incremented at the end of each pass.
                    aiPlayers[i].Position = GetPedestal(currentPlayer);
                    aiPlayers[i].UpdateAvatarMovement(gameTime, new Vector2(0, -0.51f));
                    if (currentPlayer >= 3)
                    {
                        positionsSet = true;
                    }
                }

                // Computer players start only after the countdown timer has passed
                // STARTOFGAMEPAUSE and the countdown cue has stopped, while humans wait only for
                // the cue.
                if (startOfGamePauseElapsed > STARTOFGAMEPAUSE && countDown.IsStopped)
                {
                    if (!IsWinner())
                    {
                        // The step is PEDESTALMOVE scaled by the player's speed. For example, a
                        // speed of 0.15 gives 0.0075 per update, and the avatar rises only if its
                        // pedestal did.
                        if (MovePedestal(currentPlayer, PEDESTALMOVE * aiPlayers[i].Speed))
                        {
                            aiPlayers[i].Position.Y += PEDESTALMOVE * aiPlayers[i].Speed;
                        }
                    }
                    else if (aiPlayers[i].CurrentType <= AnimationType.Idle5 && placingDone)
                    {
                        if (GetPosition(aiPlayers[i].GamerTag) > 1)
                        {
                            //tell the loser they lost and give some words of encouragement whilst the ticker tape is rolling

                            switch (random.Next(3))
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
                            //tell the winner(s) they won!
                            switch (random.Next(3))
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

                        // Set it to false so we don't play one of these every update and don't
                        // interrupt an animation that's already playing.
                        aiPlayers[i].EndOfAnimation = false;
                    }

                    

                }


                aiPlayers[i].UpdateAvatarMovement(gameTime, new Vector2(0, 0));
                aiPlayers[i].Update(gameTime, currentCamera, aspectRatio, false);
                // Advances the pedestal index so each computer player has its own pedestal.
                currentPlayer++;
            }
        }

#endregion

        #region "Handle Input"

        /// <summary>
        /// Leaving for the menu is allowed only after the applause wait. Any controller can do this
        /// here, and the rest of the input is then skipped, so the menu is loaded once.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // A null input state throws at once, before any screen is added.
            if (input == null)
                throw new ArgumentNullException("input");

            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                PlayerIndex playerIndex;
                // A null controlling player lets any controller press the button; the early return
                // skips the pause check and player handling for that frame.
                if (input.IsNewButtonPress(GOTONEXTBUTTON, null, out playerIndex))
                {
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MenuScreen());
                    return;
                }
            }

            if (input.IsPauseGame(null))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), null);
                return;
            }

            // Handles each participating gamer separately and only once the countdown cue reports
            // stopped, so presses during the countdown do not move pedestals.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && countDown.IsStopped)
                {
                    HandlePlayerInput(input, gamer.PlayerIndex, gamer, gameTime);
                }
            }
        }

        /// <summary>
        /// Reads one gamer's pad and converts a qualifying action into MoveThisUpdate on that
        /// gamer's avatar for Update to consume. Returns false when it opens the pause menu or the
        /// gamer has no avatar, and true otherwise.
        /// </summary>
        private bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, SignedInGamer gamer, GameTime gameTime)
        {
            // look up inputs for the active player profile
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                // Passing playerIndex gives control of the pause menu to the gamer who paused.
                ScreenManager.AddScreen(new PauseMenuScreen(), playerIndex);
                return false;
            }

            // Gamers without an avatar in Tag are skipped, since every movement flag below is
            // written on the avatar.
            AvatarDude dude = gamer.Tag as AvatarDude;
            if (dude == null)
            {
                return false;
            }
            // The left stick is read once here and reused by the Waggle rule below.
            Vector2 leftThumb = input.CurrentGamePadStates[(int)playerIndex].ThumbSticks.Left;
            scorePos.X += leftThumb.X;
            scorePos.Y += leftThumb.Y;

            PlayerIndex player;
                    if (input.IsNewButtonPress(Buttons.A, playerIndex, out player))
                    {
                        
                    }

                    if (input.IsNewButtonPress(Buttons.B, playerIndex, out player))
                    {
                    }

                    if (input.IsNewButtonPress(Buttons.X, playerIndex, out player))
                    {
                    }

                    if (input.IsNewButtonPress(Buttons.Y, playerIndex, out player))
                    {
                    }

            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                if (input.IsNewButtonPress(GOTONEXTBUTTON, playerIndex, out player))
                {
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MenuScreen());
                }
            }

                    // PressA: every new press of A asks for one step.
                    if (currentGameType == GameType.PressA)
                    {
                        if (input.IsNewButtonPress(Buttons.A, playerIndex, out player))
                        {
                            dude.MoveThisUpdate = true;
                        }
                    }
                    
                    // AlternateAB: a press counts only if it differs from the last counted button,
                    // and either button may start. For example, A, A, B counts the first A and the
                    // B. Pressing both in one frame still gives one step, because MoveThisUpdate
                    // is a flag.
                    if (currentGameType == GameType.AlternateAB)
                    {
                        if (dude.LastButton == null || dude.LastButton == Buttons.B)
                        {
                            if (input.IsNewButtonPress(Buttons.A, playerIndex, out player))
                            {
                                dude.MoveThisUpdate = true;
                                dude.LastButton = Buttons.A;
                            }
                        }

                        if (dude.LastButton == null || dude.LastButton == Buttons.A)
                        {
                            if (input.IsNewButtonPress(Buttons.B, playerIndex, out player))
                            {
                                dude.MoveThisUpdate = true;
                                dude.LastButton = Buttons.B;
                            }
                        }
                    }

                    // Waggle: the stick must cross 0.5 to the right first, then -0.5 to the left,
                    // and so on. Each crossing in the expected direction counts once, so holding
                    // the stick to one side does not repeat.
                    if (currentGameType == GameType.Waggle)
                    {
                        if ((dude.LastStickMovement == LastStickDirection.None || dude.LastStickMovement == LastStickDirection.Left) && leftThumb.X >= 0.5f)
                        {
                            dude.MoveThisUpdate = true;
                            dude.LastStickMovement = LastStickDirection.Right;
                        }
                        else if (dude.LastStickMovement == LastStickDirection.Right && leftThumb.X <= -0.5f)
                        {
                            dude.MoveThisUpdate = true;
                            dude.LastStickMovement = LastStickDirection.Left;
                        }
                    }

            return true;
            
            
        }

        private void ReadPlayerInputs(AvatarDude player, PlayerIndex playerIndex)
        {
            GamePad.GetState(playerIndex);
            Keyboard.GetState(playerIndex);

        }

        #endregion

        #region "Drawing"

        /// <summary>
        /// Clears the target, draws the shared 3D park, the pedestals, the ticker tape and the
        /// avatars with their place numbers, then the 2D countdown and prompt in one sprite batch,
        /// and fades the frame while transitioning.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);

            DrawModel(ScreenManager.Floor);
            DrawModel(ScreenManager.BackGround);
            
            // The pedestals are drawn from the same shared objects that MovePedestal raises, so
            // their height on screen tracks the race.
            DrawModel(ScreenManager.Pedestal1);
            DrawModel(ScreenManager.Pedestal2);
            DrawModel(ScreenManager.Pedestal3);
            DrawModel(ScreenManager.Pedestal4);

            tickerTape.Draw(gameTime, ScreenManager.View, ScreenManager.Projection);

            foreach (Object3D fence in ScreenManager.FencePanels)
            {
                DrawModel(fence);
            }

            DrawModel(ScreenManager.Swings);
            DrawModel(ScreenManager.Roundabout);
            DrawModel(ScreenManager.RoundAboutShadow);

            foreach (Vector3 position in ScreenManager.BinPositions)
            {
                DrawModel(ScreenManager.Bin, position);
            }

            foreach (Vector3 position in ScreenManager.LampPositions)
            {
                DrawModel(ScreenManager.Lamppost, position);
            }

            // BenchPositions and BenchYRotations are read by the same index, so the rotation list
            // must be at least as long as the position list.
            for (int i = 0; i < ScreenManager.BenchPositions.Count; i++)
            {
                DrawModel(ScreenManager.Bench, ScreenManager.BenchPositions[i], ScreenManager.BenchYRotations[i]);
                DrawModel(ScreenManager.BenchShadow, ScreenManager.BenchPositions[i], ScreenManager.BenchYRotations[i]);
            }

            foreach (Vector3 position in ScreenManager.Tree1Positions)
            {
                DrawModel(ScreenManager.Tree1, position);
            }

            foreach (Vector3 position in ScreenManager.Tree2Positions)
            {
                DrawModel(ScreenManager.Tree2, position);
            }

            foreach (Vector3 position in ScreenManager.Tree3Positions)
            {
                DrawModel(ScreenManager.Tree3, position);
            }

            // Each cluster offset redraws the whole TreeCluster1Positions layout shifted by that
            // offset. A Tree value of 0, 1 or 2 picks the model, and any other value draws Tree1.
            foreach (Vector3 position in ScreenManager.TreeClusters)
            {
                foreach (TreeCluster tree in ScreenManager.TreeCluster1Positions)
                {
                    switch (tree.Tree)
                    {
                        case 0:
                    DrawModel(ScreenManager.Tree1, tree.Position + position);
                    break;
                        case 1:
                    DrawModel(ScreenManager.Tree2, tree.Position + position);
                    break;
                        case 2:
                    DrawModel(ScreenManager.Tree3, tree.Position + position);
                    break;
                        default:
                    DrawModel(ScreenManager.Tree1, tree.Position + position);
                    break;
                    }
                }
            }

            // Humans are drawn in sign-in order from the avatars stored in Tag; place numbers
            // appear only once the fanfare has stopped.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
                    AvatarDude player = gamer.Tag as AvatarDude;
                    player.Draw(gameTime, true);
                    if (fanfare.IsStopped)
                    {
                        DrawScore(GetPosition(player.GamerTag), GetScorePosition(player));
                    }
                }
            }
            DrawAI(gameTime);

            // Begin the sprite batch - draw in 2D on top of the models!
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            // Draw the countdown after intro
            if (startOfGamePauseElapsed < STARTOFGAMEPAUSE)
            {
                // Truncating the remaining time gives the digit. For example, at 0.3 seconds
                // elapsed it shows 4, and from 4.0 seconds until the timer reaches 5 it shows GO!.
                int startNum = (int)(STARTOFGAMEPAUSE - startOfGamePauseElapsed);
                String startString = startNum.ToString();
                if (startString == "0")
                {
                    startString = "GO!";
                }
                // Centres the text in the title-safe area, using its measured width and height.
                spriteBatch.DrawString(calibri70, startString, new Vector2(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.X + (ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Width / 2) - (calibri70.MeasureString(startString).X / 2), ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Y + (ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Height / 2) - (calibri70.MeasureString(startString).Y / 2)), Color.YellowGreen);
            }

            // Draw the "press A to continue" in the middle-ish of the screen at the end of the game round once the applause has finished.
            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                // DrawText draws the # as the small A button icon.
                String toContinue = "Press # to Continue";
                // Centred on the viewport width and placed so its bottom edge sits on the bottom
                // of the title-safe area.
                DrawText(toContinue, new Vector2((ScreenManager.ViewPort.Width / 2) - ((ScreenManager.Font70.MeasureString(toContinue)).X / 2), ScreenManager.ViewPort.TitleSafeArea.Y + (ScreenManager.ViewPort.TitleSafeArea.Height) - (ScreenManager.Font70.MeasureString(toContinue)).Y), ref spriteBatch, ref ScreenManager.Font70);
            }
            
            
            spriteBatch.End();

            // The fade applies only while the screen is not fully on; 255 - TransitionAlpha sets
            // its strength.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }

        }

        #region "Drawing Methods"

        /// <summary>
        /// The world matrix applies the bone transform, then Y, X and Z rotations and the
        /// translation, and scales last. The scale therefore multiplies the position too: with
        /// scale 0.06, a position of 100 lands 6 world units from the origin.
        /// </summary>
        private void DrawModel(Matrix[] transforms, Model model, Vector3 rotation, Vector3 position, float scale)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationY(rotation.Y) * Matrix.CreateRotationX(rotation.X) * Matrix.CreateRotationZ(rotation.Z) * Matrix.CreateTranslation(position) * Matrix.CreateScale(scale);
                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws a shared object with its own scale, Y rotation and position, in that order. The
        /// absolute bone transforms are copied again on every call.
        /// </summary>
        private void DrawModel(Object3D theObject)
        {
            Matrix[] _transforms = new Matrix[theObject.Model.Bones.Count];
            theObject.Model.CopyAbsoluteBoneTransformsTo(_transforms);
            foreach (ModelMesh mesh in theObject.Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = _transforms[mesh.ParentBone.Index] * Matrix.CreateScale(theObject.Scale) * Matrix.CreateRotationY(theObject.Rotation) * Matrix.CreateTranslation(theObject.Position);
                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same as the single-argument version, except the given position replaces the object's
        /// own. This lets one model, such as a bin or tree, be drawn at many spots.
        /// </summary>
        private void DrawModel(Object3D theObject, Vector3 newPosition)
        {
            Matrix[] _transforms = new Matrix[theObject.Model.Bones.Count];
            theObject.Model.CopyAbsoluteBoneTransformsTo(_transforms);
            foreach (ModelMesh mesh in theObject.Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = _transforms[mesh.ParentBone.Index] * Matrix.CreateScale(theObject.Scale) * Matrix.CreateRotationY(theObject.Rotation) * Matrix.CreateTranslation(newPosition);
                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same as the positional version, with an explicit Y rotation in place of the object's
        /// own, so each bench can face its own way.
        /// </summary>
        private void DrawModel(Object3D theObject, Vector3 newPosition, float yRotation)
        {
            Matrix[] _transforms = new Matrix[theObject.Model.Bones.Count];
            theObject.Model.CopyAbsoluteBoneTransformsTo(_transforms);
            foreach (ModelMesh mesh in theObject.Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = _transforms[mesh.ParentBone.Index] * Matrix.CreateScale(theObject.Scale) * Matrix.CreateRotationY(yRotation) * Matrix.CreateTranslation(newPosition);
                    effect.View = ScreenManager.View;
                    effect.Projection = ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        

        #endregion

        #region "Load Content Methods"

        /// <summary>
        /// Sets the aspect ratio, countdown cue and fixed camera, writes the shared View and
        /// Projection, loads the button textures, and drops all four pedestals to the same starting
        /// height. The pedestal reset is what lets a new round start with IsWinner false.
        /// </summary>
        public void LoadAssets()
        {

            aspectRatio = ScreenManager.GraphicsDevice.Viewport.AspectRatio;
            countDown = ScreenManager.SoundBank.GetCue("321go");
            
            // Setup camera
            mainCamera = new Camera3D();
            mainCamera.Name = "Main Camera";
            mainCamera.Target = new Vector3(0.0f, 2.2311985f, 0.0f);
            mainCamera.Position = new Vector3(0.01669476f, 2.498015f, 13.55645f);

            // Both current and target camera point at the same object, so they cannot differ until
            // one is reassigned.
            currentCamera = mainCamera;
            targetCamera = mainCamera;

            ScreenManager.View = Matrix.CreateLookAt(currentCamera.Position, currentCamera.Target, currentCamera.Up);
            // A 45 degree field of view with the near plane at 1 and the far plane at 10000 units.
            ScreenManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 10000.0f);

            aTex = content.Load<Texture2D>("Assets\\buttons\\A");
            bTex = content.Load<Texture2D>("Assets\\buttons\\B");
            xTex = content.Load<Texture2D>("Assets\\buttons\\X");
            yTex = content.Load<Texture2D>("Assets\\buttons\\Y");

            // The pedestals sit on the X axis at -6.5, -2, 2 and 6.5. Index 0 to 3 in MovePedestal
            // and GetPedestalPosition follows this order.
            ScreenManager.Pedestal1.Position = new Vector3(-6.5f, -2.5133057f, 0.0f);
            ScreenManager.Pedestal2.Position = new Vector3(-2.0f, -2.5133057f, 0.0f);
            ScreenManager.Pedestal3.Position = new Vector3(2.0f, -2.5133057f, 0.0f);
            ScreenManager.Pedestal4.Position = new Vector3(6.5f, -2.5133057f, 0.0f);

        }

        #endregion

        /// <summary>
        /// Computer avatars are drawn after the humans, with their place number once the fanfare
        /// has stopped.
        /// </summary>
        private void DrawAI(GameTime gameTime)
        {
            foreach (AvatarDude player in aiPlayers)
            {
                player.Draw(gameTime, false);
                if (fanfare.IsStopped)
                {
                    DrawScore(GetPosition(player.GamerTag), GetScorePosition(player));
                }
            }
        }

        /// <summary>
        /// Returns a point above the avatar, expressed in the pre-scale units DrawModel expects for
        /// 3D digits at scale 0.06. The position is multiplied by Scale / 0.06, and DrawModel's
        /// 0.06 cancels that division. With Scale 1, world Y ends up at avatar Y plus
        /// Description.Height plus 0.3, and X moves left 0.12 for each digit of Cash.
        /// </summary>
        private Vector3 GetScorePosition(AvatarDude dude)
        {
            float scale = 6.0f/100.0f;

            Vector3 position = dude.Position;
            position.Y += dude.Description.Height * dude.Scale;
            position.X *= dude.Scale / scale;
            position.Y *= dude.Scale / scale;
            position.Z *= dude.Scale / scale;

            position.X -= 2*dude.Cash.ToString().Length;
            position.Y += 5;

            return position;
        }

        /// <summary>
        /// Case-sensitive linear search of the copied gamertags; this is the single membership test
        /// used by every method in the screen.
        /// </summary>
        private bool IsTakingPart(string tag)
        {
            foreach (String name in gamerTags)
            {
                if (tag == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the live position of pedestal 0 to 3, so the Y value is the current race height.
        /// Any other index falls back to Pedestal1.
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
        /// Fixed standing spots for avatars at floor height, each close to its pedestal's X. Any
        /// index other than 0 to 3 returns the first spot.
        /// </summary>
        private Vector3 GetPedestal(int playerCount)
        {
            switch(playerCount)
            {
                case 0:

                    return new Vector3(-6.598777f, 0.0f, 0.13429052f);
                    
                case 1:
                    return new Vector3(-2.098777f, 0.0f, 0.13429052f);
                    
                case 2:
                    return new Vector3(2.098777f, 0.0f, 0.13429052f);
                    
                case 3:
                    return new Vector3(6.598777f, 0.0f, 0.13429052f);
                    
                default:
                    return new Vector3(-6.598777f, 0.0f, 0.13429052f);
                    
            }
        }

        /// <summary>
        /// Draws the message box image centred on the text's measured width and raised by 20% of
        /// its own height. It then writes the text one character at a time: #, *, $, ~ and £ become
        /// the A, B, X, Back and Start icons, advancing by the icon's width, and every other
        /// character is drawn in red, advancing by its measured width.
        /// </summary>
        private void DrawText(String text, Vector2 position, ref SpriteBatch spriteBatch, ref SpriteFont font)
        {
            string[] letters = new string[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                letters[i] = text.Substring(i, 1);
            }

            Vector2 messageBoxPosition = position;
            messageBoxPosition.X += (font.MeasureString(text).X - ScreenManager.MessageBox.Width) / 2;
            spriteBatch.Draw(ScreenManager.MessageBox, messageBoxPosition - new Vector2(0,ScreenManager.MessageBox.Height *0.2f), Color.White);

            foreach (String n in letters)
            {
                switch (n)
                {
                    case "#":
                        spriteBatch.Draw(ScreenManager.SmallA, position, Color.White);
                        position.X += ScreenManager.SmallA.Width;
                        continue;
                    case "*":
                        spriteBatch.Draw(ScreenManager.SmallB, position, Color.White);
                        position.X += ScreenManager.SmallB.Width;
                        continue;
                    case "$":
                        spriteBatch.Draw(ScreenManager.SmallX, position, Color.White);
                        position.X += ScreenManager.SmallX.Width;
                        continue;
                    case "~":
                        spriteBatch.Draw(ScreenManager.SmallBack, position, Color.White);
                        position.X += ScreenManager.SmallBack.Width;
                        continue;
                    case "£":
                        spriteBatch.Draw(ScreenManager.SmallStart, position, Color.White);
                        position.X += ScreenManager.SmallStart.Width;
                        continue;
                    default:
                        break;
                }

                spriteBatch.DrawString(font, n, position, Color.Red);
                position.X += font.MeasureString(n).X;
            }
        }

        /// <summary>
        /// Draws each decimal digit of num as the matching 3D model from ScreenManager.Numbers at
        /// scale 0.06, stepping 5 units right per digit, which is 0.3 world units after scaling. If
        /// any step throws, the catch ends the digits for that call and Draw continues.
        /// </summary>
        private void DrawScore(int num, Vector3 position)
        {
            try
            {
                int[] theNums = new int[num.ToString().Length];
                for (int i = 0; i < num.ToString().Length; i++)
                {
                    theNums[i] = int.Parse(num.ToString().Substring(i, 1));

                    Matrix[] transforms = new Matrix[ScreenManager.Numbers[theNums[i]].Bones.Count];
                    ScreenManager.Numbers[theNums[i]].CopyAbsoluteBoneTransformsTo(transforms);
                    DrawModel(transforms, ScreenManager.Numbers[theNums[i]], Vector3.Zero, position, 0.06f);

                    position.X += 5;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

    }
}
