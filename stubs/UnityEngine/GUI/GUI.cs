// Stand-in for the game engine: the immediate-mode GUI (GUI.*); what it draws is recorded per frame.
namespace UnityEngine {
    public static partial class GUI {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
    }
}
