using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using AvaBash;

namespace AvaBash
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields
        public enum MsgBoxButtons { Yes, No, YesNo, Ok, Cancel, OkCancel };

        const int BUTTONADJUST = 10; // this is a fudge factor to make the msg box look better based on different hardware

        string message;

        string okButtonText;

        string cancelButtonText;

        // background texture of the message box
        Texture2D gradientTexture;

        MsgBoxButtons buttons;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the user presses the OK button
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization

        public MessageBoxScreen(string message, MsgBoxButtons buttons)
            : this(message, true, buttons) { }

        /// <summary>
        /// Constructors.
        /// </summary>        
        public MessageBoxScreen(string message, bool includeUsageText, MsgBoxButtons buttons)
        {
            // The trailing blank lines make the measured text taller, which leaves room inside the
            // box for the button row.
            this.message = message + "\n\n\n\n";
            this.buttons = buttons;

            // Yes and No alone still use Yes and No labels, while Ok, Cancel and OkCancel use Ok
            // and Cancel.
            switch (buttons)
            {
                case MsgBoxButtons.Yes:
                case MsgBoxButtons.No:
                case MsgBoxButtons.YesNo:
                    okButtonText = Resources.Yes;
                    cancelButtonText = Resources.No;
                    break;
                default:
                    okButtonText = Resources.Ok;
                    cancelButtonText = Resources.Cancel;
                    break;
            }

            // As a popup, this screen leaves the screens beneath it visible.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            // The shared Game.Content is used, so this screen must not unload it.
            ContentManager content = ScreenManager.Game.Content;
            //loading in the right texture for the message box.
            gradientTexture = content.Load<Texture2D>("Assets\\textures\\textbox");
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            PlayerIndex playerIndex;
            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // A select press is ignored, and the box stays open, when the buttons include no
                // ok option, for example No or Cancel.
                if (IncludeOk())
                {
                    // Raise the accepted event, then exit the message box.
                    if (Accepted != null)
                        Accepted(this, new PlayerIndexEventArgs(playerIndex, false));

                    ExitScreen();
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (IncludeCancel())
                {
                    // Raise the cancelled event, then exit the message box.
                    if (Cancelled != null)
                        Cancelled(this, new PlayerIndexEventArgs(playerIndex, false));

                    ExitScreen();
                }
            }
            else if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex) && Guide.IsTrialMode)
            {
                // start the market place for buying
                // check to see if the player is signed in and has marketplace availability
                if (playerIndex.PlayerCanBuy())
                {
                    Guide.ShowMarketplace(playerIndex);
                    ExitScreen();
                }
                else
                {
                    // When the player cannot buy, the box stays open while the sign-in guide is
                    // shown.
                    Guide.ShowSignIn(1, true); // either online or offline is fine
                }
            }
        }

        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // make sure our entries are in the right place before we draw them
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // This dims the screen behind to at most two thirds opacity.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // Center the message text in the viewport.
            Vector2 textSize = font.MeasureString(message);
            // The text is centred on the full viewport, not the title-safe area.
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            // Fade the popup alpha during transitions.
            Color color = new Color(255, 255, 255, TransitionAlpha);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);

            // Draw the message box text.
            spriteBatch.DrawString(font, message, textPosition, color);

            // button support
            float scale = 0.5f;
            Vector2 buttonVector = new Vector2(backgroundRectangle.X + BUTTONADJUST + BUTTONADJUST,
                backgroundRectangle.Y + backgroundRectangle.Height -
            ScreenManager.SmallA.Height * scale - BUTTONADJUST);
            if (IncludeOk())
            {
                ButtonHelper.Draw(ScreenManager.SmallA, okButtonText, spriteBatch, ButtonHelper.TextAlignment.Middle,
                    ButtonHelper.TextPosition.Right, buttonVector, ScreenManager.Font, Color.White, scale);
            }

            // The right button is placed using the width of the "No" label whatever the cancel
            // text actually is.
            Vector2 buttonVectorB = new Vector2(backgroundRectangle.X + backgroundRectangle.Width - 
                       ScreenManager.SmallB.Width * scale - ScreenManager.Font.MeasureString(Resources.No).X + BUTTONADJUST,
                backgroundRectangle.Y + backgroundRectangle.Height -
                    ScreenManager.SmallB.Height * scale - BUTTONADJUST);
            if (IncludeCancel())
            {
                ButtonHelper.Draw(ScreenManager.SmallB, cancelButtonText, spriteBatch, ButtonHelper.TextAlignment.Middle, ButtonHelper.TextPosition.Left,
                    buttonVectorB, ScreenManager.Font, Color.White, scale);
            }

            // trial mode, display
            if (Guide.IsTrialMode)
            {
                // The Buy button is centred horizontally between the ok and cancel buttons.
                Vector2 buttonVectorTrial = new Vector2(backgroundRectangle.X + backgroundRectangle.Width/2 - ScreenManager.SmallX.Width * scale/2,
                    backgroundRectangle.Y + backgroundRectangle.Height - ScreenManager.SmallB.Height * scale - BUTTONADJUST);
                ButtonHelper.Draw(ScreenManager.SmallX, Resources.Buy, spriteBatch, ButtonHelper.TextAlignment.MiddleTop,
                    ButtonHelper.TextPosition.Top, buttonVectorTrial, ScreenManager.Font, Color.White, scale);
            }

            spriteBatch.End();
        }

        private bool IncludeCancel()
        {
            return (buttons == MsgBoxButtons.Cancel || buttons == MsgBoxButtons.OkCancel ||
                buttons == MsgBoxButtons.No || buttons == MsgBoxButtons.YesNo);    
        }

        private bool IncludeOk()
        {
            return (buttons == MsgBoxButtons.Ok || buttons == MsgBoxButtons.OkCancel
                || buttons == MsgBoxButtons.Yes || buttons == MsgBoxButtons.YesNo);
        }


        #endregion
    }
}
