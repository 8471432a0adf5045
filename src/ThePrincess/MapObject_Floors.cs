/*
 * Floor cells the hero can walk on while the cell is active and enabled. The random variant copies
 * the identifier and sprite of one prefab, picked at random on its first Awake.
 */
using UnityEngine;
using ThePrincess.Core;

namespace ThePrincess
{
    public class SimpleFloor : CellBase
    {
        public override bool Walkable(Hero hero)
        {
            return isActiveAndEnabled;
        }
        protected override void Awake()
        {
            base.Awake();
            IsWall = false;
        }
    }

    public class SimpleRandomFloor : SimpleFloor
    {
        public SimpleFloor[] Prefabs;
        public bool RandomizeOnAwake = true;

        protected override void Awake()
        {
            base.Awake();
            // Clearing RandomizeOnAwake after one pick stops later Awakes from picking again,
            // including on clones of this object.
            if (RandomizeOnAwake && Prefabs != null && Prefabs.Length > 0)
            {
                var index = Random.Range(0, Prefabs.Length);
                Identifier = Prefabs[index].Identifier;
                MainRenderer.sprite = Prefabs[index].MainRenderer.sprite;
                RandomizeOnAwake = false;
            }
        }
    }
}
