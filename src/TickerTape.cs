/*
 * Scrolls one line of text left by one pixel per Update call, regardless of elapsed time. Once the
 * whole text has passed the left edge, it jumps back to its starting X.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvaBash
{
    /// <summary>
    /// Just text scrolling effect
    /// </summary>
    public class TickerTape
    {
        private string text;
        private Vector2 startPosition;
        private Vector2 position;

        private const int SPEED = 1;

        public TickerTape(string text, Vector2 position)
        {
            this.text = text;
            this.position = position;
            startPosition = position;
        }

        public void Update(GameTime gameTime, ref SpriteFont font)
        {
            // update position
            position.X -= SPEED;
            // The font is measured on each call, so the wrap point follows the font passed in. For
            // example, 200-pixel-wide text starting at X 640 wraps after 840 updates.
            if (position.X <= 0 - font.MeasureString(text).X)
            {
                position.X = startPosition.X;
            }
        }

        public void Draw(GameTime gameTime, ref SpriteBatch spritebatch, ref SpriteFont font)
        {
            // display the text
            spritebatch.DrawString(font, text, position, Color.Black);


        }
    }
}
