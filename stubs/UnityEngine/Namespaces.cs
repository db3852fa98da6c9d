// Stand-in for namespaces src imports but takes nothing from (their packages are not on this machine): they only need to exist.

namespace UnityEngine.Rendering
{
    static class NamespaceMarker { }
}

namespace Unity.Jobs.LowLevel.Unsafe
{
    static class NamespaceMarker { }
}

namespace DarkTonic.MasterAudio
{
    static class NamespaceMarker { }
}
