// Stand-in for UnityEngine.Canvas (a plain Behaviour; nothing is rendered).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
