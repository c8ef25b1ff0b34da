// Stand-in for the A* path-finding plug-in: only its namespace, which two files import and use nothing from
// (a namespace reaches another assembly only through a type in it, hence the marker).
namespace Pathfinding
{
	internal static class NamespaceMarker
	{
	}
}
