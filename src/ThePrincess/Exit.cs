using ThePrincess.Core;

namespace ThePrincess
{
    /// <summary>
    /// The way out of the level: the hero that reaches it wins and stops there.
    /// </summary>
    public class Exit : InteractableBase
    {
        public override bool Interact(Hero hero, Hero.ActionType action, bool animate)
        {
            // A disabled exit is passed like a plain floor.
            if (isActiveAndEnabled)
            {
                hero.Win(animate);
                return false;
            }

            return true;
        }
    }
}
