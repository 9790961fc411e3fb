using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvaBash
{
    /// <summary>
    /// Draws a pad button icon with its label beside it.
    /// </summary>
    static class ButtonHelper
    {
        /// <summary>
        /// How the label lines up with the icon: Middle centres it on the icon's height, MiddleTop
        /// centres it on the icon's width.
        /// </summary>
        public enum TextAlignment
        {
            Middle,
            MiddleTop
        }

        /// <summary>
        /// Which side of the icon the label goes.
        /// </summary>
        public enum TextPosition
        {
            Right,
            Left,
            Top
        }

        /// <summary>
        /// Space between the icon and its label.
        /// </summary>
        const float GAP = 5;

        /// <summary>
        /// Draws the button at position and scale inside a sprite batch that the caller has begun.
        /// </summary>
        public static void Draw(Texture2D button, string text, SpriteBatch spriteBatch, TextAlignment alignment,
            TextPosition textPosition, Vector2 position, SpriteFont font, Color color, float scale)
        {
            Vector2 buttonSize = new Vector2(button.Width * scale, button.Height * scale);
            Vector2 textSize = font.MeasureString(text);

            spriteBatch.Draw(button, position, null, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);

            Vector2 textAt = position;
            switch (textPosition)
            {
                case TextPosition.Right:
                    textAt.X += buttonSize.X + GAP;
                    break;
                case TextPosition.Left:
                    textAt.X -= textSize.X + GAP;
                    break;
                case TextPosition.Top:
                    textAt.Y -= textSize.Y + GAP;
                    break;
            }

            switch (alignment)
            {
                case TextAlignment.Middle:
                    textAt.Y += (buttonSize.Y - textSize.Y) / 2;
                    break;
                case TextAlignment.MiddleTop:
                    textAt.X += (buttonSize.X - textSize.X) / 2;
                    break;
            }

            spriteBatch.DrawString(font, text, textAt, color);
        }
    }
}
