/*
 * Gives uGUI elements shared DOTween helpers: a search up the parent chain, an alpha fade that
 * handles TextMeshPro text separately, holders that draw random offsets, and the Icon wrapper.
 * Icon records a graphic's size, positions and color when it is built, then runs fade, scale, move
 * and fill tweens on it. It keeps each tween in its own field so Kill can stop them together.
 * Scaling always works from the recorded size, so repeated scale tweens don't compound. Init and
 * Clean are empty virtual hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// Attach this to a GameObject that has animation access to all underlying ui objects.
/// </summary>
public class CustomAnimationBase : MonoBehaviour
{
    bool _skipAnimations;

    public Canvas canvas;
    public CanvasScaler canvasScaler;
    public Camera cam;
    public RectTransform rootPanel;

    public bool skipAnimations
    {
        get{  return _skipAnimations; }
        set{ _skipAnimations = value; }
    }

    /// <summary>
    /// The walk starts at the parent, so a matching component on this object itself is ignored. It
    /// returns the nearest ancestor's component, or null once the root has been passed without a
    /// match.
    /// </summary>
    public T FindComponentInParents<T>()
    where T : Behaviour
    {
        Transform t = transform.parent;
        while (t != null)
        {
            T comp = t.gameObject.GetComponent<T>();
            if (comp != null)
                return comp;
            t = t.parent;
        }
        return null; // Could not find a component in parent
    }

    public Tweener Fade(MaskableGraphic target, float to, float time)
    {
        if (target is TextMeshProUGUI)
        {
            TextMeshProUGUI tmpgo = target as TextMeshProUGUI;
            // TextMeshProUGUI gets a generic color tween that keeps the RGB read at call time and
            // changes only alpha; for example, (1, 0.5, 0, 1) with to = 0 tweens toward (1, 0.5,
            // 0, 0).
            return DOTween.To(() => tmpgo.color, x => tmpgo.color = x, new Color(tmpgo.color.r, tmpgo.color.g, tmpgo.color.b, to), time);
        }
        else return target.DOFade(to, time);
    }


    public class OrganicFloat
    {
        public float cacheValue;
        public float randCache;
        public Vector2 range = new Vector2(0.0f, 0.0f);

        public OrganicFloat(float originValue, Vector2 range)
        {
            cacheValue = originValue;
            this.range = range;
        }

        public OrganicFloat(float originValue)
        {
            cacheValue = originValue;
        }

        public float rand
        {
            get
            {
                // Each read draws a new value in [range.x, range.y] and stores it in randCache;
                // with the default zero range it returns 0.
                randCache = Random.Range(range.x, range.y);
                return randCache;
            }
        }
    }

    public class OrganicQuaternion
    {
        public Quaternion value = Quaternion.identity;
        public Vector2 range = new Vector2(0.0f, 0.0f);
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
                float a = Random.Range(range.x, range.y);
                // Integer Random.Range excludes its upper bound, so this is -1 or 0 and the angle
                // is negated about half the time; for example, range (5, 10) gives a Z rotation in
                // -10..-5 or 5..10.
                int plusOrMinus = Random.Range(-1, 1);
                a = (plusOrMinus == -1) ? (a * (-1.0f)) : a;
                Vector3 v = new Vector3(0, 0, a);
                randCache = Quaternion.Euler(v);
                return randCache;
            }
        }

        public Quaternion RandOffset(Quaternion from)
        {
            // The random rotation is added in Euler angles, so only Z changes. A draw of -5 comes
            // back from eulerAngles as 355, which Quaternion.Euler treats the same.
            Vector3 originEuler = from.eulerAngles;
            Vector3 randEuler = this.rand.eulerAngles;
            Vector3 toEuler = originEuler + randEuler;
            return Quaternion.Euler(toEuler);
        }
    }


    public virtual void Init()
    {

    }

    public virtual void Clean()
    {

    }

    public class Icon
    {
        public MaskableGraphic target;
        public bool onlyScaleX;

        Vector2 _cachedSize;
        Vector2 _cachedAnchoredPos;
        Vector3 _cachedLocalPos;
        Color _cachedColor;

        float _currentScale = 1.0f;

        public Tweener tweener_fade;
        public Tweener tweener_scale;
        public Tweener tweener_move;
        public Tweener tweener_fill;


        /// <summary>
        /// Size, local and anchored position and color are captured once here, so the layout the
        /// graphic has at this moment becomes the reference for every later scale.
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
            get
            {
                return _currentScale;
            }
            set
            {
                // The early return skips a layout write when the value is unchanged. With a cached
                // size of 100x20, a value of 0.8 gives 80x16, or 80x20 when onlyScaleX is set.
                if (_currentScale == value)
                    return;
                _currentScale = value;
                if (onlyScaleX)
                {
                    target.rectTransform.sizeDelta = new Vector2(cachedSize.x * value, cachedSize.y);
                }
                else
                {
                    target.rectTransform.sizeDelta = cachedSize * value;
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
        /// Any of the four stored tweens that exist are stopped, leaving properties at their
        /// current mid-tween values.
        /// </summary>
        public void Kill()
        {
            if (tweener_fade != null)
                tweener_fade.Kill();
            if (tweener_scale != null)
                tweener_scale.Kill();
            if (tweener_move != null)
                tweener_move.Kill();
            if (tweener_fill != null)
                    tweener_fill.Kill();
        }

        public Tweener Fade(float to, float time)
        {
            if (target is TextMeshProUGUI)
            {
                TextMeshProUGUI tmpgo = target as TextMeshProUGUI;
                tweener_fade = DOTween.To(() => tmpgo.color, x => tmpgo.color = x, new Color(tmpgo.color.r, tmpgo.color.g, tmpgo.color.b, to), time);
            }
            else
                tweener_fade = target.DOFade(to, time);
            return tweener_fade; 
        }

        public Tweener Scale(float to, float time)
        {
            // The tween goes through the currentScale property, so each step resizes from the
            // cached size rather than the current one.
            tweener_scale = DOTween.To(() => currentScale, x => currentScale = x, to, time);
            return tweener_scale;
        }

        public Tweener Move(Vector3 move, float time)
        {
            // DOAnchorPos takes a Vector2, so z is dropped and the destination is an anchored
            // position, not a local one.
            tweener_move = this.target.rectTransform.DOAnchorPos(move,time);
            return tweener_move;
        }

        public Tweener Fill(float to, float time)
        {
            // Only Image has a fill amount; for any other graphic nothing starts and null is
            // returned, so callers can't chain on the result.
            if (target is Image)
            {
                Image img = target as Image;
                tweener_fill = img.DOFillAmount(to, time);
                return tweener_fill;
            }else return null;
        }
    }

}
