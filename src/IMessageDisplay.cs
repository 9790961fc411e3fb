using Microsoft.Xna.Framework;

namespace AvaBash
{
    /// <summary>
    /// A message overlay that the loading screen keeps updating and drawing while it loads, when
    /// the game's services hold one.
    /// </summary>
    interface IMessageDisplay
    {
        void Update(GameTime gameTime);
        void Draw(GameTime gameTime);
    }
}
