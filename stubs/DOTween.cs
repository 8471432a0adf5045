// Stand-in for the DOTween tweening library: the scripts only name its namespace.
namespace DG.Tweening
{
    internal static class DOTween
    {
    }
}
