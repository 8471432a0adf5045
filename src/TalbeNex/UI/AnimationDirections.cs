namespace TalbeNex.UI
{
    /// <summary>
    /// Which way a menu is animating: not at all, in (showing) or out (hiding).
    /// </summary>
    public enum AnimationDirections
    {
        Stopped,
        In,
        Out,
    }
}
