/*
 * Four kinds of spot: no wall, horizontal, vertical, or an intersection.
 */
namespace ThePrincess.Core
{
    public enum WallOrientations
    {
        NotAWall,
        Horizontal,
        Vertical,
        Intersection,
    }
}
