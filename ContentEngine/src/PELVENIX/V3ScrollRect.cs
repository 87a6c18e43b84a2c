using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Extended scroll rect that has additional features allowing
/// the use of buttons and 'wizard' style layouts.
/// </summary>
namespace PELVENIX
{
    /// <summary>
    /// Adds arrow-button stepping, snapping to cells after a drag, and an optional page indicator
    /// on top of ScrollRect. Cell indices are content offsets divided by cellSize, so moving
    /// forward means a negative anchored position.
    /// </summary>
    public class V3ScrollRect : ScrollRect
    {
        public delegate void IndexHandler(Vector2 cellIndex);

        //-----------V3ScrollRect variables (range 201 through 299)-----------//

        /// <summary>
        /// Should the scroll rect snap to cell sizes when user stops the scroll?
        /// </summary>
        [SerializeField]
        protected bool snap = false;

        /// <summary>
        /// The size of a cell within the content - Used for figuring best snap fit.
        /// </summary>
        [SerializeField]
        protected Vector2 snapSize = Vector2.zero;

        /// <summary>
        /// Time of tween between cells when snapping.
        /// </summary>
        [SerializeField]
        protected float snapLength = 0.2f;

        /// <summary>
        /// Threshold that determines whether or not to snap to neighboring cells on drag release.
        /// </summary>
        [SerializeField]
        protected float snapThreshold = 0.3f;

        /// <summary>
        /// Button for scrolling an element up one layout cell.
        /// </summary>
        [SerializeField]
        protected Button upButton;

        /// <summary>
        /// Button for scrolling an element down one layout cell.
        /// </summary>
        [SerializeField]
        protected Button downButton;

        /// <summary>
        /// Button for scrolling an element left one layout cell.
        /// </summary>
        [SerializeField]
        protected Button leftButton;

        /// <summary>
        /// Button for scrolling an element right one layout cell.
        /// </summary>
        [SerializeField]
        protected Button rightButton;

        /// <summary>
        /// Should the scroll rect be paginated with a page indicator?
        /// </summary>
        [SerializeField]
        protected bool paginated = false;

        /// <summary>
        /// Reference to the indicator for the V3ScrollRect page count.
        /// </summary>
        [SerializeField]
        protected V3ScrollPager pager;

        // The index of the current displayed cell (with inverted y axis).
        private Vector2 currentIndex = -1f * Vector2.one;

        private Vector2 cellSize;
        private Vector2 cellSpacing;

        // The grid index before the user started dragging.
        private Vector2 dragStartIndex;

        private HorizontalOrVerticalLayoutGroup hvLayout;
        private GridLayoutGroup gLayout;

        /// <summary>
        /// Event that triggers when the grid index has been updated.
        /// </summary>
        public event IndexHandler IndexChanged;

        /// <summary>
        /// The button that triggers scrolling up a layout element.
        /// </summary>
        public Button UpButton
        {
            get
            {
                return upButton;
            }
            // Any listener on the previous button is removed before the new one is assigned, so a
            // replaced button stops scrolling this rect.
            set
            {
                if (upButton != null)
                {
                    upButton.onClick.RemoveListener(Up_Click);
                }
                upButton = value;
                if (upButton != null) { upButton.onClick.AddListener(Up_Click); }
            }
        }

        /// <summary>
        /// The button that triggers scrolling down a layout element.
        /// </summary>
        public Button DownButton
        {
            get
            {
                return downButton;
            }
            set
            {
                if (downButton != null)
                {
                    downButton.onClick.RemoveListener(Down_Click);
                }
                downButton = value;
                if (downButton != null) { downButton.onClick.AddListener(Down_Click); }
            }
        }

        /// <summary>
        /// The button that triggers scrolling left in a layout element.
        /// </summary>
        public Button LeftButton
        {
            get
            {
                return leftButton;
            }
            set
            {
                if (leftButton != null)
                {
                    leftButton.onClick.RemoveListener(Left_Click);
                }
                leftButton = value;
                if (leftButton != null) { leftButton.onClick.AddListener(Left_Click); }
            }
        }

        /// <summary>
        /// The button that triggers scrolling right in a layout element.
        /// </summary>
        public Button RightButton
        {
            get
            {
                return rightButton;
            }
            set
            {
                if (rightButton != null)
                {
                    rightButton.onClick.RemoveListener(Right_Click);
                }
                rightButton = value;
                if (rightButton != null) { rightButton.onClick.AddListener(Right_Click); }
            }
        }

