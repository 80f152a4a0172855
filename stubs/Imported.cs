// Stand-ins for namespaces the game's scripts import without using them, and for Visual
// Scripting's DoNotSerialize attribute: one plain type each.
namespace UnityEngine.UIElements { public class VisualElement { } }
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
namespace Unity.Collections { public struct FixedString64Bytes { } }
namespace Unity.Services.Lobbies { public static class LobbyService { } }

namespace Unity.VisualScripting
{
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public sealed class DoNotSerialize : System.Attribute { }
}
