/*
 * Abstract grid cell on a sprite object. The IsWall and WallOrientation properties keep the wall
 * flag and orientation consistent with each other. SetupRendererSorting derives the sprite's
 * sorting layer and order from the orientation and row. Awake caches the renderer, and Start
 * adopts a lone child interactable when none is assigned.
 */
using TalbeNex;
using UnityEngine;

namespace ThePrincess.Core
{
	[RequireComponent(typeof(SpriteRenderer))]
    public abstract class CellBase : UniqueComponentAtObject
    {
        [ReadOnlyIfNotPersistent] public string Identifier;

        [SerializeField] private bool _isWall;
        [SerializeField] private WallOrientations _wallOrientation;

        public InteractableBase InteractableObject;

        [HideInInspector, SerializeField] private SpriteRenderer _mainRenderer;

        public abstract bool Walkable(Hero hero);


        public bool IsWall
        {
            get => _isWall;

            set
            {
                _isWall = value;
                // Clearing the flag resets the orientation to NotAWall. Setting it true keeps the
                // stored orientation, which may still be NotAWall.
                _wallOrientation = value ? _wallOrientation : WallOrientations.NotAWall;
            }
        }

        public WallOrientations WallOrientation
        {
            get => _wallOrientation; 
            
            set
            {
                // Orientation drives the flag: any value other than NotAWall marks the cell as a
                // wall.
                _isWall = value != WallOrientations.NotAWall;
                _wallOrientation = value;
            }
        }
        public SpriteRenderer MainRenderer { get => _mainRenderer; protected set => _mainRenderer = value; }

        public void SetupRendererSorting(int rowIndex)
        {
            switch (WallOrientation)
            {
                case WallOrientations.NotAWall:
                    _mainRenderer.sortingLayerName = "Floor";
                    _mainRenderer.sortingOrder = 0;
                    break;

                case WallOrientations.Intersection:
                    _mainRenderer.sortingLayerName = "GameField";
                    // At row 2 an intersection gets -10 + 2 * -40 = -90, while a plain wall on
                    // that row gets -110. Each later row sorts 40 lower.
                    _mainRenderer.sortingOrder = -10 + rowIndex * -40;
                    break;

                // This covers every wall orientation except Intersection.
                default:
                    _mainRenderer.sortingLayerName = "GameField";
                    _mainRenderer.sortingOrder = -30 + rowIndex * -40;
                    break;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _mainRenderer = GetComponent<SpriteRenderer>();
        }

        protected virtual void Start()
        {
            if(!InteractableObject)
            {
                var interactions = GetComponentsInChildren<InteractableBase>();
                // With zero or several child interactables nothing is picked, and the field stays
                // empty.
                if (interactions.Length == 1) InteractableObject = interactions[0];
            }
        }
	}
}
