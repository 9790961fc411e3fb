using Microsoft.Xna.Framework;

namespace AvaBash
{
    /// <summary>
    /// One tree of a cluster: which of the three tree models, and where in the cluster.
    /// </summary>
    public class TreeCluster
    {
        public int Tree;
        public Vector3 Position;
    }
}
