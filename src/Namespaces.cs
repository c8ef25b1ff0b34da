// Namespaces the game's files import but from which no type is used: one empty declaration each.
namespace Valbezo.Experimental { internal static class NamespaceMarker { } }
namespace Valbezo.Platform { internal static class NamespaceMarker { } }
namespace Valbezo.Plugins { internal static class NamespaceMarker { } }
namespace Valbezo.Restrict { internal static class NamespaceMarker { } }
namespace Valbezo.ValbezoCore { internal static class NamespaceMarker { } }
namespace Plugins.Valbezo_Unity.EmbeddedTesting_T2T.Scripts.Runtime { internal static class NamespaceMarker { } }
namespace Utils { internal static class NamespaceMarker { } }
namespace UnityEngineExtensions { internal static class NamespaceMarker { } }
namespace UI { internal static class NamespaceMarker { } }
namespace SocialNetwork { internal static class NamespaceMarker { } }
namespace Config { internal static class NamespaceMarker { } }
