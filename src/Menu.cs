using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvaBash
{
    /// <summary>
    /// The player who chose the entry, for the menu's select and cancel events.
    /// </summary>
    class SelectEventArgs : PlayerIndexEventArgs
    {
        public SelectEventArgs(PlayerIndex playerIndex)
            : base(playerIndex, false)
        {
        }
    }

    /// <summary>
    /// One entry of a menu, drawn at its own position.
    /// </summary>
    class MenuItem
    {
        public delegate void EventHandler(object sender, SelectEventArgs e);

        public event EventHandler OnSelect;
        public event EventHandler OnCancel;

        public Vector2 Position;
        public string Text = "";
        public string Description = "";

        public MenuItem(Vector2 position)
        {
            Position = position;
        }

        internal void Select(PlayerIndex playerIndex)
        {
            if (OnSelect != null)
                OnSelect(this, new SelectEventArgs(playerIndex));
        }

        internal void Cancel(PlayerIndex playerIndex)
        {
            if (OnCancel != null)
                OnCancel(this, new SelectEventArgs(playerIndex));
        }
    }

    /// <summary>
    /// A titled list of entries with one selected, the first at the start. Moving past either end
    /// wraps round. While IsActive is false, selecting and cancelling do nothing.
    /// </summary>
    class Menu
    {
        /// <summary>
        /// Each entry's text is drawn this far to the right of its texture's left edge.
        /// </summary>
        const float TEXTINDENT = 20;

        public bool IsActive = true;

        string title;
        SpriteFont font;
        List<MenuItem> items = new List<MenuItem>();
        int selected;

        public Menu(string title, SpriteFont font)
        {
            this.title = title;
            this.font = font;
        }

        public void AddMenuItem(MenuItem item)
        {
            items.Add(item);
        }

        public void NextMenuItem()
        {
            selected = (selected + 1) % items.Count;
        }

        public void PreviousMenuItem()
        {
            selected = (selected + items.Count - 1) % items.Count;
        }

        public void SelectMenuItem(PlayerIndex playerIndex)
        {
            if (IsActive)
                items[selected].Select(playerIndex);
        }

        public void CancelMenuItem(PlayerIndex playerIndex)
        {
            if (IsActive)
                items[selected].Cancel(playerIndex);
        }

        /// <summary>
        /// Nothing in the menu moves over time.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the title, each entry on the selected or not-selected texture, and the selected
        /// entry's description. The screen has ended its own sprite batch before this.
        /// </summary>
        public void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref Texture2D selectedTexture, ref Texture2D notSelectedTexture)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            // The title sits a line above the first entry.
            Vector2 titlePosition = items[0].Position;
            titlePosition.Y -= font.LineSpacing;
            spriteBatch.DrawString(font, title, titlePosition, Color.White);

            for (int i = 0; i < items.Count; i++)
            {
                Texture2D texture = i == selected ? selectedTexture : notSelectedTexture;
                spriteBatch.Draw(texture, items[i].Position, Color.White);
                spriteBatch.DrawString(font, items[i].Text, items[i].Position + new Vector2(TEXTINDENT, 0),
                                       i == selected ? Color.Yellow : Color.White);
            }

            // The description goes under the last entry.
            MenuItem last = items[items.Count - 1];
            spriteBatch.DrawString(font, items[selected].Description,
                                   last.Position + new Vector2(0, selectedTexture.Height * 0.3f), Color.White);

            spriteBatch.End();
        }
    }
}
