using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvaBash
{
    /// <summary>
    /// Draws the shared background behind the menus. It stays on when other screens cover it.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Passing false for coveredByOtherScreen keeps the background from transitioning off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            spriteBatch.Draw(ScreenManager.BackgroundTexture, ScreenManager.ViewPortRect,
                             new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha));
            spriteBatch.End();
        }
    }
}
