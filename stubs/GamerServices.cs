// Stand-in for the XNA Framework 3.1 gamer services (sign-in, the Guide, marketplace, avatars).
// One gamer is signed in on each pad named in the environment variable SIGNED_IN_GAMERS
// (gamertags separated by commas, pad 1 first), or "Player One" on pad 1 when it is unset. Each has
// a valid random avatar and a blank gamer picture, and is not signed in to Live, so cannot buy.
// The game is the unpaid trial: Guide.IsTrialMode is true unless a test sets SimulateTrialMode.
// The Guide's windows print a "guide: ..." line and change nothing. Avatars draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        /// <summary>
        /// Signs in the gamers named in SIGNED_IN_GAMERS.
        /// </summary>
        public override void Initialize()
        {
            string names = Environment.GetEnvironmentVariable("SIGNED_IN_GAMERS");
            if (string.IsNullOrEmpty(names))
                names = "Player One";
            List<SignedInGamer> gamers = new List<SignedInGamer>();
            string[] tags = names.Split(',');
            for (int i = 0; i < tags.Length && i < 4; i++)
            {
                if (tags[i].Trim() != "")
                    gamers.Add(new SignedInGamer(tags[i].Trim(), (PlayerIndex)i));
            }
            Gamer.SignedInGamers = new SignedInGamerCollection(gamers);
        }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; internal set; } =
            new SignedInGamerCollection(new List<SignedInGamer>());

        public string Gamertag { get; protected set; }
        public object Tag { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class GamerProfile
    {
        public Texture2D GamerPicture { get; internal set; }
    }

    public class SignedInGamer : Gamer
    {
        private readonly GamerProfile profile = new GamerProfile();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            Avatar = AvatarDescription.CreateRandom();
            Privileges = new GamerPrivileges();
            profile.GamerPicture = new Texture2D("gamer picture", 64, 64);
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public AvatarDescription Avatar { get; private set; }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; private set; }

        public GamerProfile GetProfile() { return profile; }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers) { }

        /// <summary>
        /// The gamer signed in on that pad, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }

    public static class Guide
    {
        /// <summary>
        /// The game here is never bought: only a test's own call sets this to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.Out.WriteLine("guide: marketplace for pad " + player);
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.Out.WriteLine("guide: sign in");
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            SignedInGamer sender = Gamer.SignedInGamers[player];
            Console.Out.WriteLine("guide: message from " + (sender != null ? sender.Gamertag : "pad " + player) + ": " + text);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        private class CompletedResult : IAsyncResult
        {
            public CompletedResult(object state) { AsyncState = state; }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public enum AvatarBodyType { Female, Male }

    public class AvatarDescription
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// The stand-in's description holds two bytes: the body type and the height in
        /// hundredths.
        /// </summary>
        public AvatarDescription(byte[] data)
        {
            Description = data;
        }

        public byte[] Description { get; private set; }

        public bool IsValid { get { return Description != null && Description.Length == 2; } }

        public AvatarBodyType BodyType { get { return (AvatarBodyType)Description[0]; } }

        public float Height { get { return Description[1] / 100f; } }

        public static AvatarDescription CreateRandom()
        {
            lock (random)
                return new AvatarDescription(new byte[] { (byte)random.Next(2), (byte)random.Next(150, 200) });
        }
    }

    public enum AvatarExpression { Neutral }

    public enum AvatarAnimationPreset
    {
        Stand0, Stand1, Stand2, Stand3, Stand4, Clap, Celebrate, Wave, Cry, Shrug, Sigh, Faint, Laugh
    }

    /// <summary>
    /// What an avatar renderer can play: a preset or a custom animation.
    /// </summary>
    public interface IAvatarAnimation
    {
        TimeSpan Length { get; }
        TimeSpan CurrentPosition { get; set; }
        ReadOnlyCollection<Matrix> BoneTransforms { get; }
        AvatarExpression Expression { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    /// <summary>
    /// A preset animation of a fixed length; the stand-in moves no bones.
    /// </summary>
    public class AvatarAnimation : IAvatarAnimation
    {
        private static readonly ReadOnlyCollection<Matrix> restPose =
            new ReadOnlyCollection<Matrix>(new Matrix[AvatarRenderer.BoneCount]);

        /// <summary>
        /// Every preset plays for the same length here.
        /// </summary>
        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
        }

        public TimeSpan Length { get { return TimeSpan.FromSeconds(2); } }
        public TimeSpan CurrentPosition { get; set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return restPose; } }
        public AvatarExpression Expression { get { return AvatarExpression.Neutral; } }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            if (position >= Length)
                position = loop ? TimeSpan.FromTicks(position.Ticks % Length.Ticks) : Length;
            CurrentPosition = position;
        }
    }

    public class AvatarRenderer
    {
        public const int BoneCount = 71;

        public AvatarRenderer(AvatarDescription avatarDescription) { }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression) { }
    }
}
