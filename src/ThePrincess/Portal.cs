/*
 * Teleports the hero between portals of the same group. In Start, each unlinked portal finds
 * another portal in its group and links the pair both ways. Interact warps the hero to the linked
 * portal's cell. When animated, it plays a sound and an effect at the entry, then halfway through
 * the hero's warp time an effect at the exit.
 */
using UnityEngine;
using ThePrincess.Core;

namespace ThePrincess
{
    public class Portal : InteractableBase
    {
        public PortalGroup Group;
        public ParticleSystem WarpEffect;
        public AudioSource WarpSfx;
        private Transform _linkTo;

        public override bool Interact(Hero hero, Hero.ActionType action, bool animate)
        {
            // Without a link nothing happens, but the method still returns true, as an active
            // portal does.
            if (isActiveAndEnabled && _linkTo != null)
            {
                var pos = _linkTo.position;
                // The cast truncates toward zero. The linked portal sits at its cell's centre
                // (n + .5), so 2.5 gives cell 2.
                int x = (int)pos.x, y = (int)pos.y;
                if (animate)
                {
                    if (WarpSfx != null)
                    {
                        var source = Instantiate(WarpSfx);
                        source.Play();
                        Destroy(source.gameObject, WarpSfx.clip.length);
                    }
                    // first particles appear near entering
                    InstantiateEnterEffect();
                    // second particles will be appear near leaving
                    Invoke("InstantiateExitEffect", hero.WarpAnimationTime / 2);
                }
                hero.WarpTo(x, y, animate);
            }
            return true;
        }
        protected override void Start()
        {
            base.Start();
            // The portal is drawn one sorting order above its default.
            MainRenderer.sortingOrder += 1;
            if (_linkTo == null)
            {
                var portals = FindObjectsOfType<Portal>();
                for (int i = 0; i < portals.Length; i++)
                {
                    // With more than two portals in a group, each match overwrites the link, so
                    // the last one found wins. Portals whose Start runs later are already linked
                    // and skip this search.
                    if (Group == portals[i].Group && portals[i] != this)
                    {
                        _linkTo = portals[i].transform;
                        portals[i]._linkTo = transform;
                    }
                }
            }
        }
        private void InstantiateEnterEffect()
        {
            if (WarpEffect != null)
            {
                var effect = Instantiate(WarpEffect, gameObject.transform);
                Destroy(effect.gameObject, effect.main.duration);
            }
        }
        private void InstantiateExitEffect()
        {
            if (WarpEffect != null && _linkTo != null)
            {
                var effect = Instantiate(WarpEffect, _linkTo);
                Destroy(effect.gameObject, effect.main.duration);
            }
        }
    }
}
