// Stand-in for UnityEngine.SceneManagement and UnityEngine.Serialization, written for this project: the scripts
// import both namespaces but use nothing from them. A namespace only exists for a referencing project when it
// holds a type, so each holds one internal marker type.
namespace UnityEngine.SceneManagement
{
	internal static class NamespaceMarker { }
}

namespace UnityEngine.Serialization
{
	internal static class NamespaceMarker { }
}
