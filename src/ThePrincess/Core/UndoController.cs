using System.Collections.Generic;
using TalbeNex;
using UnityEngine;

namespace ThePrincess.Core
{
    /// <summary>
    /// Keeps, for each of the last GameField.MaxUndoCount moves, an inactive copy of the hero made
    /// before the move and the states of the objects the move changed.
    /// </summary>
    public class UndoController : MonoBehaviour
    {
        private readonly List<SavedMove> _moves = new List<SavedMove>();

        /// <summary>
        /// Saves an inactive copy of the hero as it is before the move.
        /// </summary>
        public void Add(Hero hero, int move)
        {
            var saved = GetSavedMove(move);
            saved.Hero.DestroyGameObject();

            var copy = Instantiate(hero.gameObject, hero.transform.parent, true);
            copy.SetActive(false);
            saved.Hero = copy.GetComponent<Hero>();
        }

        /// <summary>
        /// Saves whether the object is shown before the move; the first state saved for a move
        /// stays.
        /// </summary>
        public void Add(InteractableWithUndo interactable, int move)
        {
            var saved = GetSavedMove(move);

            if (!saved.States.ContainsKey(interactable))
            {
                saved.States.Add(interactable, interactable.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Puts back the object states saved for the newest move and hands back the hero saved
        /// for it, or null when nothing is saved. The animate flag is not used here.
        /// </summary>
        public Hero Undo(bool animate)
        {
            if (_moves.Count == 0)
            {
                return null;
            }

            var saved = _moves[_moves.Count - 1];
            _moves.RemoveAt(_moves.Count - 1);

            foreach (var state in saved.States)
            {
                if (state.Key != null)
                {
                    state.Key.gameObject.SetActive(state.Value);
                }
            }

            return saved.Hero;
        }

        public void ClearHistory()
        {
            foreach (var saved in _moves)
            {
                saved.Hero.DestroyGameObject();
            }

            _moves.Clear();
        }

        /// <summary>
        /// The record of that move, made when missing. The oldest record goes once more than
        /// GameField.MaxUndoCount moves are kept.
        /// </summary>
        private SavedMove GetSavedMove(int move)
        {
            var saved = _moves.Find(item => item.Move == move);

            if (saved == null)
            {
                saved = new SavedMove { Move = move };
                _moves.Add(saved);

                if (_moves.Count > GameField.MaxUndoCount)
                {
                    _moves[0].Hero.DestroyGameObject();
                    _moves.RemoveAt(0);
                }
            }

            return saved;
        }

        private class SavedMove
        {
            public int Move;
            public Hero Hero;
            public readonly Dictionary<InteractableWithUndo, bool> States = new Dictionary<InteractableWithUndo, bool>();
        }
    }
}
