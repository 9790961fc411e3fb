using System;
using System.Collections.Generic;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvaBash
{
    /// <summary>
    /// The animations an avatar plays. The game screens compare these by number: Idle1 to Idle5
    /// are 0 to 4, Applaud 5 and Commiserate1 6.
    /// </summary>
    public enum AnimationType
    {
        Idle1 = 0,
        Idle2 = 1,
        Idle3 = 2,
        Idle4 = 3,
        Idle5 = 4,
        Applaud = 5,
        Commiserate1 = 6,
        Commiserate2 = 7,
        Commiserate3 = 8,
        Celebrate1 = 9,
        Celebrate2 = 10,
        Celebrate3 = 11,
        Run = 12,
        Faint = 13,
        Laugh = 14
    }

    /// <summary>
    /// The side the left stick last crossed to in a waggle.
    /// </summary>
    public enum LastStickDirection
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// The mark over an avatar's head after an answer.
    /// </summary>
    public enum Statuses
    {
        None,
        Tick,
        Cross
    }

    /// <summary>
    /// A player's avatar, or a computer player's, with the state the game screens keep for it.
    /// </summary>
    public class AvatarDude
    {
        #region Fields

        public string GamerTag;
        public Texture2D GamerPic;
        public AvatarDescription Description;

        public Vector3 Position;
        public Vector3 Rotation;
        public float Scale = 1.0f;

        public float Speed;
        public int Cash;

        /// <summary>
        /// Walk and run.
        /// </summary>
        public CustomAvatarAnimationPlayer[] CustomAnimations = new CustomAvatarAnimationPlayer[2];
        public AvatarAnimation[] IdleAnimations = new AvatarAnimation[5];

        public bool MoveThisUpdate;
        public bool EndOfAnimation;
        public bool AnswerLockedIn;
        public Statuses Status = Statuses.None;
        public float TimeToAnswer;
        public float ElapsedTimeToAnswer;
        public List<Buttons> ButtonsPressed = new List<Buttons>();
        public Buttons? LastButton;
        public LastStickDirection LastStickMovement = LastStickDirection.None;

        AvatarRenderer renderer;
        IAvatarAnimation animation;
        AnimationType currentType;
        TimeSpan playedFor;

        static Random random = new Random();

        #endregion

        public AvatarDude(string gamerTag, Vector3 position, AvatarDescription description)
        {
            GamerTag = gamerTag;
            Position = position;
            Description = description;
            renderer = new AvatarRenderer(description);
        }

        /// <summary>
        /// A computer player's avatar; it is built and played like a player's.
        /// </summary>
        public AvatarDude(string gamerTag, Vector3 position, AvatarDescription description, bool computerPlayer)
            : this(gamerTag, position, description)
        {
        }

        /// <summary>
        /// Setting the type starts that animation from its beginning.
        /// </summary>
        public AnimationType CurrentType
        {
            get { return currentType; }
            set
            {
                currentType = value;
                animation = GetAnimation(value);
                animation.CurrentPosition = TimeSpan.Zero;
                playedFor = TimeSpan.Zero;
            }
        }

        IAvatarAnimation GetAnimation(AnimationType type)
        {
            switch (type)
            {
                case AnimationType.Idle1:
                case AnimationType.Idle2:
                case AnimationType.Idle3:
                case AnimationType.Idle4:
                case AnimationType.Idle5:
                    return IdleAnimations[(int)type];
                case AnimationType.Run:
                    return CustomAnimations[1];
                case AnimationType.Applaud:
                    return new AvatarAnimation(AvatarAnimationPreset.Clap);
                case AnimationType.Celebrate1:
                    return new AvatarAnimation(AvatarAnimationPreset.Celebrate);
                case AnimationType.Celebrate2:
                    return new AvatarAnimation(AvatarAnimationPreset.Wave);
                case AnimationType.Celebrate3:
                    return new AvatarAnimation(AvatarAnimationPreset.Clap);
                case AnimationType.Commiserate1:
                    return new AvatarAnimation(AvatarAnimationPreset.Cry);
                case AnimationType.Commiserate2:
                    return new AvatarAnimation(AvatarAnimationPreset.Shrug);
                case AnimationType.Commiserate3:
                    return new AvatarAnimation(AvatarAnimationPreset.Sigh);
                case AnimationType.Faint:
                    return new AvatarAnimation(AvatarAnimationPreset.Faint);
                default:
                    return new AvatarAnimation(AvatarAnimationPreset.Laugh);
            }
        }

        public void PlayRandomIdle()
        {
            CurrentType = (AnimationType)random.Next((int)AnimationType.Idle5 + 1);
        }

        /// <summary>
        /// Turns the avatar to face the direction of a non-zero movement input, stick down facing
        /// the camera; a zero input leaves it as it is.
        /// </summary>
        public void UpdateAvatarMovement(GameTime gameTime, Vector2 move)
        {
            if (move != Vector2.Zero)
            {
                Rotation.Y = (float)Math.Atan2(move.X, -move.Y);
            }
        }

        /// <summary>
        /// Advances the animation, looping it when loop is set, and places the renderer for the
        /// camera. EndOfAnimation is raised each time the animation reaches its end; a faint or a
        /// laugh then goes back to running.
        /// </summary>
        public void Update(GameTime gameTime, Camera3D camera, float aspectRatio, bool loop)
        {
            animation.Update(gameTime.ElapsedGameTime, loop);
            playedFor += gameTime.ElapsedGameTime;

            if (playedFor >= animation.Length)
            {
                playedFor = TimeSpan.Zero;
                EndOfAnimation = true;

                if (currentType == AnimationType.Faint || currentType == AnimationType.Laugh)
                {
                    CurrentType = AnimationType.Run;
                }
            }

            renderer.World = Matrix.CreateScale(Scale) * Matrix.CreateRotationY(Rotation.Y) * Matrix.CreateTranslation(Position);
            renderer.View = Matrix.CreateLookAt(camera.Position, camera.Target, camera.Up);
            renderer.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 0.01f, 1000.0f);
        }

        public void Draw(GameTime gameTime, bool player)
        {
            renderer.Draw(animation.BoneTransforms, animation.Expression);
        }
    }
}
