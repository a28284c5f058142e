// Stand-in for TextMeshPro: the client imports the namespace but uses nothing from it. A namespace only exists in the
// compiled assembly when it holds a type, hence the placeholder.
namespace TMPro
{
    internal static class TextMeshProStandIn
    {
    }
}