        //-----------V3ScrollRect functionality (701+)-----------//

        protected override void Awake()
        {
            base.Start();

            // Only one layout type is expected on content; when both are present the horizontal or
            // vertical group wins in GetSpacing and GetCellCount.
            hvLayout = content.GetComponent<HorizontalOrVerticalLayoutGroup>();
            gLayout = content.GetComponent<GridLayoutGroup>();

            // Get layout spacing.
            cellSpacing = GetSpacing();
            // The step between cells is cell size plus spacing. A snapSize of (100, 0) with
            // horizontal spacing 10 gives a step of 110 on x.
            cellSize = cellSpacing + snapSize;

            // Check for button input.
            if (upButton) { upButton.onClick.AddListener(Up_Click); }
            if (downButton) { downButton.onClick.AddListener(Down_Click); }
            if (leftButton) { leftButton.onClick.AddListener(Left_Click); }
            if (rightButton) { rightButton.onClick.AddListener(Right_Click); }

            // Pagination.
            if(paginated)
            {
                // Indicator clicks come back through Pager_PageIndexChanged and are turned into
                // SetCellIndex calls.
                pager.PageIndexChanged += Pager_PageIndexChanged;
            }
        }

        protected virtual void Update()
        {
            if(paginated)
            {
                // The page count is refreshed every frame, so adding or removing content children
                // is picked up without any extra call.
                pager.UpdatePageCount(GetCellCount());
            }
        }

        // Scroll up one cell.
        private void Up_Click()
        {
            // Check for any input lock that is set on the scroll rect.
            if (!enabled)
                return;

            // The rounded current index is used, so a click while the content sits between cells
            // steps from the nearest cell.
            Vector2 newIndex = GetCellIndex();
            newIndex.y--;
            SetCellIndex(newIndex);
        }

        // Scroll down one cell.
        private void Down_Click()
        {
            // Check for any input lock that is set on the scroll rect.
            if (!enabled)
                return;

            Vector2 newIndex = GetCellIndex();
            newIndex.y++;
            SetCellIndex(newIndex);
        }

        // Scroll left one cell.
        private void Left_Click()
        {
            // Check for any input lock that is set on the scroll rect.
            if (!enabled)
                return;

            Vector2 newIndex = GetCellIndex();
            newIndex.x--;
            SetCellIndex(newIndex);
        }

        // Scroll right one cell.
        private void Right_Click()
        {
            // Check for any input lock that is set on the scroll rect.
            if (!enabled)
                return;

            Vector2 newIndex = GetCellIndex();
            newIndex.x++;
            SetCellIndex(newIndex);
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            // This should kill any prior tweening movement.
            base.content.DOKill(false);

            // Rounded here so the release offset is measured from a whole cell.
            dragStartIndex = GetCellIndex();
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            if (snap)
                OnDragSnap(eventData);
        }

        /// <summary>
        /// SnapsTo to given cell after user has stopped dragging.
        /// </summary>
        protected virtual void OnDragSnap(PointerEventData eventData)
        {
            // Left unrounded so a partial drag can be compared with snapThreshold.
            Vector2 endDragIndex = GetCellIndex(false);
            Vector2 offsetIndex = endDragIndex - dragStartIndex;

            Vector2 snapTo = dragStartIndex;
            float absoluteOffsetX = Mathf.Abs(offsetIndex.x);
            float absoluteOffsetY = Mathf.Abs(offsetIndex.y);
            if (absoluteOffsetX > snapThreshold)
            {
                // Moves at least one cell once the threshold is passed. With a threshold of 0.3,
                // an offset of 0.4 moves 1 cell, 1.6 moves 2, and 0.2 moves none.
                snapTo.x += Mathf.Sign(offsetIndex.x) * Mathf.Max(Mathf.RoundToInt(absoluteOffsetX), 1);
            }
            if (absoluteOffsetY > snapThreshold)
            {
                snapTo.y += Mathf.Sign(offsetIndex.y) * Mathf.Max(Mathf.RoundToInt(absoluteOffsetY), 1);
            }

            SetCellIndex(snapTo);
        }

        /// <summary>
        /// Returns the current spacing present in the layout group.
        /// </summary>
        protected Vector2 GetSpacing()
        {
            Vector2 spacing = Vector2.zero;
            if (hvLayout != null)
            {
                spacing = hvLayout is HorizontalLayoutGroup ?
                    new Vector2(hvLayout.spacing, 0) :
                    new Vector2(0, hvLayout.spacing);
            }
            else if (gLayout != null)
            {
                spacing = gLayout.spacing;
            }
            return spacing;
        }

