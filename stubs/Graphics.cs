// Stand-in for the XNA Framework 3.1 renderer (Microsoft.Xna.Framework.Graphics). Nothing is
// drawn: GraphicsDevice.Present() prints one line "frame N: ..." listing, in draw order, the text
// of each SpriteBatch.DrawString and the asset name of each texture drawn with SpriteBatch.Draw,
// an item drawn N times in a row (N > 1) printed once followed by " xN", whenever it differs from
// the last line printed. 3D models draw nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }

    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }

    public enum SaveStateMode { None, SaveState }

    public enum SpriteEffects { None, FlipHorizontally, FlipVertically }

    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }

    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public float AspectRatio { get { return Height == 0 ? 0 : (float)Width / Height; } }

        /// <summary>
        /// The stand-in's title-safe area is the viewport inset by a tenth on each side.
        /// </summary>
        public Rectangle TitleSafeArea
        {
            get { return new Rectangle(X + Width / 10, Y + Height / 10, Width - 2 * (Width / 10), Height - 2 * (Height / 10)); }
        }
    }

    public class GraphicsDevice
    {
        private readonly object sync = new object();
        private readonly List<string> drawn = new List<string>();
        private readonly List<int> times = new List<int>();
        private string lastPrinted;

        public GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height };
        }

        public Viewport Viewport { get; set; }

        public bool IsDisposed { get { return false; } }

        /// <summary>
        /// The game loop's frame count, printed with each screen line.
        /// </summary>
        public int Frame { get; set; }

        public void Clear(Color color) { }

        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }

        internal void Record(string item)
        {
            lock (sync)
            {
                if (drawn.Count > 0 && drawn[drawn.Count - 1] == item)
                {
                    times[times.Count - 1]++;
                }
                else
                {
                    drawn.Add(item);
                    times.Add(1);
                }
            }
        }

        public void Present()
        {
            lock (sync)
            {
                for (int i = 0; i < drawn.Count; i++)
                {
                    if (times[i] > 1)
                        drawn[i] += " x" + times[i];
                }
                string screen = string.Join(" | ", drawn);
                drawn.Clear();
                times.Clear();
                if (screen != lastPrinted)
                {
                    lastPrinted = screen;
                    Console.Out.WriteLine("frame " + Frame + ": " + screen);
                }
            }
        }
    }

    public class Texture2D
    {
        public Texture2D(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
        }

        public string Name { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    /// <summary>
    /// A font of fixed metrics: each character is CharacterWidth wide and each line LineSpacing high.
    /// </summary>
    public class SpriteFont
    {
        public const int CharacterWidth = 10;

        public int LineSpacing { get { return 20; } }

        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int widest = 0;
            foreach (string line in lines)
                widest = Math.Max(widest, line.Length);
            return new Vector2(widest * CharacterWidth, lines.Length * LineSpacing);
        }
    }

    public class SpriteBatch
    {
        private readonly GraphicsDevice device;

        public SpriteBatch(GraphicsDevice graphicsDevice) { device = graphicsDevice; }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }

        public void End() { }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            DrawTexture(texture);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            DrawTexture(texture);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            DrawTexture(texture);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            DrawTexture(texture);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            device.Record(text.Replace("\n", "\\n"));
        }

        private void DrawTexture(Texture2D texture)
        {
            device.Record("<" + texture.Name + ">");
        }
    }

    public class ModelBone
    {
        public int Index { get; set; }
    }

    public class BasicEffect
    {
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public void EnableDefaultLighting() { }
    }

    public class ModelMesh
    {
        public List<BasicEffect> Effects { get; } = new List<BasicEffect>();
        public ModelBone ParentBone { get; set; }

        public void Draw() { }
    }

    /// <summary>
    /// A blank model: no bones and no meshes, so drawing it draws nothing.
    /// </summary>
    public class Model
    {
        public List<ModelBone> Bones { get; } = new List<ModelBone>();
        public List<ModelMesh> Meshes { get; } = new List<ModelMesh>();

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms) { }
    }
}
