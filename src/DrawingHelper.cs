/*
 * Drawing helpers that replace a color's alpha, step a point along a circular path, and draw text
 * over a stack of offset shadow copies so it looks raised.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvaBash
{
    public class DrawingHelper
    {
        public static Color FadeColor(Color baseColor, float FadeValue)
        {
            // FadeValue is cast straight to byte, so it is expected in 0 to 255; red, green and
            // blue are kept unchanged.
            var color = new Color(baseColor.R, baseColor.G, baseColor.B, (byte)FadeValue);

            return color;
        }

        public void MoveInCircle(ref Vector2 starPos, ref float angle, int radius)
        {
            // The step direction turns 0.1 radians per call, so repeated calls trace a circle.
            starPos.X = starPos.X - (float)(radius * (Math.Cos(angle)));
            starPos.Y = starPos.Y + (float)(radius * (Math.Sin(angle)));
            angle -= (0.1f);
        }

        public static void Draw3DText(string theText, ref SpriteFont font, ref SpriteBatch spriteBatch, Vector2 position, Color fontColor)
        {
            Color _fontShadowColor = new Color(0, 0, 0, 20);

            // Ten faint black copies, then five gray ones, each one pixel further down and right,
            // leave the final text 15 pixels from position.
            for (int i = 0; i < 10; i++)
            {
                spriteBatch.DrawString(font, theText, position, _fontShadowColor);

                position.X += 1;
                position.Y += 1;     
            }

            _fontShadowColor = Color.Gray;

            for (int i = 0; i < 5; i++)
            {
                spriteBatch.DrawString(font, theText, position, _fontShadowColor);

                position.X += 1;
                position.Y += 1;
            }

            spriteBatch.DrawString(font, theText, position, fontColor);
        }
    }
}
