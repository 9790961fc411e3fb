/*
 * Runs a four-button memory race in which human and computer avatars stand on pedestals, and each
 * round's winner rises one step. LoadContent builds the avatars and calls LoadAssets, which places
 * the camera and resets the pedestals. Update then runs a start countdown, generates a random
 * button sequence every few seconds, times the AI answers and raises the winner's pedestal, while
 * HandleInput passes human presses through ProcessButtonPress. Round state lives in
 * currentButtons, attempt and each avatar's AnswerLockedIn, Status and MoveThisUpdate flags. Once
 * a pedestal reaches finalY, places are computed once from pedestal heights, followed by fanfare,
 * applause, ticker tape and a prompt to return to the menu.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using CustomAvatarAnimation;

#endregion

namespace AvaBash
{
    /// <summary>
    /// The screen for the Simon Says minigame
    /// </summary>
    class SimonSaidGameScreen : GameScreen
    {
        #region Screen View

        /// <summary>
        /// One instance is reused for every random choice on this screen: AI names, speeds and
        /// answer times, round buttons and end-of-game animations.
        /// </summary>
        Random random = new Random();

        /// <summary>
        /// Hides the base property with a private one that just returns base.IsActive; Update reads
        /// it to pause cues while another screen has focus and to resume them afterwards.
        /// </summary>
        private new bool IsActive
        {
            get
            {
                return base.IsActive;
            }
        }
        private const float PEDESTALMOVE = 0.05f;
        private const float STARTOFGAMEPAUSE = 5.0f;
        private List<Model> particleModels = new List<Model>();
        Particles3D particles = new Particles3D();
        ContentManager content;

        /// <summary>
        /// currentCamera is handed to every avatar's Update; LoadAssets points all three fields at
        /// the same main camera instance.
        /// </summary>
        Camera3D currentCamera = new Camera3D();
        Camera3D targetCamera = new Camera3D();
        Camera3D mainCamera = new Camera3D();

        #region Player Variables

        private Vector3 cameraDirection = Vector3.Zero;
        private Vector3 cameraRotation = Vector3.Zero;

        SpriteFont calibri70, calibri60, calibri50, calibri28, calibri24, calibri22, calibri10;

        Texture2D aTex, bTex, xTex, yTex;
        /// <summary>
        /// AI speed starts as random.Next(80, 100) / 1000, so 0.080 to 0.099, and is then
        /// multiplied by a factor in [1.1, 2.1); see LoadContent.
        /// </summary>
        private const int AISPEEDMIN = 80;
        private const int AISPEEDMAX = 100;
        /// <summary>
        /// Ticker tape is started once the fanfare ends, updated every active frame and drawn among
        /// the scene models.
        /// </summary>
        AnimatedModels tickerTape = new AnimatedModels(275);

        /// <summary>
        /// Pedestals start at startY and the game ends when any of them reaches finalY; the travel
        /// of |startY| + |finalY| = 4.5133057 is split into GOES equal steps.
        /// </summary>
        float startY = -2.5133057f;
        float finalY = 2f;

        /// <summary>
        /// Filled once when the game ends. Each entry is one human or AI, scored by pedestal height
        /// and given a CurrentPlace, which GetPosition reads for the end animations and placing
        /// numbers.
        /// </summary>
        private List<PlayerScore> playerScores = new List<PlayerScore>();
        /// <summary>
        /// Gamertags of the humans in this game, in pedestal order: the index of a tag here is the
        /// pedestal its avatar uses, and AI players take the pedestals after the last tag.
        /// </summary>
        private List<string> gamerTags = new List<string>();
        Vector3 scorePos = Vector3.Zero;
        /// <summary>
        /// Computer players are created in LoadContent and updated, answered and drawn apart from
        /// humans, whose avatars are kept in each SignedInGamer's Tag.
        /// </summary>
        private List<AvatarDude> aiPlayers = new List<AvatarDude>();
        int numAI;

        /// <summary>
        /// Four corner positions, used only when avatars are constructed; Update and UpdateAI then
        /// move each avatar onto its pedestal top from GetPedestal.
        /// </summary>
        Vector3[] playerStartPositions;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Number of pedestal steps from startY to finalY, and so the number of rounds a player
        /// must win.
        /// </summary>
        const int GOES = 7;

        float aspectRatio;

        /// <summary>
        /// positionsSet ends the one-time placement of avatars on pedestals. avatarsLoaded stops
        /// LoadContent from building avatars twice. placingDone stops the end-of-game places from
        /// being computed and added to the screen manager more than once.
        /// </summary>
        private bool positionsSet = false;
        private bool avatarsLoaded = false;
        private bool placingDone = false;

        /// <summary>
        /// fanfare, applause and countDown are fetched in LoadContent and LoadAssets. suspense is
        /// fetched anew at the start of each round, so it is null until the first round begins and
        /// is read only after a check of attempt.
        /// </summary>
        private Cue fanfare, applause, countDown, suspense;
        /// <summary>
        /// Seconds of the opening countdown elapsed; round logic waits until it passes
        /// STARTOFGAMEPAUSE.
        /// </summary>
        private float startOfGamePauseElapsed = 0.0f;
        #endregion Player Variables

        #region Simon Says

        /// <summary>
        /// Sequence the players must press this round: NUMBEROFBUTTONS entries drawn from A, B, X,
        /// Y and both shoulder buttons, with repeats allowed.
        /// </summary>
        private List<Buttons> currentButtons = new List<Buttons>();
        /// <summary>
        /// True while a round is open for answers. It is set when a sequence is generated and
        /// cleared by the first correct answer or once everyone has locked in.
        /// </summary>
        private bool attempt = false;
        /// <summary>
        /// TIMEBETWEENATTEMPTS seconds of closed time separate one round from the next;
        /// elapsedSinceLastAttempt counts them only while attempt is false.
        /// </summary>
        private const float TIMEBETWEENATTEMPTS = 3.0f;
        private float elapsedSinceLastAttempt = 0;
        /// <summary>
        /// Multiplier on avatar height that places the tick or cross model above a head.
        /// </summary>
        private const float HEIGHTADJUST = 1.5f;
        /// <summary>
        /// Bounds of the AI answer delay in hundredths of a second. Divided by 100 they give 1.50
        /// to 2.49 seconds, because the upper bound of Random.Next is exclusive.
        /// </summary>
        private const int MINTIMETOANSWER = 150;
        private const int MAXTIMETOANSWER = 250;
        private const int NUMBEROFBUTTONS = 4;
        /// <summary>
        /// Seconds of applause, counted after the fanfare stops, before the continue prompt appears
        /// and A returns to the menu.
        /// </summary>
        private const float WAITAFTERAPPLAUSE = 5.0f;
        private float elapsedAfterApplause = 0.0f;

        #endregion Simon Says

        RuleOfThirds thirds;

        #endregion

        #region Screen Text

        #endregion

        #region Constructor
        /// <summary>
        /// The constructor for the In Game screen
        /// </summary>
        /// <param name="gamerTags">The gamertags of the humans playing</param>
        /// <param name="numAI">How many Computer players are in the game</param>
        public SimonSaidGameScreen(List<string> gamerTags, int numAI)
        {
            // Copies the tags into a fresh list, so later changes to the caller's list do not
            // change who takes part.
            this.gamerTags = new List<string>();
            foreach (string tag in gamerTags)
            {
                this.gamerTags.Add(tag);
            }
            this.numAI = numAI;
            // Start slots 0 to 3. Only four exist, so humans plus AI must not exceed four or the
            // slot lookups in LoadContent run past the array.
            playerStartPositions = new Vector3[4];
            playerStartPositions[0] = new Vector3(-9.033579f, 0, -7.27806f);
            playerStartPositions[1] = new Vector3(9.033579f, 0, -7.27806f);
            playerStartPositions[2] = new Vector3(-9.033579f, 0, 7.27806f);
            playerStartPositions[3] = new Vector3(9.033579f, 0, 7.27806f);

            // These durations drive TransitionPosition and TransitionAlpha, which Draw uses for
            // the fade to black.
            TransitionOnTime = TimeSpan.FromSeconds(3.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.25);
        }
        #endregion

        #region Initialization

        public override void LoadContent()
        {
            // The sprite batch is shared from the screen manager. Content gets its own
            // ContentManager, so UnloadContent can release this screen's assets on their own.
            this.spriteBatch = this.ScreenManager.SpriteBatch;
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            thirds = new RuleOfThirds(this.ScreenManager.GraphicsDevice);
            calibri70 = content.Load<SpriteFont>("Assets\\fonts\\calibri70");
            calibri60 = content.Load<SpriteFont>("Assets\\fonts\\calibri60");
            calibri50 = content.Load<SpriteFont>("Assets\\fonts\\calibri50");
            calibri28 = content.Load<SpriteFont>("Assets\\fonts\\calibri28");
            calibri24 = content.Load<SpriteFont>("Assets\\fonts\\calibri24");
            calibri22 = content.Load<SpriteFont>("Assets\\fonts\\calibri22");
            calibri10 = content.Load<SpriteFont>("Assets\\fonts\\calibri10");
            tickerTape.LoadContent(content);
            // LoadAssets must run before Update, because it fetches the countDown cue, sets
            // aspectRatio, view and projection, and resets the pedestals to startY.
            LoadAssets();
            fanfare = ScreenManager.SoundBank.GetCue("fanfare");
            applause = ScreenManager.SoundBank.GetCue("applause");
            // Stops the menu theme if it is the song playing; UnloadContent restarts theme music
            // on exit.
            if (MediaPlayer.Queue.ActiveSong != null && MediaPlayer.Queue.ActiveSong.Name == "Assets\\Audio\\Wavs\\Happy Boy Theme")
            {
                MediaPlayer.Stop();
            }
            if (!avatarsLoaded)
            {
                // count is one-based: the nth participating signed-in gamer takes start slot n -
                // 1. After the loop, count is one more than the number of humans built, and the AI
                // loop continues from there.
                int count = 1;
                foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                {
                    if (IsTakingPart(gamer.Gamertag))
                    {
                        AvatarDude ad;
                        // Gamers without a valid avatar get a random one, so every participant has
                        // a body to animate.
                        if (gamer.Avatar.IsValid)
                        {
                            ad = new AvatarDude(gamer.Gamertag, playerStartPositions[count - 1], new AvatarDescription(gamer.Avatar.Description));
                        }
                        else
                        {
                            ad = new AvatarDude(gamer.Gamertag, playerStartPositions[count - 1], AvatarDescription.CreateRandom());
                        }
                        ad.GamerPic = gamer.GetProfile().GamerPicture;
                        // Slot 0 holds the walk animation and slot 1 the run animation, both built
                        // from the screen manager's shared keyframe data.
                        ad.CustomAnimations[0] = new CustomAvatarAnimationPlayer(ScreenManager.WalkAnimation.Name,
                            ScreenManager.WalkAnimation.Length, ScreenManager.WalkAnimation.Keyframes);
                        ad.CustomAnimations[1] = new CustomAvatarAnimationPlayer(ScreenManager.RunAnimation.Name,
                            ScreenManager.RunAnimation.Length, ScreenManager.RunAnimation.Keyframes);
                        // Idle slot i takes avatar preset number i, so the idle array is filled
                        // from the start of the preset enumeration.
                        for (int i = 0; i < ad.IdleAnimations.Length; i++)
                        {
                            ad.IdleAnimations[i] = new AvatarAnimation((AvatarAnimationPreset)i);
                        }
                        ad.Rotation = new Vector3(0, 3, 0);
                        ad.PlayRandomIdle();
                        // The avatar is stored on the gamer's Tag; Update, input handling and
                        // drawing later get it back from there with an as-cast.
                        gamer.Tag = ad;
                        count++;
                    }
                }

                // The name lists are copied, so removing each picked name affects only this
                // screen's copy.
                List<string> maleNames = new List<string>();
                foreach (string s in ScreenManager.MaleNames)
                {
                    maleNames.Add(s);
                }
                List<string> femaleNames = new List<string>();
                foreach (string s in ScreenManager.FemaleNames)
                {
                    femaleNames.Add(s);
                }
                for (int aiCount = 0; aiCount < numAI; aiCount++)
                {
                    AvatarDescription ad = AvatarDescription.CreateRandom();
                    string tag = "";
                    // A male body draws from the male names and a female body from the female
                    // names; the chosen name is removed so it is not picked again.
                    if (ad.BodyType == AvatarBodyType.Male)
                    {
                        int index = random.Next(maleNames.Count);
                        tag = maleNames[index];
                        maleNames.RemoveAt(index);
                    }
                    if (ad.BodyType == AvatarBodyType.Female)
                    {
                        int index = random.Next(femaleNames.Count);
                        tag = femaleNames[index];
                        femaleNames.RemoveAt(index);
                    }
                    // AI slots continue after the humans. With one human, count is 2, so AI 0
                    // takes slot 1 and AI 1 takes slot 2.
                    AvatarDude newAI = new AvatarDude(tag, playerStartPositions[count + aiCount - 1], ad, true);
                    // Profile pictures come from numbered assets: CPU1 for the first AI, CPU2 for
                    // the second and so on.
                    newAI.GamerPic = content.Load<Texture2D>("Assets\\other\\CPU" + (aiCount + 1));
                    // Example: Next returns 90 and NextDouble returns 0.5, so speed = 0.090 × 1.6
                    // = 0.144. The full range is 0.088 up to just under 0.208.
                    newAI.Speed = ((float)random.Next(AISPEEDMIN, AISPEEDMAX) / 1000) * ((float)random.NextDouble() + 1.1f);
                    newAI.CustomAnimations[0] = new CustomAvatarAnimationPlayer(ScreenManager.WalkAnimation.Name,
                        ScreenManager.WalkAnimation.Length, ScreenManager.WalkAnimation.Keyframes);
                    newAI.CustomAnimations[1] = new CustomAvatarAnimationPlayer(ScreenManager.RunAnimation.Name,
                        ScreenManager.RunAnimation.Length, ScreenManager.RunAnimation.Keyframes);
                    for (int i = 0; i < newAI.IdleAnimations.Length; i++)
                    {
                        newAI.IdleAnimations[i] = new AvatarAnimation((AvatarAnimationPreset)i);
                    }
                    newAI.Rotation = new Vector3(0, 3, 0);
                    newAI.PlayRandomIdle();
                    aiPlayers.Add(newAI);
                }
                // Marks the avatars as built, so a repeated LoadContent does not add a second set
                // of AI players.
                avatarsLoaded = true;
            }
            // Resets the game clock so the time spent loading is not handed to the first Update as
            // one large elapsed step.
            ScreenManager.Game.ResetElapsedTime(); 
        }
        public override void UnloadContent()
        {
            // Stops applause at once so it does not carry into the next screen.
            if (applause.IsPlaying)
            {
                applause.Stop(AudioStopOptions.Immediate);
            }
            // Theme music resumes if nothing is queued or if the chase song is the active one; any
            // other active song is left alone.
            if (MediaPlayer.Queue.ActiveSong == null)
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }
            else if (MediaPlayer.Queue.ActiveSong.Name == "Assets\\Audio\\Wavs\\TheChase")
            {
                MediaPlayer.Play(ScreenManager.ThemeMusic);
            }
            // Releases everything loaded through this screen's ContentManager, including fonts,
            // button textures and AI pictures.
            content.Unload();
        }
        #endregion
        #region Updating

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            
            // Queues the scoring explanation once; ScoringActive blocks a second copy, and the
            // game logic below waits until ScoringExplained is set.
            if (!this.ScreenManager.ScoringExplained && !this.ScreenManager.ScoringActive)
            {
                this.ScreenManager.AddScreen(new ScoringExplainScreen(ButtonBashGameScreen.GameType.SimonSaid), null);
                this.ScreenManager.ScoringActive = true;
            }

            // While another screen has focus the cues are paused, and they are resumed below once
            // this screen is active again, so a pause menu also freezes the sound.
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

            // Everything that advances the game runs only when this screen is active and the
            // scoring explanation has been seen.
            if ((this.IsActive) && (this.ScreenManager.ScoringExplained))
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
                // IsWinner is true once any pedestal reaches finalY; from then on no rounds start
                // and the end sequence runs.
                if (IsWinner())
                {

                    // count is the pedestal index. It advances for every tag in gamerTags even
                    // when that gamer is not signed in, so it matches the pedestal numbering used
                    // when moving pedestals below.
                    int count = 0;
                    //Record the score for the current gamer
                    if (!placingDone)
                    {
                        // Each entry is scored by the Y height of its pedestal, so a higher
                        // pedestal means a better score.
                        this.playerScores = new List<PlayerScore>();
                        //Do placings stuff
                        #region Calculate places
                        foreach (string tag in this.gamerTags)
                        {
                            foreach (SignedInGamer player in SignedInGamer.SignedInGamers)
                            {
                                if (tag == player.Gamertag && IsTakingPart(player.Gamertag))
                                {
                                    this.playerScores.Add(
                                        new PlayerScore(player.Gamertag, PlayerScore.PlayerTypes.Player,
                                        GetPedestalPosition(count).Y));
                                }
                            }
                            count++;
                        }
                        // AI players take the pedestals after the humans, continuing from count.
                        for (int aiCount = 0; aiCount < aiPlayers.Count; aiCount++)
                        {
                            this.playerScores.Add(new PlayerScore(aiPlayers[aiCount].GamerTag,
                                PlayerScore.PlayerTypes.AI, GetPedestalPosition(count).Y));
                            count++;
                        }
                        this.playerScores.Sort();

                        // Example: heights 2.00, 1.36, 1.36 and 0.07 give places 1, 2, 2 and 3, so
                        // the last entry gets a third place rather than a fourth.
                        int calcPos = 1;
                        float currentScore = playerScores[0].Score;
                        foreach (PlayerScore ps in playerScores)
                        {
                            // A place only advances when the score differs from the previous one,
                            // so players with equal pedestal heights share a place. Because
                            // currentScore starts at the best score, the first entry is first.
                            if (ps.Score != currentScore) { currentScore = ps.Score; calcPos++; }
                            // The fresh PlayerScore carries exactly one place count for this game;
                            // a place above 4 matches no case and adds no place count.
                            PlayerScore newPs = new PlayerScore(ps.Player, ps.PlayerType, ps.Score);
                            switch (calcPos)
                            {
                                case 1:
                                    newPs.FirstPlaces = 1;
                                    break;

                                case 2:
                                    newPs.SecondPlaces = 1;
                                    break;

                                case 3:
                                    newPs.ThirdPlaces = 1;
                                    break;

                                case 4:
                                    newPs.FourthPlaces = 1;
                                    break;
                            }
                            // The place is also written to the local entry, so GetPosition can
                            // find it for the end animations and placing numbers.
                            newPs.CurrentPlace = calcPos;
                            ps.CurrentPlace = calcPos;
                            // Hands this game's result to the screen manager's PlayerScores.
                            this.ScreenManager.PlayerScores.AddScore(newPs);
                        }
                        placingDone = true;
                        #endregion
                    }
                    // A cue fetched from the sound bank starts in the prepared state, so the first
                    // winning frame plays the fanfare. Once the fanfare has stopped, applause and
                    // ticker tape start, and the applause timer counts toward the continue prompt.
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

                // Ticker tape is updated every active frame, whether or not anyone has won.
                tickerTape.Update(gameTime);

                // currentPlayer is the pedestal index. It advances for every tag, as in the
                // placing code, so tag n always moves pedestal n.
                int currentPlayer = 0;
                foreach (string tag in gamerTags)
                {
                    foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                    {
                        if (tag == gamer.Gamertag && IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                        {
                            AvatarDude player = gamer.Tag as AvatarDude;
                            // Until positionsSet is raised, each human is placed on its pedestal
                            // top in the first idle pose. The flag is raised after the avatar in
                            // slot 3 is placed, or later by UpdateAI or the check after it.
                            if (!positionsSet)
                            {
                                player.CurrentType = AnimationType.Idle1;
                                player.Position = GetPedestal(currentPlayer);
                                player.UpdateAvatarMovement(gameTime, new Vector2(0, -0.51f));
                                if (currentPlayer >= 3)
                                {
                                    positionsSet = true;
                                }
                            }

                            // IGotItCorrect sets MoveThisUpdate for the round winner. The avatar
                            // rises only if MovePedestal actually raised its pedestal, so avatar
                            // and pedestal stay level, and the flag is cleared so the step happens
                            // once.
                            if (player.MoveThisUpdate)
                            {
                                if (!IsWinner())
                                {
                                    // Example: (2.5133057 + 2) / 7 ≈ 0.6448 per step, so a
                                    // pedestal starting at -2.5133 reaches about 2.0 after seven
                                    // wins.
                                    float moveAmount = ((Math.Abs(startY) + Math.Abs(finalY)) / GOES);
                                    if (MovePedestal(currentPlayer, moveAmount))
                                    {
                                        player.Position.Y += moveAmount;
                                    }
                                }
                                player.MoveThisUpdate = false;
                            }
                            // Once places are known, each time an avatar's animation ends it picks
                            // one of three random animations: commiserate, or celebrate for first
                            // place. EndOfAnimation is cleared so a new pick waits for the next
                            // animation to end.
                            if (IsWinner() && placingDone)
                            {
                                if (player.EndOfAnimation)
                                {
                                    // GetPosition returns 3 for a tag it cannot find, so such an
                                    // avatar commiserates.
                                    if (GetPosition(player.GamerTag) > 1)
                                    {
                                        int rand = random.Next(3);
                                        switch (rand)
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
                                        int rand = random.Next(3);
                                        switch (rand)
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
                            // A zero movement vector keeps the avatar standing in place while its
                            // animation runs.
                            player.UpdateAvatarMovement(gameTime, new Vector2(0, 0));
                            player.Update(gameTime, currentCamera, aspectRatio, true);
                            gamer.Tag = player;
                        }
                    }
                    currentPlayer++;
                }

                // currentPlayer now equals the number of tags, so AI players continue from the
                // next pedestal.
                UpdateAI(gameTime, currentPlayer);

                // Covers games where the avatar loops never reached slot 3, so placement happens
                // only on the first active frame. currentPlayer was passed to UpdateAI by value
                // and is still the tag count here.
                if (currentPlayer < 3) { currentPlayer = 3; positionsSet = true; }

                // During the opening countdown the 3-2-1 cue is started on the first frame, while
                // it is still only prepared. Returning here skips the round logic until the pause
                // is over.
                if (startOfGamePauseElapsed < STARTOFGAMEPAUSE)
                {
                    if (countDown.IsPrepared)
                    {
                        countDown.Play();
                    }
                    startOfGamePauseElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    return;
                }
                else
                {
                    if (!IsWinner())
                    {
                        if (!attempt)
                        {
                            // The pause between rounds counts only while no round is open.
                            elapsedSinceLastAttempt += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (elapsedSinceLastAttempt >= TIMEBETWEENATTEMPTS)
                            {
                                // A new suspense cue is fetched each round because a cue instance
                                // plays only once; answers are accepted only after it stops.
                                suspense = this.ScreenManager.SoundBank.GetCue("suspense");
                                suspense.Play();
                                elapsedSinceLastAttempt = 0;
                                currentButtons = new List<Buttons>();
                                int rand;
                                // Example: draws 0, 4, 4, 3 give A, RB, RB, Y. Each of the six
                                // buttons has the same chance and repeats are allowed.
                                for (int i = 0; i < NUMBEROFBUTTONS; i++)
                                {
                                    rand = random.Next(6);
                                    switch (rand)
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
                                // Each AI gets a fresh delay, counted in UpdateAI after suspense
                                // ends; for example Next returns 187, giving 1.87 seconds.
                                for (int i = 0; i < aiPlayers.Count; i++)
                                {
                                    aiPlayers[i].TimeToAnswer = random.Next(MINTIMETOANSWER, MAXTIMETOANSWER) / 100f;
                                }
                                // Clears ticks, crosses and AI answer timers and unlocks every
                                // human before the round opens. The return makes starting the
                                // round the only work done this frame.
                                TurnOffStatusModels();
                                SetAnswerLockedIn(false);
                                attempt = true;
                                return;
                            }
                        }
                        else
                        {
                            // If every human and AI has locked in without a correct answer, the
                            // round closes with nobody moving; a correct answer will already have
                            // closed it in IGotItCorrect.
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
        /// Returns false at the first participating human or AI without a locked-in answer; with no
        /// participants at all it returns true.
        /// </summary>
        private bool AllPlayersAnswered()
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
                    AvatarDude dude = gamer.Tag as AvatarDude;
                    if (!dude.AnswerLockedIn)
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
        /// Sets the lock for every participating human; AI locks are not changed here.
        /// </summary>
        private void SetAnswerLockedIn(bool value)
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
 
                    AvatarDude dude = gamer.Tag as AvatarDude;
                    dude.AnswerLockedIn = value;
                }
            }
        }

        /// <summary>
        /// Locks or unlocks only the human whose avatar carries gamerTag, stopping at the first
        /// match; this overload never finds AI players.
        /// </summary>
        private void SetAnswerLockedIn(bool value, string gamerTag)
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
                    AvatarDude dude = gamer.Tag as AvatarDude;
                    if (dude.GamerTag == gamerTag)
                    {
                        dude.AnswerLockedIn = value;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the tick or cross over every participant and restarts each AI's answer timer, so
        /// a new round starts from zero.
        /// </summary>
        private void TurnOffStatusModels()
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
 
                    AvatarDude dude = gamer.Tag as AvatarDude;
                    dude.Status = Statuses.None;
                }
            }
            for (int i = 0; i < aiPlayers.Count; i++)
            {
                aiPlayers[i].Status = Statuses.None;
                aiPlayers[i].ElapsedTimeToAnswer = 0;
            }
        }

        /// <summary>
        /// Checks to see if anyone has won yet
        /// </summary>
        /// <returns>Returns true if someone has won</returns>
        private bool IsWinner()
        {
            // Besides giving the answer, each call made once someone has won clears all statuses
            // and AI timers through TurnOffStatusModels; Update and Draw call it several times per
            // frame.
            if (this.ScreenManager.Pedestal1.Position.Y >= finalY
                || this.ScreenManager.Pedestal2.Position.Y >= finalY
                || this.ScreenManager.Pedestal3.Position.Y >= finalY
                || this.ScreenManager.Pedestal4.Position.Y >= finalY)
            {
                TurnOffStatusModels();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the pedestal in slot currentPlayer by moveAmount, spins it by the same amount in
        /// radians, and returns true. It changes nothing and returns false if that pedestal is
        /// already at or above finalY or the slot is outside 0 to 3.
        /// </summary>
        private bool MovePedestal(int currentPlayer, float moveAmount)
        {
            switch (currentPlayer)
            {
                case 0:
                    if (this.ScreenManager.Pedestal1.Position.Y < finalY)
                    {
                        this.ScreenManager.Pedestal1.Position.Y += moveAmount;
                        this.ScreenManager.Pedestal1.Rotation += moveAmount;
                        return true;

                    }
                    return false;

                case 1:
                    if (this.ScreenManager.Pedestal2.Position.Y < finalY)
                    {
                        this.ScreenManager.Pedestal2.Position.Y += moveAmount;
                        this.ScreenManager.Pedestal2.Rotation += moveAmount;
                        return true;

                    }
                    return false;

                case 2:
                    if (this.ScreenManager.Pedestal3.Position.Y < finalY)
                    {
                        this.ScreenManager.Pedestal3.Position.Y += moveAmount;
                        this.ScreenManager.Pedestal3.Rotation += moveAmount;
                        return true;

                    }
                    return false;

                case 3:
                    if (this.ScreenManager.Pedestal4.Position.Y < finalY)
                    {
                        this.ScreenManager.Pedestal4.Position.Y += moveAmount;
                        this.ScreenManager.Pedestal4.Rotation += moveAmount;
                        return true;

                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Looks up a place computed at game end. Before placings exist, or for an unknown tag, it
        /// returns 3, which counts as not first.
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

        private string GetScoreKey(List<PlayerScore> scores)
        {
            string key = "";
            foreach (PlayerScore ps in scores)
            {
                key += ps.Player;
            }
            return key;
        }

        /// <summary>
        /// Gives each AI the same steps humans get in Update: one-time placement on its pedestal,
        /// answer timing, pedestal rises and end animations. currentPlayer arrives as the first AI
        /// pedestal index and advances once per AI.
        /// </summary>
        private void UpdateAI(GameTime gameTime, int currentPlayer)
        {
            // With no AI, placement is declared done here, since the human loop may never reach
            // slot 3.
            if (aiPlayers.Count == 0)
            {
                positionsSet = true;
            }
            for (int i = 0; i < aiPlayers.Count; i++)
            {
                if (!positionsSet)
                {
                    aiPlayers[i].CurrentType = AnimationType.Idle1;
                    aiPlayers[i].Position = GetPedestal(currentPlayer);
                    aiPlayers[i].UpdateAvatarMovement(gameTime, new Vector2(0, -0.51f));
                    if (currentPlayer >= 3) { positionsSet = true; }
                }
                #region Game Stuff
                // AI play starts only after the countdown period has passed and the 3-2-1 cue has
                // finished.
                if (startOfGamePauseElapsed > STARTOFGAMEPAUSE && countDown.IsStopped)
                {
                    if (!IsWinner())
                    {
                        // An AI's timer runs only while a round is open and suspense has stopped.
                        // The first AI whose timer passes its TimeToAnswer wins the round;
                        // IGotItCorrect clears attempt, so later AIs in this loop do not also
                        // answer.
                        if (attempt && suspense.IsStopped)
                        {
                            aiPlayers[i].ElapsedTimeToAnswer +=
                                    (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (aiPlayers[i].ElapsedTimeToAnswer >= aiPlayers[i].TimeToAnswer)
                            {
                                IGotItCorrect(aiPlayers[i].GamerTag);
                            }
                        }
                        // The same rise as for humans: the AI climbs only if its pedestal did.
                        if (aiPlayers[i].MoveThisUpdate)
                        {
                            float moveAmount = ((Math.Abs(startY) + Math.Abs(finalY)) / GOES);

                            if (MovePedestal(currentPlayer, moveAmount))
                            {
                                aiPlayers[i].Position.Y += moveAmount;
                            }
                            aiPlayers[i].MoveThisUpdate = false;
                        }
                    }
                    else
                    {
                        // Only AIs whose current animation is at or below Applaud in the
                        // AnimationType order get a new one. GetPosition greater than 1 means not
                        // first, so they commiserate; first place celebrates.
                        if (aiPlayers[i].CurrentType <= AnimationType.Applaud)
                        {
                            if (placingDone)
                            {
                                if (GetPosition(aiPlayers[i].GamerTag) > 1)
                                {
                                    int rand = random.Next(3);
                                    switch (rand)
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
                                    int rand = random.Next(3);
                                    switch (rand)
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
                }
                #endregion
                aiPlayers[i].UpdateAvatarMovement(gameTime, new Vector2(0, 0));

                aiPlayers[i].Update(gameTime, currentCamera, aspectRatio, false);
                currentPlayer++;
            }
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex playerIndex;
            #region Handle uninformed input

            // After the applause wait, A on any controller loads the menu behind a loading screen
            // and ends input handling.
            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                if (input.IsNewButtonPress(Buttons.A, null, out playerIndex))
                {
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(),
                                                           new MenuScreen());
                    return;
                }
            }
            // Pause from any controller opens the pause menu. Otherwise each participating gamer's
            // controller is read, but only once the countdown cue has stopped.
            if (input.IsPauseGame(null))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), null);
            }
            else
            {
                foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                {
                    if (IsTakingPart(gamer.Gamertag) && countDown.IsStopped)
                    {
                        HandlePlayerInput(input, gamer.PlayerIndex, gamer, gameTime);
                    }
                }

            }
            #endregion
        }

        private bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, SignedInGamer gamer, GameTime gameTime)
        {
            // A controller that was connected and now is not counts as a pause request for that
            // player.
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];
            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(false), playerIndex);
                return false;
            }
            else
            {
                // Gamers whose Tag holds no avatar are skipped.
                AvatarDude dude = gamer.Tag as AvatarDude;
                if (dude == null)
                {
                    return false;
                }

                Vector2 stickRotate = input.CurrentGamePadStates[(int)playerIndex].ThumbSticks.Left;
                scorePos.X += stickRotate.X;
                scorePos.Y += stickRotate.Y;

                #region Sound

                // The D-pad picks which cue PlayCorrect uses for right answers; the choice is
                // shared by all players through the screen manager.
                if (input.IsNewButtonPress(Buttons.DPadUp, playerIndex, out playerIndex))
                {
                    ScreenManager.CurrentSoundType = SoundTypes.Type1;
                }
                if (input.IsNewButtonPress(Buttons.DPadDown, playerIndex, out playerIndex))
                {
                    ScreenManager.CurrentSoundType = SoundTypes.Type2;
                }
                if (input.IsNewButtonPress(Buttons.DPadLeft, playerIndex, out playerIndex))
                {
                    ScreenManager.CurrentSoundType = SoundTypes.Type3;
                }
                if (input.IsNewButtonPress(Buttons.DPadRight, playerIndex, out playerIndex))
                {
                    ScreenManager.CurrentSoundType = SoundTypes.Type4;
                }
                if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
                {
                    if (input.IsNewButtonPress(Buttons.A, playerIndex, out playerIndex))
                    {
                        LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(),
                                                               new MenuScreen());
                    }
                }
                #endregion


                #region Simon says game

                // Answers are read only while a round is open, after the suspense cue stops, and
                // until this player locks in. attempt is checked first, so suspense is never read
                // while it is still null.
                if ((attempt) && (suspense.IsStopped) && (!dude.AnswerLockedIn))
                {
                    if (input.IsNewButtonPress(Buttons.A, playerIndex, out playerIndex))
                    {
                        ProcessButtonPress(dude, Buttons.A);
                    }
                    if (input.IsNewButtonPress(Buttons.B, playerIndex, out playerIndex))
                    {
                        ProcessButtonPress(dude, Buttons.B);
                    }
                    if (input.IsNewButtonPress(Buttons.X, playerIndex, out playerIndex))
                    {
                        ProcessButtonPress(dude, Buttons.X);
                    }
                    if (input.IsNewButtonPress(Buttons.Y, playerIndex, out playerIndex))
                    {
                        ProcessButtonPress(dude, Buttons.Y);
                    }
                    if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex, out playerIndex))
                    {
                        ProcessButtonPress(dude, Buttons.RightShoulder);
                    }
                    if (input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex, out playerIndex))
                    {
                        ProcessButtonPress(dude, Buttons.LeftShoulder);
                    }
                }
                #endregion
            }
            return true;
        }

        /// <summary>
        /// Checks each press against the same position in currentButtons. Example: with the
        /// sequence A, X, B, Y, presses A, X and B match and wait, and a fourth press of Y
        /// completes the list and calls IGotItCorrect. Pressing A then B fails at index 1: the
        /// player gets a cross, their presses are cleared and they are locked out for the rest of
        /// the round.
        /// </summary>
        private void ProcessButtonPress(AvatarDude player, Buttons theButton)
        {
            player.ButtonsPressed.Add(theButton);
            if (currentButtons[player.ButtonsPressed.Count - 1] == theButton)
            {
                if (player.ButtonsPressed.Count == currentButtons.Count)
                {
                    IGotItCorrect(player.GamerTag);
                }
            }
            else
            {
                PlayInCorrect();
                player.MoveThisUpdate = false;
                player.Status = Statuses.Cross;
                player.ButtonsPressed = new List<Buttons>();
                SetAnswerLockedIn(true, player.GamerTag);
            }
        }

        /// <summary>
        /// Ends the round in favour of gamerTag, human or AI. That player gets a tick and
        /// MoveThisUpdate and every other participant gets a cross; every human's presses are
        /// cleared and locked in. Then the correct sound plays and attempt closes; Update and
        /// UpdateAI apply the rise on their next pass.
        /// </summary>
        private void IGotItCorrect(string gamerTag)
        {
            //First player gets score
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
                    AvatarDude dude = gamer.Tag as AvatarDude;
                    if (dude.GamerTag == gamerTag)
                    {
                        dude.Status = Statuses.Tick;
                        dude.MoveThisUpdate = true;
                    }
                    else
                    {
                        dude.Status = Statuses.Cross;
                        dude.MoveThisUpdate = false;
                    }
                    dude.ButtonsPressed = new List<Buttons>();
                    SetAnswerLockedIn(true, dude.GamerTag);
                }
            }
            // AI players other than the winner only get a cross; their MoveThisUpdate is not
            // changed here.
            for (int i = 0; i < aiPlayers.Count; i++)
            {
                if (aiPlayers[i].GamerTag == gamerTag)
                {
                    aiPlayers[i].Status = Statuses.Tick;
                    aiPlayers[i].MoveThisUpdate = true;
                }
                else
                {
                    aiPlayers[i].Status = Statuses.Cross;
                }
            }
            PlayCorrect();
            attempt = false;
        }

        private void ReadPlayerInputs(AvatarDude player, PlayerIndex playerIndex)
        {
            KeyboardState keyboardState = Keyboard.GetState(playerIndex);
            GamePadState gamePadState = GamePad.GetState(playerIndex);
        }
        #endregion

        #region Drawing

        /// <summary>
        /// Draws the model
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 1.0f, 0);

            #region The Offices
            // Scene models come from the screen manager and use its View and Projection, which
            // LoadAssets sets.
            DrawModel(this.ScreenManager.Floor);
            DrawModel(this.ScreenManager.BackGround);
            #region Pedestals
            DrawModel(this.ScreenManager.Pedestal1);
            DrawModel(this.ScreenManager.Pedestal2);
            DrawModel(this.ScreenManager.Pedestal3);
            DrawModel(this.ScreenManager.Pedestal4);
            #endregion
            // Ticker tape is drawn right after the pedestals with the same view and projection.
            tickerTape.Draw(gameTime, this.ScreenManager.View, this.ScreenManager.Projection);
            foreach (Object3D model in this.ScreenManager.FencePanels)
            {
                DrawModel(model);
            }
            DrawModel(this.ScreenManager.Swings);
            DrawModel(this.ScreenManager.Roundabout);
            DrawModel(this.ScreenManager.RoundAboutShadow);
            foreach (Vector3 pos in this.ScreenManager.BinPositions)
            {
                DrawModel(this.ScreenManager.Bin, pos);
            }
            foreach (Vector3 pos in this.ScreenManager.LampPositions)
            {
                DrawModel(this.ScreenManager.Lamppost, pos);
            }
            // Bench positions and rotations are parallel lists: entry i of each describes one
            // bench and its shadow.
            for (int i = 0; i < this.ScreenManager.BenchPositions.Count; i++)
            {
                DrawModel(this.ScreenManager.Bench, this.ScreenManager.BenchPositions[i],
                    this.ScreenManager.BenchYRotations[i]);
                DrawModel(this.ScreenManager.BenchShadow, this.ScreenManager.BenchPositions[i],
                    this.ScreenManager.BenchYRotations[i]);
            }
            foreach (Vector3 pos in this.ScreenManager.Tree1Positions)
            {
                DrawModel(this.ScreenManager.Tree1, pos);
            }
            foreach (Vector3 pos in this.ScreenManager.Tree2Positions)
            {
                DrawModel(this.ScreenManager.Tree2, pos);
            }
            foreach (Vector3 pos in this.ScreenManager.Tree3Positions)
            {
                DrawModel(this.ScreenManager.Tree3, pos);
            }

            // Every cluster offset repeats the whole TreeCluster1Positions layout. Each entry's
            // Tree value 0, 1 or 2 picks the model, any other value falls back to Tree1, and the
            // entry's position is shifted by the cluster offset.
            foreach (Vector3 cluster in this.ScreenManager.TreeClusters)
            {
                foreach (TreeCluster t in this.ScreenManager.TreeCluster1Positions)
                {
                    switch (t.Tree)
                    {
                        case 0:
                            DrawModel(this.ScreenManager.Tree1, t.Position + cluster);
                            break;

                        case 1:
                            DrawModel(this.ScreenManager.Tree2, t.Position + cluster);
                            break;

                        case 2:
                            DrawModel(this.ScreenManager.Tree3, t.Position + cluster);
                            break;

                        default:
                            DrawModel(this.ScreenManager.Tree1, t.Position + cluster);
                            break;
                    }
                }
            }

            #endregion

            #region AvatarDudes
            // Humans are drawn from their gamer Tags with their tick or cross; placing numbers
            // appear only after the fanfare has stopped.
            AvatarDude dude;
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (IsTakingPart(gamer.Gamertag) && gamer.Tag != null)
                {
 
                    dude = gamer.Tag as AvatarDude;
                    dude.Draw(gameTime, true);
                    DrawStatus(dude);
                    if (fanfare.IsStopped)
                    {
                        DrawScore(GetPosition(dude.GamerTag), GetScorePosition(dude));
                    }
                }
            }

            DrawAI(gameTime);
            #endregion

            // All 2D overlays below share one sprite batch that saves device state, so the 3D
            // render state is restored when the batch ends.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            #region Simon says stuff

            #region Start of game timer
            if (startOfGamePauseElapsed < STARTOFGAMEPAUSE)
            {
                // Truncation sets the number shown: with 0.3 seconds elapsed, (int)4.7 shows 4.
                // Once fewer than one second remains the cast gives 0 and GO! is shown instead.
                int count = (int)(STARTOFGAMEPAUSE - startOfGamePauseElapsed);
                string text = count.ToString();
                if (text == "0") { text = "GO!"; }
                spriteBatch.DrawString(calibri70, text, new Vector2(
                    this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.X + (this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Width / 2) - calibri70.MeasureString(text).X / 2,
                    this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Y + this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - calibri70.MeasureString(text).Y / 2),
                    Color.YellowGreen);
            }
            #endregion
            // The continue prompt contains #, which DrawText replaces with the A button image.
            if (elapsedAfterApplause >= WAITAFTERAPPLAUSE)
            {
                string text = "Press # to Continue";
                DrawText(text, new Vector2(ScreenManager.ViewPort.Width / 2 - ScreenManager.Font70.MeasureString(text).X / 2,
                    ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height - ScreenManager.Font70.MeasureString(text).Y),
                        ref spriteBatch, ref ScreenManager.Font70);
            }
            float scale = 1.0f;
            if (!IsWinner())
            {
                // The sequence is shown only after suspense stops, the same moment answers start
                // being accepted.
                if ((attempt) && (suspense.IsStopped))
                {
                    Texture2D buttonTexture = this.ScreenManager.SmallA;
                    float move = 0;
                    foreach (Buttons button in currentButtons)
                    {
                        switch (button)
                        {
                            case Buttons.A:
                                buttonTexture = this.ScreenManager.SmallA;
                                break;

                            case Buttons.B:
                                buttonTexture = this.ScreenManager.SmallB;
                                break;

                            case Buttons.X:
                                buttonTexture = this.ScreenManager.SmallX;
                                break;

                            case Buttons.Y:
                                buttonTexture = this.ScreenManager.SmallY;
                                break;

                            case Buttons.RightShoulder:
                                buttonTexture = this.ScreenManager.SmallRB;
                                break;

                            case Buttons.LeftShoulder:
                                buttonTexture = this.ScreenManager.SmallLB;
                                break;
                        }

                        // The row is centred by taking off half of NUMBEROFBUTTONS texture widths.
                        spriteBatch.Draw(buttonTexture, new Rectangle(
                            (int)(ScreenManager.ViewPort.Width / 2 - (buttonTexture.Width * scale * NUMBEROFBUTTONS) / 2 + move),
                            (int)(ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height) - (int)(buttonTexture.Width * scale),
                            (int)(buttonTexture.Width * scale), (int)(buttonTexture.Height * scale)),
                            null, Color.White);
                        // Each button is drawn one texture width to the right of the last.
                        // Example: with a viewport width of 1280, 64-pixel textures and scale 1,
                        // the row starts at 640 − 128 = 512 and the buttons sit at 512, 576, 640
                        // and 704.
                        move += buttonTexture.Width * scale;
                    }
                }
            }
            // The D-pad hint sits in the bottom-right corner of the title-safe area at
            // three-quarter size. For example, a 128-pixel D-pad is drawn 96 pixels high, and its
            // label starts 20 pixels in and about 21 pixels below its top.
            if (!IsWinner())
            {
                Rectangle theRec;
                scale = 0.75f;
                theRec = new Rectangle(
                        (int)(ScreenManager.ViewPort.TitleSafeArea.X + ScreenManager.ViewPort.TitleSafeArea.Width - ScreenManager.SmallDPad.Width * scale),
                        (int)(ScreenManager.ViewPort.TitleSafeArea.Y + ScreenManager.ViewPort.TitleSafeArea.Height - ScreenManager.SmallDPad.Height * scale),
                        (int)((ScreenManager.SmallDPad.Width) * scale),
                        (int)((ScreenManager.SmallDPad.Height) * scale));
                spriteBatch.Draw(ScreenManager.SmallDPad, theRec, null, Color.White);
                spriteBatch.DrawString(calibri22, "Change\n Sound", new Vector2(theRec.X + 20,
                    theRec.Y + (ScreenManager.SmallDPad.Height * scale / 4.5f)), Color.White);
            }
            #endregion

            spriteBatch.End();

            #region Alpha fader
            // Fades toward black while the screen transitions, using the alpha derived from the
            // transition times set in the constructor.
            if (TransitionPosition > 0)
                this.ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            #endregion
        }

        /// <summary>
        /// Draws a model with bone transforms supplied by the caller. The world matrix rotates
        /// about Y, X and then Z, then translates, and scales last, so the translation is scaled
        /// too: a position of (100, 50, 0) at scale 0.06 lands at (6, 3, 0). GetScorePosition
        /// allows for this.
        /// </summary>
        private void DrawModel(Matrix[] transforms, Model model, Vector3 rotation, Vector3 position, float scale)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * 
                        Matrix.CreateRotationY(rotation.Y) * Matrix.CreateRotationX(rotation.X) * Matrix.CreateRotationZ(rotation.Z) *
                        Matrix.CreateTranslation(position) *
                        Matrix.CreateScale(scale);
                    effect.View = this.ScreenManager.View;
                    effect.Projection = this.ScreenManager.Projection;
                }

                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws a scene object in the usual order: scale, turn about Y by the object's Rotation,
        /// then move to its Position. Bone transforms are copied fresh on each call.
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
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(theObject.Scale) * Matrix.CreateRotationY(theObject.Rotation) *
                        Matrix.CreateTranslation(theObject.Position);
                    effect.View = this.ScreenManager.View;
                    effect.Projection = this.ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// The same as the overload above but at a given position, so one object can be drawn in
        /// many places, such as bins, lamps and trees.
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
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(theObject.Scale) * Matrix.CreateRotationY(theObject.Rotation) *
                        Matrix.CreateTranslation(newPosition);
                    effect.View = this.ScreenManager.View;
                    effect.Projection = this.ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Adds a per-instance Y rotation; used for benches and their shadows.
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
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(theObject.Scale) * Matrix.CreateRotationY(yRotation) *
                        Matrix.CreateTranslation(newPosition);
                    effect.View = this.ScreenManager.View;
                    effect.Projection = this.ScreenManager.Projection;
                }
                mesh.Draw();
            }
        }

        #endregion

        #region Load Game Stuff

        /// <summary>
        /// Sets up the view and starting state the game depends on: aspect ratio and countdown cue,
        /// and one main camera aimed at a point 2.23 up from about 13.56 back. It also sets a
        /// 45-degree projection with near and far planes at 1 and 10000, and lowers all four
        /// pedestals to startY at x = -6.5, -2, 2 and 6.5.
        /// </summary>
        public void LoadAssets()
        {
            aspectRatio = this.ScreenManager.GraphicsDevice.Viewport.AspectRatio;
            countDown = this.ScreenManager.SoundBank.GetCue("321go");

            mainCamera = new Camera3D();
            mainCamera.Name = "Main Camera";
            mainCamera.Target = new Vector3(0f, 2.2311985f, 0f);
            mainCamera.Position = new Vector3(0.0166947618f, 2.49801517f, 13.5564499f);
            currentCamera = mainCamera;
            targetCamera = mainCamera;

            // View and Projection are stored on the screen manager, where every DrawModel overload
            // and the ticker tape read them.
            this.ScreenManager.View = Matrix.CreateLookAt(currentCamera.Position, currentCamera.Target, currentCamera.Up);
            this.ScreenManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1f, 10000.0f);

            aTex = content.Load<Texture2D>("Assets\\buttons\\A");
            bTex = content.Load<Texture2D>("Assets\\buttons\\B");
            xTex = content.Load<Texture2D>("Assets\\buttons\\X");
            yTex = content.Load<Texture2D>("Assets\\buttons\\Y");

            // Resetting the heights here is what starts every game level, since IsWinner,
            // MovePedestal and the placings all read these shared pedestals.
            this.ScreenManager.Pedestal1.Position = new Vector3(-6.5f, startY, 0);
            this.ScreenManager.Pedestal2.Position = new Vector3(-2f, startY, 0);
            this.ScreenManager.Pedestal3.Position = new Vector3(2f, startY, 0);
            this.ScreenManager.Pedestal4.Position = new Vector3(6.5f, startY, 0);
        }

        #endregion Load Game Stuff

        #region Helper Functions

        /// <summary>
        /// Draws each AI avatar with its status marker and, once the fanfare has stopped, its place
        /// number, the same way Draw handles humans.
        /// </summary>
        private void DrawAI(GameTime gameTime)
        {
            foreach (AvatarDude dude in aiPlayers)
            {
                dude.Draw(gameTime, false);
                DrawStatus(dude);
                //Draw Score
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
                    DrawModel(this.ScreenManager.Tick, new Vector3(position.X, position.Y + (height * HEIGHTADJUST), position.Z));
                    break;

                case Statuses.Cross:
                    DrawModel(this.ScreenManager.Cross, new Vector3(position.X, position.Y + (height * HEIGHTADJUST), position.Z));
                    break;
            }
        }

        /// <summary>
        /// Draws a tick or cross model above the avatar, raising Y by its height times
        /// HEIGHTADJUST; a height of 1.2, for example, puts it 1.8 above the avatar's position.
        /// Statuses.None draws nothing.
        /// </summary>
        private void DrawStatus(AvatarDude dude)
        {
            switch (dude.Status)
            {
                case Statuses.Tick:
                    DrawModel(this.ScreenManager.Tick, new Vector3(dude.Position.X, dude.Position.Y + (dude.Description.Height * HEIGHTADJUST), dude.Position.Z));
                    break;

                case Statuses.Cross:
                    DrawModel(this.ScreenManager.Cross, new Vector3(dude.Position.X, dude.Position.Y + (dude.Description.Height * HEIGHTADJUST), dude.Position.Z));
                    break;
            }
        }

        /// <summary>
        /// Finds where DrawScore draws the place number. It lifts the position by the avatar's
        /// scaled height and multiplies it by Scale / 0.06, because DrawModel multiplies the
        /// translation by 0.06 again. The offsets of -2 per character of Cash and +5 come before
        /// that scale, so in the world they shrink to -0.12 per character and +0.3.
        /// </summary>
        private Vector3 GetScorePosition(AvatarDude dude)
        {
            float scale = 0.06f;

            Vector3 position = dude.Position;
            position.Y += dude.Description.Height * dude.Scale;
            position.X *= (dude.Scale / scale);
            position.Y *= (dude.Scale / scale);
            position.Z *= (dude.Scale / scale);
            position.X -= 2 * dude.Cash.ToString().Length;
            position.Y += 5;
            return position;
        }

        /// <summary>
        /// A linear search of the tags in this game; a gamer who is signed in but not in the list
        /// is ignored everywhere this is called.
        /// </summary>
        private bool IsTakingPart(string tag)
        {
            foreach (string playerTag in this.gamerTags)
            {
                if (tag == playerTag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the current pedestal position
        /// </summary>
        /// <param name="playerCount">Which player we are dealing with</param>
        /// <returns>Returns the pedestal position vector</returns>
        private Vector3 GetPedestalPosition(int playerCount)
        {
            // Any index outside 0 to 3 falls back to the first pedestal.
            switch (playerCount)
            {
                case 0:
                    return this.ScreenManager.Pedestal1.Position;
                case 1:
                    return this.ScreenManager.Pedestal2.Position;
                case 2:
                    return this.ScreenManager.Pedestal3.Position;
                case 3:
                    return this.ScreenManager.Pedestal4.Position;
            }
            return this.ScreenManager.Pedestal1.Position;
        }

        /// <summary>
        /// Gets the pedestal "top" position
        /// </summary>
        /// <param name="playerCount">Which player we are dealing with</param>
        /// <returns>Returns the position vector</returns>
        private Vector3 GetPedestal(int playerCount)
        {
            // Standing spots on top of each pedestal at ground height, slightly offset from each
            // pedestal's x; indices outside 0 to 3 fall back to the first spot.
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
        /// Draws a message box behind the text, then the text one character at a time. The
        /// characters # * $ ~ £ are swapped for the A, B, X, Back and Start button images, and
        /// drawing advances by each image's width; other characters are drawn in red with the font.
        /// The box is shifted by half the difference between the text and box widths and raised by
        /// a fifth of its height.
        /// </summary>
        private void DrawText(string text, Vector2 position, ref SpriteBatch spriteBatch, ref SpriteFont font)
        {
            string[] letters = new string[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                letters[i] = text.Substring(i, 1);
            }
            Vector2 adjustedPosition = position;
            adjustedPosition.X += (font.MeasureString(text).X - this.ScreenManager.MessageBox.Width) / 2;
            spriteBatch.Draw(this.ScreenManager.MessageBox, adjustedPosition - new Vector2(0, this.ScreenManager.MessageBox.Height * 0.2f), Color.White);
            foreach (string s in letters)
            {
                switch (s)
                {
                    case "#":
                        spriteBatch.Draw(this.ScreenManager.SmallA, position, Color.White);
                        position.X += this.ScreenManager.SmallA.Width;
                        break;

                    case "*":
                        spriteBatch.Draw(this.ScreenManager.SmallB, position, Color.White);
                        position.X += this.ScreenManager.SmallB.Width;
                        break;

                    case "$":
                        spriteBatch.Draw(this.ScreenManager.SmallX, position, Color.White);
                        position.X += this.ScreenManager.SmallX.Width;
                        break;

                    case "~":
                        spriteBatch.Draw(this.ScreenManager.SmallBack, position, Color.White);
                        position.X += this.ScreenManager.SmallBack.Width;
                        break;

                    case "£":
                        spriteBatch.Draw(this.ScreenManager.SmallStart, position, Color.White);
                        position.X += this.ScreenManager.SmallStart.Width;
                        break;

                    default:
                        spriteBatch.DrawString(font, s, position, Color.Red);
                        position.X += font.MeasureString(s).X;
                        break;
                }
            }
        }

        /// <summary>
        /// Draws an integer as 3D digit models, one per decimal digit from the left. Each digit
        /// indexes ScreenManager.Numbers by its value, and digits are spaced 5 units apart before
        /// the 0.06 scale. Example: 12 draws Numbers[1], then Numbers[2] 5 units to its right.
        /// </summary>
        private void DrawScore(int num, Vector3 position)
        {
            try
            {
                int[] digits = new int[num.ToString().Length];
                for (int i = 0; i < num.ToString().Length; i++)
                {
                    digits[i] = int.Parse(num.ToString().Substring(i, 1));
                    Matrix[] transforms = new Matrix[this.ScreenManager.Numbers[digits[i]].Bones.Count];
                    this.ScreenManager.Numbers[digits[i]].CopyAbsoluteBoneTransformsTo(transforms);
                    DrawModel(transforms, this.ScreenManager.Numbers[digits[i]], Vector3.Zero, position, 0.06f);
                    position.X += 5;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Plays the right-answer cue chosen with the D-pad; a sound type matching none of the four
        /// cases plays nothing.
        /// </summary>
        private void PlayCorrect()
        {
            switch (this.ScreenManager.CurrentSoundType)
            {
                case SoundTypes.Type1:
                    this.ScreenManager.SoundBank.PlayCue("chime");
                    break;

                case SoundTypes.Type2:
                    this.ScreenManager.SoundBank.PlayCue("boing");
                    break;

                case SoundTypes.Type3:
                    this.ScreenManager.SoundBank.PlayCue("twotone");
                    break;

                case SoundTypes.Type4:
                    this.ScreenManager.SoundBank.PlayCue("fart");
                    break;
            }
        }

        private void PlayInCorrect()
        {
            switch (this.ScreenManager.CurrentSoundType)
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
