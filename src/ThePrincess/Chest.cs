using System.Linq;
using TalbeNex;
using ThePrincess.Core;
using UnityEngine;

namespace ThePrincess
{
    /// <summary>
    /// A chest the princess collects on her way. Undo shows it again.
    /// </summary>
    public class Chest : InteractableWithUndo
    {
        public override bool Interact(Hero hero, Hero.ActionType action, bool animate)
        {
            // Only the princess collects, and only when she really passes (animated), not while
            // GameField works out the path on her copy.
            if (animate && isActiveAndEnabled && !(hero is Enemy))
            {
                gameObject.SetActive(false);

                var level = Level.CurrentLevel;
                if (level != null)
                {
                    // Hidden chests of the board are the ones collected in this run; the
                    // statistics keep the best run.
                    var collected = ExtensionMethods.FindObjectsOfTypeAtSceneAll<Chest>().Count(chest => !chest.gameObject.activeSelf);
                    level.Statistics.ChestCollected = Mathf.Max(level.Statistics.ChestCollected, collected);
                    level.SaveStatistics();
                }
            }

            // A chest never stops the hero.
            return true;
        }
    }
}
