/*
 * Editor-creatable asset grouping one hero and one enemy with arrays of interactables and of
 * floor, wall and intersection cells.
 */
using UnityEngine;

namespace ThePrincess.Core
{
    [CreateAssetMenu(menuName = "ThePrincess/Add content pack", order = 1)]
    public class ContentPack : ScriptableObject
    {
        public Hero Heroes;
        public Enemy Enemies;

        public InteractableBase[] Interactables;
        public CellBase[] Floor;
        public CellBase[] HorizontalWalls;
        public CellBase[] VerticalWalls;
        public CellBase[] WallsIntersections;
    }
}
