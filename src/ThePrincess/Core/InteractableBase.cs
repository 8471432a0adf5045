namespace ThePrincess.Core
{
    /// <summary>
    /// An object standing on a cell that acts on a hero passing through it.
    /// </summary>
    public abstract class InteractableBase : CellBase
    {
        /// <summary>
        /// The kind of wall this object stands on.
        /// </summary>
        public WallOrientations ForWallType;

        /// <summary>
        /// Acts on the hero that reaches this object. GameField calls it on a hidden copy of the
        /// hero with animate false to work out the path; the hero calls it again with animate true
        /// when it gets here.
        /// </summary>
        /// <returns>False when the object stops the hero here.</returns>
        public abstract bool Interact(Hero hero, Hero.ActionType action, bool animate);

        /// <summary>
        /// An object never blocks by itself: Interact decides whether the hero goes on.
        /// </summary>
        public override bool Walkable(Hero hero)
        {
            return true;
        }
    }
}
