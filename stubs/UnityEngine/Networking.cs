// Stand-in for the Unity engine's UnityEngine.Networking namespace. The scripts only import it
// (one using directive) and call nothing in it, so it holds just the request type's name.
namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest
    {
    }
}
