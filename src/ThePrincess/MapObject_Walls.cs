/*
 * Wall cells and a fire hazard. Plain walls block the hero while active and enabled. The
 * horizontal and vertical random walls copy one random prefab's identifier and sprite, then set
 * their orientation. The fire wall kills the hero on interaction, plays effects when animated, and
 * tells the caller whether the hero moves.
 */
using UnityEngine;
using ThePrincess.Core;

namespace ThePrincess
{
    public class SimpleWall : CellBase
    {
        public override bool Walkable(Hero hero)
        {
            // This is the reverse of floors: a wall that is disabled or inactive lets the hero
            // pass.
            return !isActiveAndEnabled;
        }
        protected override void Awake()
        {
            base.Awake();
            IsWall = true;
        }
    }

    public class SimpleRandomHorizontalWall : SimpleWall
    {
        public SimpleWall[] Prefabs;
        public bool RandomizeOnAwake = true;

        protected override void Awake()
        {
            base.Awake();
            if (RandomizeOnAwake && Prefabs != null && Prefabs.Length > 0)
            {
                // Random.Range with integers excludes the upper bound, so three prefabs give index
                // 0, 1 or 2.
                var index = Random.Range(0, Prefabs.Length);
                Identifier = Prefabs[index].Identifier;
                MainRenderer.sprite = Prefabs[index].MainRenderer.sprite;
                RandomizeOnAwake = false;
            }
            // Orientation is set outside the randomize check, so it is set again on every Awake.
            WallOrientation = WallOrientations.Horizontal;
        }
    }
    public class SimpleRandomVerticalWall : SimpleWall
    {
        public SimpleWall[] Prefabs;
        public bool RandomizeOnAwake = true;

        protected override void Awake()
        {
            base.Awake();
            if (RandomizeOnAwake && Prefabs != null && Prefabs.Length > 0)
            {
                var index = Random.Range(0, Prefabs.Length);
                Identifier = Prefabs[index].Identifier;
                MainRenderer.sprite = Prefabs[index].MainRenderer.sprite;
                RandomizeOnAwake = false;
            }
            WallOrientation = WallOrientations.Vertical;
        }
    }

    public class TwoSideFireWall : InteractableBase
    {
        public GameObject StopEffectH;
        public GameObject StopEffectV;
        public AudioSource StopSfx;
        public float StopAnimationTime = 1f;

        public override bool Interact(Hero hero, Hero.ActionType action, bool animate)
        {
            // When the fire is inactive or disabled, the hero passes untouched and the method
            // returns true.
            if (isActiveAndEnabled)
            {
                hero.Kill(animate);
                if (animate)
                {
                    // ForWallType picks the fire effect. Any other value spawns no effect but
                    // still plays the sound.
                    switch (ForWallType)
                    {
                        case WallOrientations.Horizontal:
                            if (StopEffectH != null)
                                Destroy(Instantiate(StopEffectH, hero.transform.position, Quaternion.identity), StopAnimationTime);   // spawn horizontal Fire
                            break;
                        case WallOrientations.Vertical:
                            if (StopEffectV != null)
                                Destroy(Instantiate(StopEffectV, hero.transform.position, Quaternion.identity), StopAnimationTime);    // spawn vertical Fire
                            break;
                    }
                    if (StopSfx != null)
                    {
                        // The sound source is cloned so it plays on its own object, which is
                        // destroyed after the clip's length.
                        var source = Instantiate(StopSfx);
                        source.Play();
                        Destroy(source.gameObject, StopSfx.clip.length);
                    }
                }
                return false; // Not moving
            }
            return true; // Moving
        }
    }
}
