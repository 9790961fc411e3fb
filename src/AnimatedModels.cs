#region File Description
//-----------------------------------------------------------------------------
// Animated Models
#endregion

#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AvaBash
{
    /// <summary>
    /// Animates a set of falling, spinning dollar bills. Each bill steps through seven loaded
    /// models at its own frame rate, falls at its own speed, drifts sideways and rotates. Update
    /// and Draw do nothing unless IsRunning is set. LoadContent must run before Draw, because the
    /// model array starts with empty slots. When a bill falls below the end height, Update removes
    /// it and appends a new one from NewModelEntity, so the number of bills stays at the count
    /// given to the constructor.
    /// </summary>
    public class AnimatedModels
    {       
        private const float MINSCALE = 0.01f;
        private const float MAXSCALE = 0.05f;
        private const float MINFPS = 4;
        private const float MAXFPS = 16;
        private const float MINGRAVITY = 2.5f;
        private const float MAXGRAVITY = 5;
        /// <summary>
        /// Rotation and sideways drift are scaled by this once per Update call, not by elapsed
        /// time, so their speed follows the update rate.
        /// </summary>
        private const float MOVEMENTSPEED = 0.2f;
        /// <summary>
        /// Bills start at 15.5 and are replaced below -4.9, a 20.4-unit fall that takes roughly 4
        /// to 8 seconds at 2.5 to 4.99 units per second.
        /// </summary>
        private const float STARTHEIGHT = 15.5f;
        private const float ENDHEIGHT = -4.9f;

        private List<ModelEntity> modelEntities = new List<ModelEntity>();

        private Random random;
        
        private Model[] tapeModels;

        public bool IsRunning;

        public AnimatedModels(int numEntities)
        {
            // The seven slots are filled by LoadContent, and CurrentIndex always stays between 0
            // and 6.
            tapeModels = new Model[7];

            random = new Random();

            for (int i = 0; i < numEntities; i++)
            {
                modelEntities.Add(NewModelEntity());
            }
        }

        public void LoadContent(ContentManager content)
        {
            for (int i = 0; i < 7; i++)
            {
                tapeModels[i] = content.Load<Model>(@"Assets\3DModels\particles\dollarbills\dollar_bill_frame_" + (i + 1));
            }
        }

        public void Update(GameTime gametime)
        {
            if (IsRunning)
            {
                float elapsedTime = (float)gametime.ElapsedGameTime.TotalSeconds;

                foreach (ModelEntity me in modelEntities)
                {
                    me.ElapsedTime += elapsedTime;

                    // Change model
                    if (me.ElapsedTime > 1 / me.FPS)
                    {
                        // With FPS 8 the frame advances once 0.125 s has built up. It wraps to 0
                        // after index 6. Resetting to 0 drops any leftover time, so the real rate
                        // runs slightly below FPS.
                        me.CurrentIndex++;

                        if (me.CurrentIndex > tapeModels.Length - 1)
                            me.CurrentIndex = 0;

                        me.ElapsedTime = 0;
                    }

                    //rotation
                    me.CurrentRotation += me.Rotation * MOVEMENTSPEED;

                    //gravity
                    me.CurrentPosition.Y -= me.MyGravity * elapsedTime;

                    //horizontal movement
                    me.CurrentPosition.X += me.XAxisFloatOffset * MOVEMENTSPEED;
                }

                // Removal happens in a separate indexed loop because changing the list inside the
                // foreach above would throw.
                for (int i = 0; i < modelEntities.Count; i++)
                {
                    if (modelEntities[i].CurrentPosition.Y < ENDHEIGHT)
                    {
                        modelEntities.RemoveAt(i);
                        // Stepping back rechecks the entry that shifted into this slot. The new
                        // bill appended at the end is also visited, but it starts at 15.5 and is
                        // kept.
                        i--;

                        // Add extra entity
                        modelEntities.Add(NewModelEntity());
                    }
                }
            }
        }

        public void Draw(GameTime gametime, Matrix view, Matrix projection)
        {
            if (IsRunning)
            {
                foreach (ModelEntity me in modelEntities)
                {
                    // This is a null model unless LoadContent has already run.
                    Model m = tapeModels[me.CurrentIndex];

                    Matrix[] transforms = new Matrix[m.Bones.Count];
                    m.CopyAbsoluteBoneTransformsTo(transforms);

                    foreach (ModelMesh mesh in m.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.EnableDefaultLighting();
                            // The model is scaled and rotated about its own origin before it is
                            // moved to its position.
                            effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(me.Scale) * Matrix.CreateFromYawPitchRoll(me.CurrentRotation.Y, me.CurrentRotation.X, me.CurrentRotation.Z) * Matrix.CreateTranslation(me.CurrentPosition);
                            effect.View = view;
                            effect.Projection = projection;
                        }
                        mesh.Draw();
                    }
                }
            }
        }

        private ModelEntity NewModelEntity()
        {
            ModelEntity me = new ModelEntity();
            // Next excludes its upper bound, so scale runs from 0.01 to 0.04 and fall speed from
            // 2.5 to 4.99 units per second.
            me.Scale = random.Next(1, 5) / 100f;
            me.MyGravity = random.Next(250, 500) / 100f;

            //Start at the top of the clouds
            me.CurrentPosition.Y = STARTHEIGHT;
            // X is an integer from -5 to 4, and Z is an integer from -15 to 14.
            me.CurrentPosition.X = random.Next(-5, 5);
            me.CurrentPosition.Z = random.Next(-15, 15);

            // This gives 4.0 to 15.9 frames per second.
            me.FPS = random.Next(40, 160) / 10f;

            int rnd = random.Next(2);
            switch (rnd)
            {
                // A coin flip picks the drift direction. The drift is under 0.5, or under 0.1
                // units per update after MOVEMENTSPEED.
                case 0: me.XAxisFloatOffset = (float)random.NextDouble() / 2; break;
                case 1: me.XAxisFloatOffset = -(float)random.NextDouble() / 2; break;
            }
            switch (random.Next(2))
            {
                // A second coin flip either tilts the bill by -20 to 19 degrees about X and spins
                // it about Y, or rolls it by 45 to 134 degrees about Z and spins it about X.
                // Either spin is under 0.2 radians per update.
                case 0:
                    me.CurrentRotation.X += MathHelper.ToRadians(random.Next(-20, 20));
                    me.Rotation.Y = (float)random.NextDouble();
                    break;

                case 1:
                    me.CurrentRotation.Z += MathHelper.ToRadians(random.Next(45, 135));
                    me.Rotation.X = (float)random.NextDouble();
                    break;
            }
            return me;
        }
    }

    /// <summary>
    /// NewModelEntity overwrites most of these defaults. CurrentIndex and ElapsedTime start at
    /// zero, and Rotation is the angle added each update.
    /// </summary>
    public class ModelEntity
    {
        public int CurrentIndex;
        public float ElapsedTime;

        public float XAxisFloatOffset;

        public Vector3 CurrentPosition = Vector3.Zero;
        public Vector3 CurrentRotation = Vector3.Zero;
        public Vector3 Rotation = Vector3.Zero;

        public float Scale = 1;
        public float FPS = 1;
        public float MyGravity = 9.81f;
    }
}
