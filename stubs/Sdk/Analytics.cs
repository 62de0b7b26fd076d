// Stand-in for UnityEngine.Analytics: src only imports the namespace.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
    }
}
