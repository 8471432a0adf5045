/*
 * Hero that starts one scripted action through the game field's path calculation in each Update
 * where it is ready, optionally looping the list.
 */
using DG.Tweening;
using TalbeNex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThePrincess.Core
{
	public class Enemy : Hero
	{
		// === SERIALIZED === //
		public bool IsFrozen;

		public bool Repeatedly;
		public List<ActionType> InitialActions;

		// === NON-SERIALIZED === //
		public int CurrentActionIndex = 0;

		private List<ActionType> _initialActions;


		// Стороннее взаимодействие
		public override bool IsReady => base.IsReady && !IsFrozen;


        protected virtual void Start()
        {
			_initialActions = InitialActions;
		}

        protected override void Update()
        {
	        // A frozen enemy skips the base update and is also never ready, so it starts no
	        // action.
	        if (!IsFrozen) base.Update();

			if(IsReady && _initialActions != null && _initialActions.Count > 0 && CurrentActionIndex < _initialActions.Count && GameField.Instance != null)
            {
                StartCoroutine(GameField.Instance.CalculatePath(this, _initialActions[CurrentActionIndex], true));
                ++CurrentActionIndex;
                // With 3 actions the index runs 0, 1, 2 and then wraps to 0. Without Repeatedly it
                // stays at 3, and the guard above stops further actions.
                if(Repeatedly && CurrentActionIndex == _initialActions.Count)
                {
                    CurrentActionIndex = 0;
                }
            }
        }
	}
}
