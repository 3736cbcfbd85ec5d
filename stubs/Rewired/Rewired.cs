// Stand-in for the Rewired input library, written for this project: the scripts import the namespace but use
// nothing from it. A namespace only exists for a referencing project when it holds a type, so it holds one
// internal marker type (no Rewired names).
namespace Rewired
{
	internal static class NamespaceMarker { }
}
