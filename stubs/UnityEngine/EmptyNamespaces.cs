// Stand-in for the engine namespaces UnityEngine.SocialPlatforms, UnityEngine.iOS and UnityEngine.Assertions: named by using directives only, so each holds one internal placeholder.
namespace UnityEngine.SocialPlatforms { internal static class NamespacePlaceholder { } }
namespace UnityEngine.iOS { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
