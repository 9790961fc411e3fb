using Microsoft.Xna.Framework.Graphics;

namespace AvaBash
{
    /// <summary>
    /// Layout guide for the game screens. The screens only create it.
    /// </summary>
    class RuleOfThirds
    {
        public RuleOfThirds(GraphicsDevice graphicsDevice)
        {
        }
    }
}
