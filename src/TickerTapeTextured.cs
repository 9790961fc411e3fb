/*
 * Scrolls a texture drawn at half scale left by one pixel per Update call. It returns to its
 * starting X once the scaled image has fully left the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvaBash
{
    /// <summary>
    /// Textured Horizontal scroll effect
    /// </summary>
    public class TickerTapeTextured
    {
        private Texture2D texture;
        private Vector2 startPosition;
        private Vector2 position;

        private const int SPEED = 1;
        private const float SCALE = .5f;

        public TickerTapeTextured(Texture2D texture, Vector2 position)
        {
            this.texture = texture;
            // The given Y is treated as the bottom edge of the scaled image: a 64-pixel-high
            // texture at Y 400 is drawn from Y 368.
            this.position = new Vector2(position.X, position.Y - texture.Height * SCALE);
            startPosition = this.position;
        }

        public void Update(GameTime gameTime)
        {
            // update position
            position.X -= SPEED;
            // Wraps once the scaled width is off-screen: a 256-pixel-wide texture resets when X
            // reaches -128.
            if (position.X <= 0 - texture.Width * SCALE)
            {
                position.X = startPosition.X;
            }
        }

        public void Draw(GameTime gameTime, ref SpriteBatch spritebatch)
        {
            // display the texture
            spritebatch.Draw(texture, position, null, Color.White, 0f, Vector2.Zero, SCALE, SpriteEffects.None, 0f);
        }
    }
}
