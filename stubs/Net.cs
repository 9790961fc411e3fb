// Stand-in for the XNA Framework 3.1 networking types that the loading screen names. No session
// is ever created here.
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionState { Creating, Lobby, Playing, Ended }

    public class NetworkSession
    {
        private NetworkSession() { }

        public NetworkSessionState SessionState { get; private set; }

        public void Update() { }
    }
}
