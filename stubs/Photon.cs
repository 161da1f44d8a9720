// Stand-in for Photon PUN, the game's network library: only what the plug-in and the example call.
// It is not Photon and joins no room; the host sets both values.
namespace Photon.Realtime
{
    public class Player
    {
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static bool InRoom { get; set; }

        public static Photon.Realtime.Player LocalPlayer { get; set; }
    }
}
