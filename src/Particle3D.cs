using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvaBash
{
    /// <summary>
    /// 3D launching parcticle effect, new for 0.2
    /// </summary>
    public class Particles3D
    {
        private const float GRAVITY = 0.981f;
        private const float SPEED = 20.0f;
        private const float TERMINALVELOCITY = 5.4f;

        /// <summary>
        /// The elements that will be popping out
        /// </summary>
        public List<Object3D> Models = new List<Object3D>();
        /// <summary>
        /// The class for generating random data
        /// </summary>
        private Random random = new Random();

        

        #region " Updating sub "

        public void Update(GameTime gameTime)
        {
            // how quickly these metal animations are fast
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < Models.Count; i++)
            {
                // Lessening life
                Models[i].Life -= delta;
                // remove if dead
                if (Models[i].Life <= 0)
                {
                    // Removing an entry shifts the list, so i is stepped back to revisit the same
                    // index.
                    Models.RemoveAt(i);
                    i--;
                }
                else
                {
                    // drop a bit
                    Models[i].Velocity.Y -= GRAVITY * delta;

                    // Velocity is a unit direction, and gravity acts on it before Speed scales it,
                    // so clamping to ±5.4 then multiplying by 20 caps the movement at 108 units
                    // per second.
                    Models[i].Velocity.Y = MathHelper.Clamp(Models[i].Velocity.Y, -TERMINALVELOCITY, TERMINALVELOCITY);

                    // add velocity
                    Models[i].Position += (Models[i].Velocity * Models[i].Speed * delta);

                    // increasing alpha, up to fully opaque
                    Models[i].Alpha = (byte)Math.Min(Models[i].Alpha + 1, 255);
                }
            }

        }

        /// <summary>
        /// creates the appropriate amount of 3d objects
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="startPosition"></param>
        /// <param name="model"></param>
        public void ReleaseParticles(int amount, Vector3 startPosition, Model model)
        {
            // create new items
            for (int i = 0; i < amount; i++)
            {
                // creates new Object3D
                Object3D m = new Object3D();
                // set the position
                m.Position = startPosition;
                // assign the model
                m.Model = model;


                // random rotation
                m.Rotation = (float)random.NextDouble();

                // size the object and then shrink down by random factor, 1 or 2
                m.Scale = random.Next(1, 3) / 45f;

                // assign new vector
                m.Velocity = RandomVector3();

                // The upper bound is exclusive, so each particle lives 1 or 2 seconds.
                m.Life = random.Next(1, 3);

                m.Speed = SPEED;

                Models.Add(m);
            }

        }

        /// <summary>
        /// Creates a random upward-pointing unit direction.
        /// </summary>
        /// <returns></returns>
        private Vector3 RandomVector3()
        {
            Vector3 retVal = Vector3.Zero;
            retVal.X = random.Next(-100, 100);
            // Y is always positive, from 50 to 99, so every particle starts with an upward
            // direction.
            retVal.Y = random.Next(50, 100);
            retVal.Z = random.Next(-100, 100);
            // After normalising, the length is 1, so the initial speed comes from Speed alone.
            retVal.Normalize();
            return retVal;
        }

        #endregion
    }

    /// <summary>
    /// data structure for 3d object elements
    /// </summary>
    public class Object3D
    {
        //Properties

        /// <summary>
        /// the model type
        /// </summary>
        public Model Model;
        /// <summary>
        /// the position in 3d space
        /// </summary>
        public Vector3 Position = Vector3.Zero;
        /// <summary>
        /// The current rotation
        /// </summary>
        public float Rotation;
        /// <summary>
        /// The scale of the model
        /// </summary>
        public float Scale = 1.0f;

        /// <summary>
        /// The velocity, a vector.
        /// </summary>
        public Vector3 Velocity;
        /// <summary>
        /// the speed which can change
        /// </summary>
        public float Speed = 1.0f;
        /// <summary>
        /// the amount of time before it fades away ofr reset
        /// </summary>
        public float Life = 1.0f;
        /// <summary>
        /// the opacity roshow
        /// </summary>
        public byte Alpha = 255;

    }
}
