namespace ThePrincess.Core
{
    /// <summary>
    /// One step of a hero's path: the cell to reach, the move that leads there, and the floor
    /// position the hero has once it stands on that cell.
    /// </summary>
    public struct PathPoint
    {
        public CellBase Cell;
        public Hero.ActionType Direction;
        public int X;
        public int Y;
    }
}
