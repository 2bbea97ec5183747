// Placeholder until the engine stand-in lands.
namespace UnityEngine { internal static class Placeholder { } }
