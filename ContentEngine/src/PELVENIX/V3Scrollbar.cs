using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace PELVENIX
{
    /// <summary>
    /// Arrow buttons move the value by a fixed step and ease towards it; the step is mapped to
    /// increment or decrement according to the scrollbar direction.
    /// </summary>
    public class V3Scrollbar : Scrollbar
    {
        /// <summary>
        /// Button for incrementing scrollbar by percentage step.
        /// </summary>
        [SerializeField]
        private Button upButton;

        /// <summary>
        /// Button for decrementing scrollbar by percentage step.
        /// </summary>
        [SerializeField]
        private Button downButton;

        /// <summary>
        /// Button for decrementing scrollbar by percentage step.
        /// </summary>
        [SerializeField]
        private Button leftButton;

        /// <summary>
        /// Button for incrementing scrollbar by percentage step.
        /// </summary>
        [SerializeField]
        private Button rightButton;

        /// <summary>
        /// Percentage size for Increment() and Decrment() methods.
        /// </summary>
        public float ValuePerButtonClick = 0.1f;

        /// <summary>
        /// Time for scrollbar to reach its target.
        /// </summary>
        public float ValueTweenLength = 0.2f;

        // Used for target increment/decrement increments on value.
        private float currentValue;

        // The value the last tween set; any other value was moved by a drag or the linked view.
        private float tweenedValue;

        protected override void Awake()
        {
            base.Awake();

            // Check for button input.
            if (upButton) { upButton.onClick.AddListener(Up_Click); }
            if (downButton) { downButton.onClick.AddListener(Down_Click); }
            if (leftButton) { leftButton.onClick.AddListener(Left_Click); }
            if (rightButton) { rightButton.onClick.AddListener(Right_Click); }

            // Copy variables to manageable value.
            currentValue = value;
            tweenedValue = value;
        }

        private void Up_Click()
        {
            // Up and down do nothing on a horizontal scrollbar, and left and right do nothing on a
            // vertical one.
            if(direction == Direction.BottomToTop)
            {
                Increment();
            }
            else if(direction == Direction.TopToBottom)
            {
                Decrement();
            }
        }

        private void Down_Click()
        {
            if (direction == Direction.BottomToTop)
            {
                Decrement();
            }
            else if (direction == Direction.TopToBottom)
            {
                Increment();
            }
        }

        private void Left_Click()
        {
            if(direction == Direction.LeftToRight)
            {
                Decrement();
            }
            else if (direction == Direction.RightToLeft)
            {
                Increment();
            }
        }

        private void Right_Click()
        {
            if (direction == Direction.LeftToRight)
            {
                Increment();
            }
            else if (direction == Direction.RightToLeft)
            {
                Decrement();
            }
        }

        public void Increment()
        {
            ApplyValueOffset(ValuePerButtonClick);
        }

        public void Decrement()
        {
            ApplyValueOffset(-ValuePerButtonClick);
        }

        private void ApplyValueOffset(float offset)
        {
            if (value != tweenedValue) { currentValue = value; }
            // Clamp between 0.0 and 1.0.
            currentValue = Mathf.Clamp(currentValue + offset, 0.0f, 1.0f);
            TweenToCurrentValue();
        }

        // Ease value towards updated value.
        private void TweenToCurrentValue()
        {
            // Every click starts a new tween without stopping the previous one.
            DOTween.To(() => value, f => { value = f; tweenedValue = value; }, currentValue, ValueTweenLength);
        }
    }
}
