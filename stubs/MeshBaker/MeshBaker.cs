// Stand-in for the Mesh Baker plug-in: only its namespace, which one file imports and uses nothing from
// (a namespace reaches another assembly only through a type in it, hence the marker).
namespace DigitalOpus.MB.Core
{
	internal static class NamespaceMarker
	{
	}
}
