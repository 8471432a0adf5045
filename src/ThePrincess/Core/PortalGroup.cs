namespace ThePrincess.Core
{
    /// <summary>
    /// Two portals of the same group are linked to each other.
    /// </summary>
    public enum PortalGroup
    {
        Red,
        Green,
        Blue,
        Yellow,
    }
}
