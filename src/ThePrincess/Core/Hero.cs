using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ThePrincess.Core
{
    /// <summary>
    /// A figure that slides over the board along the path GameField works out for it.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class Hero : MonoBehaviour
    {
        public enum ActionType
        {
            None,
            MoveRight,
            MoveUp,
            MoveLeft,
            MoveDown,
            ResetStatuses,
        }

        /// <summary>
        /// Floor coordinates. They are serialized, so a copy made by Instantiate starts here too.
        /// </summary>
        public int PositionX;
        public int PositionY;

        /// <summary>
        /// World units per second.
        /// </summary>
        public float MoveSpeed = 5f;

        /// <summary>
        /// Seconds the hero is gone while warping.
        /// </summary>
        public float WarpAnimationTime = .5f;

        private readonly Queue<PathPoint> _path = new Queue<PathPoint>();
        private bool _isWarping;
        private SpriteRenderer _mainRenderer;
        private Animator _animator;

        public bool IsDied { get; private set; }
        public bool IsWin { get; private set; }

        /// <summary>
        /// True when the path is walked and the hero is not warping.
        /// </summary>
        public virtual bool IsReady
        {
            get { return _path.Count == 0 && !_isWarping; }
        }

        public void AddToPath(PathPoint point)
        {
            _path.Enqueue(point);
        }

        public void Kill(bool animate)
        {
            IsDied = true;

            if (animate && _animator != null)
            {
                _animator.Play("Die");
            }
        }

        public void Win(bool animate)
        {
            IsWin = true;

            if (animate && _animator != null)
            {
                _animator.Play("Win");
            }
        }

        /// <summary>
        /// Moves the hero to floor (x, y), whose world position is (x + .5, y + .5). Animated, the
        /// hero disappears and shows up there after WarpAnimationTime.
        /// </summary>
        public void WarpTo(int x, int y, bool animate)
        {
            PositionX = x;
            PositionY = y;
            var target = new Vector3(x + .5f, y + .5f, transform.position.z);

            if (animate)
            {
                StartCoroutine(Warping(target));
            }
            else
            {
                transform.position = target;
            }
        }

        /// <summary>
        /// Sorts the hero between the walls of its row and those of the row above, the way
        /// CellBase sorts walls.
        /// </summary>
        public void SetupRendererSorting(int rowIndex)
        {
            _mainRenderer.sortingLayerName = "GameField";
            _mainRenderer.sortingOrder = -40 + rowIndex * -40;
        }

        protected virtual void Awake()
        {
            _mainRenderer = GetComponent<SpriteRenderer>();
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Walks to the next point of the path. On reaching it the hero takes the point's position
        /// and acts with the object on that cell.
        /// </summary>
        protected virtual void Update()
        {
            if (_path.Count == 0 || _isWarping)
            {
                return;
            }

            var point = _path.Peek();
            var cellPosition = point.Cell.transform.position;
            var target = new Vector3(cellPosition.x, cellPosition.y, transform.position.z);
            transform.position = Vector3.MoveTowards(transform.position, target, MoveSpeed * Time.deltaTime);

            if (transform.position == target)
            {
                _path.Dequeue();
                PositionX = point.X;
                PositionY = point.Y;
                SetupRendererSorting(GameField.ArraySizeFromSize(point.Y));

                if (point.Cell.InteractableObject != null)
                {
                    point.Cell.InteractableObject.Interact(this, point.Direction, true);
                }
            }
        }

        private IEnumerator Warping(Vector3 target)
        {
            _isWarping = true;
            _mainRenderer.enabled = false;
            yield return new WaitForSeconds(WarpAnimationTime);
            transform.position = target;
            _mainRenderer.enabled = true;
            _isWarping = false;
        }
    }
}
