// Replacement for the custom avatar animation code that the game names (namespace
// CustomAvatarAnimation), which cannot be had: animation data of keyframes, and a player that
// plays them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// One bone's transform from a given time on.
    /// </summary>
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    /// <summary>
    /// A custom animation as content loads it.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public string Name;
        public TimeSpan Length;
        public List<Keyframe> Keyframes = new List<Keyframe>();
    }

    /// <summary>
    /// Plays keyframes in time order: each bone holds the transform of its latest keyframe at or
    /// before the current position.
    /// </summary>
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        private readonly List<Keyframe> keyframes;
        private readonly Matrix[] transforms = new Matrix[AvatarRenderer.BoneCount];

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes)
        {
            Length = length;
            this.keyframes = new List<Keyframe>(keyframes);
            this.keyframes.Sort((a, b) => a.Time.CompareTo(b.Time));
            CurrentPosition = TimeSpan.Zero;
        }

        public TimeSpan Length { get; private set; }
        public TimeSpan CurrentPosition { get; set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return new ReadOnlyCollection<Matrix>(transforms); } }
        public AvatarExpression Expression { get { return AvatarExpression.Neutral; } }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            if (position >= Length)
                position = loop && Length > TimeSpan.Zero ? TimeSpan.FromTicks(position.Ticks % Length.Ticks) : Length;
            CurrentPosition = position;

            for (int i = 0; i < transforms.Length; i++)
                transforms[i] = Matrix.Identity;
            foreach (Keyframe keyframe in keyframes)
            {
                if (keyframe.Time > position)
                    break;
                transforms[keyframe.Bone] = keyframe.Transform;
            }
        }
    }
}
