// Stand-in for Unity's UnityEngine.Assertions namespaces: only `using` lines name them, and a namespace reaches another assembly only through a type in it.
namespace UnityEngine.Assertions { internal static class Namespace { } }
namespace UnityEngine.Assertions.Comparers { internal static class Namespace { } }
