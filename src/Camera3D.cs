using Microsoft.Xna.Framework;

namespace AvaBash
{
    /// <summary>
    /// A named camera looking from Position at Target.
    /// </summary>
    public class Camera3D
    {
        public string Name = "";
        public Vector3 Position = Vector3.Zero;
        public Vector3 Target = Vector3.Zero;
        public Vector3 Up = Vector3.Up;
    }
}
