using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AvaBash
{
    /// <summary>
    /// The game: a 1280 by 720 screen, the gamer services, and the screen manager starting on the
    /// background and the main menu.
    /// </summary>
    public class AvaBashGame : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public AvaBashGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            Content.RootDirectory = "Content";

            Components.Add(new GamerServicesComponent(this));

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new MenuScreen(), null);
        }
    }
}
