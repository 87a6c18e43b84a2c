/*
 * Base for UI animation components, with nested helpers. Icon wraps a MaskableGraphic, caches its
 * starting size, positions and color, and starts DOTween fade, scale, move and fill tweens,
 * keeping the latest of each so Kill can stop them together. OrganicFloat and OrganicQuaternion
 * pair a value with a range and draw random samples from it. The class holds a skip-animations
 * flag and an IdleUI.ScanState whose virtual setter discards values, so subclasses override it to
 * animate state changes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimationBase : MonoBehaviour
{

    [Serializable]
    public class Icon
    {
        public MaskableGraphic target;
        public bool onlyScaleX;

        private Vector2 _cachedSize;
        private Vector2 _cachedAnchoredPos;
        private Vector3 _cachedLocalPos;
        private Color _cachedColor;
        /// <summary>
        /// Factor applied to the cached size, not to localScale; 1 means the size the graphic had
        /// when the Icon was built.
        /// </summary>
        private float _currentScale = 1f;

        /// <summary>
        /// Reads the rect transform and color once, here; later edits to the graphic do not change
        /// these cached baselines.
        /// </summary>
        public Icon(MaskableGraphic target, bool onlyScaleX = false)
        {
            this.target = target;
            _cachedSize = target.rectTransform.sizeDelta;
            _cachedLocalPos = target.rectTransform.localPosition;
            _cachedAnchoredPos = target.rectTransform.anchoredPosition;
            this.onlyScaleX = onlyScaleX;
            _cachedColor = target.color;
        }

        public float currentScale
        {
            get { return _currentScale; }
            set
            {
                // Skips equal values, then resizes from the cached size. Example: cached (100, 40)
                // and value 1.5 give (150, 60), or (150, 40) when onlyScaleX is set.
                if (_currentScale == value)
                {
                    return;
                }
                _currentScale = value;
                if (onlyScaleX)
                {
                    this.target.rectTransform.sizeDelta = new Vector2(cachedSize.x * value, cachedSize.y);
                }
                else
                {
                    this.target.rectTransform.sizeDelta = cachedSize * value;
                }
            }
        }

        public Vector2 cachedSize
        {
            get
            {
                return _cachedSize;
            }
        }

        public Vector2 cachedAnchoredPos
        {
            get
            {
                return _cachedAnchoredPos;
            }
        }

        public Vector3 cachedLocalPos
        {
            get
            {
                return _cachedLocalPos;
            }
        }

        public Color cachedColor
        {
            get
            {
                return _cachedColor;
            }
        }


        /// <summary>
        /// Each field holds only the most recent tween of its kind, so Kill stops those and not
        /// earlier tweens whose references were replaced.
        /// </summary>
        public Tweener tweener_fade;
        public Tweener tweener_scale;
        public Tweener tweener_move;
        public Tweener tweener_fill;

        public void Kill()
        {
            if (tweener_fade != null)
            {
                tweener_fade.Kill();
            }

            if (tweener_scale != null)
            {
                tweener_scale.Kill();
            }

            if (tweener_move != null)
            {
                tweener_move.Kill();
            }

            if (tweener_fill != null)
            {
                tweener_fill.Kill();
            }
        }

        public Tweener Fade(float to, float time)
        {
            // For TextMeshProUGUI the color is tweened directly, keeping the RGB read at call time
            // and moving only alpha toward the target; other graphics use DOFade.
            if (target is TMPro.TextMeshProUGUI)
            {
                TMPro.TextMeshProUGUI text = (TMPro.TextMeshProUGUI)target;
                tweener_fade = DG.Tweening.DOTween.To(() => { return text.color; }, x => { text.color = x; }, new Color(text.color.r, text.color.g, text.color.b, to), time);
            }
            else
            {
                tweener_fade = target.DOFade(to, time);
            }
            return tweener_fade;
        }

        public Tweener Scale(float to, float time)
        {
            // Tweens through the currentScale property so each tween step resizes sizeDelta via
            // its setter.
            tweener_scale = DOTween.To(() => { return currentScale; }, x => { currentScale = x; }, to, time);
            return tweener_scale;
        }

        public Tweener Move(Vector3 move, float time)
        {
            // The Vector3 is converted to Vector2 for the anchored position, so its z is dropped.
            tweener_move = this.target.rectTransform.DOAnchorPos(move, time);
            return tweener_move;
        }

        /// <summary>
        /// Only an Image has a fill amount; for any other graphic this returns null and leaves
        /// tweener_fill as it was.
        /// </summary>
        public Tweener Fill(float to, float time)
        {
            if (target is Image)
            {
                Image img = target as Image;
                tweener_fill = img.DOFillAmount(to, time);
                return tweener_fill;
            }
            return null;
        }
    }

    [Serializable]
    public class OrganicFloat
    {
        public float value;
        public Vector2 range = new Vector2(0f, 0f);
        public float randCache;

        public OrganicFloat(float origin, Vector2 range)
        {
            this.value = origin;
            this.range = range;
        }

        public OrganicFloat(float origin)
        {
            this.value = origin;
        }

        public float rand
        {
            get
            {
                // Each read draws a fresh sample, inclusive of both ends, and stores it in
                // randCache; with the default range of (0, 0) the result is 0.
                randCache = UnityEngine.Random.Range(range.x, range.y);
                return randCache;
            }
        }
    }

    [Serializable]
    public class OrganicQuaternion
    {
        public Quaternion value = Quaternion.identity;
        public Vector2 range = new Vector2(0f, 0f);
        public Quaternion randCache = Quaternion.identity;

        public OrganicQuaternion(Quaternion origin, Vector2 range)
        {
            this.value = origin;
            this.range = range;
        }

        public OrganicQuaternion(Quaternion origin)
        {
            this.value = origin;
        }

        public Quaternion rand
        {
            get
            {
                float randomRot = UnityEngine.Random.Range(range.x, range.y);
                // The integer overload excludes its upper bound, so this yields -1 or 0 and the
                // sign flips half the time. Example: range (5, 15), sample 10, sign -1 gives a
                // rotation of -10 degrees about z.
                int positive = UnityEngine.Random.Range(-1, 1);

                randomRot = positive == -1 ? randomRot * -1f : randomRot;

                Vector3 randE = new Vector3(0, 0, randomRot);
                randCache = Quaternion.Euler(randE);
                return randCache;
            }
        }

        /// <summary>
        /// Adds a fresh random z rotation to the Euler angles of from, turning it by that angle
        /// about z.
        /// </summary>
        public Quaternion RandOffset(Quaternion from)
        {
            Vector3 fromEuler = from.eulerAngles;
            Vector3 rand = this.rand.eulerAngles;

            Vector3 result = fromEuler + rand;
            return Quaternion.Euler(result);
        }
    }

    #region private Variables
    private bool _skipAnimations = false;
    public bool skipAnimations
    {
        get
        {
            return _skipAnimations;
        }
        set
        {
            _skipAnimations = value;
        }
    }

    /// <summary>
    /// Serialized backing field; subclasses read and write it directly because the base setter
    /// below discards values.
    /// </summary>
    public IdleUI.ScanState _currentScanState;
    public virtual IdleUI.ScanState currentScanState
    {
        get
        {
            return _currentScanState;
        }
        // Deliberately ignores the assigned value; overrides supply the behaviour for each state.
        set
        {
        }
    }

    #endregion
}