        // Determines the amount of cells in our scroll rect by index.
        private int GetCellCount()
        {
            if (hvLayout != null)
            {
                // An empty layout still counts as one cell, so clamping to count minus 1 stays at
                // 0 and doesn't go negative.
                return content.childCount != 0 ? content.childCount : 1;
            }
            else if (gLayout != null)
            {
                if (horizontal)
                {
                    // Rounded up, so a partly filled last cell counts. A width of 330 with a step
                    // of 110 gives 3; a width of 340 gives 4.
                    return content.rect.width != 0 ? Mathf.CeilToInt(content.rect.width / cellSize.x) : 1;
                }
                else if (vertical)
                {
                    return content.rect.height != 0 ? Mathf.CeilToInt(content.rect.height / cellSize.y) : 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                Debug.LogError("No cell count for given layout type.");
                return 0;
            }
        }

        /// <summary>
        /// Gets the index of the current cell in the layout (inverted in y axis).
        /// </summary>
        /// <param name="roundToInt">
        /// Boolean that determines if we round to the nearest index.
        /// </param>
        public Vector2 GetCellIndex(bool roundToInt = true)
        {
            Vector2 contentPos = content.anchoredPosition;
            // A zero step on an axis yields index 0, which avoids dividing by zero on the axis
            // that doesn't scroll.
            float x = cellSize.x != 0 ? (-contentPos.x / cellSize.x) : 0;
            float y = cellSize.y != 0 ? (-contentPos.y / cellSize.y) : 0;

            if(roundToInt)
            {
                return new Vector2(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
            }
            else
            {
                return new Vector2(x, y);
            }
        }

        /// <summary>
        /// Set the cell index to a given point in the layout.
        /// </summary>
        /// <param name="value">The value to set the index to.</param>
        public void SetCellIndex(Vector2 value)
        {
            // Clamp the value to the cell count.
            value.x = Mathf.Clamp(value.x, 0, GetCellCount() - 1);
            // The same count bounds both axes, since GetCellCount returns one count for the scroll
            // direction.
            value.y = Mathf.Clamp(value.y, 0, GetCellCount() - 1);

            // -1,-1 marks that no index has been set yet, so the first call compares against where
            // the content actually is.
            if(currentIndex == -1f * Vector2.one)
            {
                currentIndex = GetCellIndex();
            }

            // Check for index change.
            if(value != currentIndex && IndexChanged != null)
            {
                IndexChanged(value);
            }

            currentIndex = value;

            // Update Arrow Indicator Viewings.
            if (leftButton) { leftButton.gameObject.SetActive(value.x != 0); }
            // The arrow buttons are hidden at the ends; only left and right are toggled.
            if (rightButton) { rightButton.gameObject.SetActive(value.x != GetCellCount() - 1); }

            // Animate this movement.
            Vector2 newAnchor = content.anchoredPosition;
            // Truncating to int drops any fraction, so the target is always a whole cell. Index 2
            // with a step of 110 gives x = -220.
            newAnchor.x = (int)value.x * cellSize.x * -1.0f;
            newAnchor.y = (int)value.y * cellSize.y * -1.0f;
            // Starting a new tween doesn't stop one already running on the content; only
            // OnBeginDrag kills running tweens.
            content.DOAnchorPos(newAnchor, snapLength).SetEase(Ease.OutCubic);

            // Pagination.
            if(paginated)
            {
                UpdatePageIndex(value);
            }
        }

        private void UpdatePageIndex(Vector2 value)
        {
            if(horizontal && !vertical)
            {
                // The pager index follows the scroll axis, so its indicator count must match
                // GetCellCount for the index to be in range.
                pager.SetPageIndex((int)value.x);
            }
            else if(vertical && !horizontal)
            {
                pager.SetPageIndex((int)value.y);
            }
            else
            {
                Debug.LogError("No logic currently exists for paginating grid layouts.");
            }
        }

        // Triggered when a page indicator in the paginator is clicked.
        private void Pager_PageIndexChanged(int index)
        {
            if(horizontal)
            {
                SetCellIndex(new Vector2(index, 0));
            }
            else if(vertical)
            {
                SetCellIndex(new Vector2(0, index));
            }
        }
    }
}
