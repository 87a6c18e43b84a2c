/*
 * Animates a graph of point images joined by lines, a yellow haze whose texture scrolls, and a set
 * of grid lines, all according to the scan state. The icons property builds one Icon per point
 * and, on first access, one line per consecutive pair of points, so linesRoot and prefab must be
 * set before then. On each state change the tweens are killed. Idle then settles the points,
 * animate sets each point wandering around its cached position, and hidden fades everything out.
 * Update scrolls the haze at a speed chosen per state.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PointGraphAnimation : AnimationBase2
{
    public RawImage yellowHazeImage;
    public Icon _yellowHaze;

    public Icon yellowHaze
    {
        get
        {
            if (_yellowHaze == null)
            {
                _yellowHaze = new Icon(yellowHazeImage);
            }
            return _yellowHaze;
        }
    }

    float _currentYellowHazeUVOffset;

    /// <summary>
    /// Writes go through SetYellowHazeUVOffset only when the value changes.
    /// </summary>
    public float currentYellowHazeUVOffset
    {
        get { return _currentYellowHazeUVOffset; }
        set
        {
            if (_currentYellowHazeUVOffset == value)
                return;
            _currentYellowHazeUVOffset = value;

            SetYellowHazeUVOffset(value);
        }
    }

    Vector2 magicUVOffsetRange = new Vector2(0, 0.5f);

    /// <summary>
    /// Mathf.Lerp clamps f to 0..1, so the U offset stays between 0 and 0.5; for example, f of 0.4
    /// gives 0.2, with V set to 0 and the rect size kept.
    /// </summary>
    public void SetYellowHazeUVOffset(float f)
    {
        yellowHazeImage.uvRect = new Rect(new Vector2(Mathf.Lerp(magicUVOffsetRange.x, magicUVOffsetRange.y, f), 0),
            yellowHazeImage.uvRect.size);
    }

    public Image graphLinesImage;
    public Icon _graphLines;

    public Icon graphLines
    {
        get
        {
            if (_graphLines == null)
            {
                _graphLines = new Icon(graphLinesImage);
            }
            return _graphLines;
        }
    }

    public List<Image> points = new List<Image>();

    List<SimpleLineConnectingTwoImages> _lines;
    List<Icon> _icons;

    public List<SimpleLineConnectingTwoImages> lines
    {
        get
        {
            if (_lines == null)
            {
                _lines = new List<SimpleLineConnectingTwoImages>();
            }
            return _lines;
        }
        set { _lines = value; }
    }

    /// <summary>
    /// Three points give three icons and two lines. The icons list is assigned before the line
    /// loop, so reading icons inside that loop returns this list instead of rebuilding it.
    /// </summary>
    public List<Icon> icons
    {
        get
        {
            if (_icons == null)
            {
                _icons = new List<Icon>();
                for (int i = 0; i < points.Count; i++)
                {
                    _icons.Add(new Icon(points[i]));
                }
                for (int i = 0; i < _icons.Count - 1; i++)
                {
                    // Each read of newLine instantiates another prefab and adds it to lines.
                    SimpleLineConnectingTwoImages newLine = this.newLine;
                    newLine.a = (icons[i].target as Image);
                    newLine.b = (icons[i + 1].target as Image);
                }
            }
            return _icons;
        }
        set { _icons = value; }
    }

    public override ARChromeUI.ScanState currentScanState
    {
        get { return _currentScanState; }
        set
        {
            if (_currentScanState == value)
                return;
            _currentScanState = value;

            // Reading icons here runs the lazy build, which fills lines before the loop below
            // reads them.
            for (int i = 0; i < icons.Count; i++)
            {
                icons[i].Kill();
            }
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].DOKill();
            }
            yellowHaze.Kill();
            graphLines.Kill();

            switch (value)
            {
                case ARChromeUI.ScanState.idle:
                    for (int i = 0; i < icons.Count; i++)
                    {
                        icons[i].Fade(1f, skipAnimations ? 0f : 0.3f);
                        icons[i].Move(new Vector3(0, -50, 0), skipAnimations ? 0f : 0.4f).SetEase(Ease.OutQuint);
                    }
                    for (int i = 0; i < lines.Count; i++)
                    {
                        lines[i].line.Fade(1f, skipAnimations ? 0f : 0.4f).SetEase(Ease.OutBack);
                    }
                    yellowHaze.Fade(0.7f, skipAnimations ? 0f : 0.3f);
                    // Haze scroll speeds are 0.05 in idle, 0.2 in animate and 0 in hidden, where 0
                    // stops Update from moving the haze.
                    SetYellowHazeUVOffsetSpeed(0.05f);
                    graphLines.Fade(0.7f, skipAnimations ? 0f : 0.4f);

                    break;
                case ARChromeUI.ScanState.animate:
                    for (int i = 0; i < icons.Count; i++)
                    {
                        // Each icon starts its own MoveToRandomOffset chain, which lasts until the
                        // icon's tweens are killed on the next state change.
                        MoveToRandomOffset(icons[i]);
                        icons[i].Fade(1f, skipAnimations ? 0f : 0.3f);
                    }
                    for (int i = 0; i < lines.Count; i++)
                    {
                        lines[i].line.Fade(1f, skipAnimations ? 0f : 0.4f).SetEase(Ease.OutBack);
                    }
                    yellowHaze.Fade(1f, skipAnimations ? 0f : 0.3f);
                    SetYellowHazeUVOffsetSpeed(0.2f);
                    graphLines.Fade(1f, skipAnimations ? 0f : 0.4f);

                    break;
                case ARChromeUI.ScanState.hidden:
                    for (int i = 0; i < icons.Count; i++)
                    {
                        icons[i].Fade(0, skipAnimations ? 0f : 0.4f);
                        icons[i].Move(new Vector3(0, -50, 0), skipAnimations ? 0f : 0.4f).SetEase(Ease.OutQuint);
                    }
                    for (int i = 0; i < lines.Count; i++)
                    {
                        lines[i].line.Fade(0, skipAnimations ? 0f : 0.4f);
                    }
                    yellowHaze.Fade(0f, skipAnimations ? 0f : 0.3f);
                    SetYellowHazeUVOffsetSpeed(0f);
                    graphLines.Fade(0, skipAnimations ? 0f : 0.4f);

                    break;
            }
        }
    }

    public SimpleLineConnectingTwoImages newLine
    {
        get
        {
            GameObject newGo = Instantiate(prefab);
            // Passing false to SetParent keeps the local values; scale and position are then reset
            // locally, and rotation is reset in world space.
            newGo.transform.SetParent(linesRoot, false);
            newGo.transform.localScale = Vector3.one;
            newGo.transform.localPosition = Vector3.zero;
            newGo.transform.rotation = Quaternion.identity;
            SimpleLineConnectingTwoImages slotsi = newGo.GetComponent<SimpleLineConnectingTwoImages>();
            slotsi.canvas = canvas;
            slotsi.canvasScaler = canvasScaler;
            slotsi.cam = cam;
            slotsi.rootPanel = rootPanel;
            lines.Add(slotsi);
            return slotsi;
        }
    }

    public Transform linesRoot;
    public GameObject prefab;

    void Awake()
    {
    }

    void Start()
    {
    }

    public override void Init()
    {
        Debug.Log("InstantlyRandomizeAllDots");
    }

    /// <summary>
    /// Only the haze and grid-line wrappers are dropped; icons and lines remain.
    /// </summary>
    public override void Clean()
    {
        _graphLines = null;
        _yellowHaze = null;
    }

    /// <summary>
    /// Scroll state: the offset is the clock times the speed, and the flag lets a speed of 0 freeze
    /// it.
    /// </summary>
    float yellowHazeUVOffsetClock = 0;
    float yellowHazeUVOffsetSpeed = 1;
    bool doYelloHazeOffsetInUpdate = true;

    void Update()
    {
        if (doYelloHazeOffsetInUpdate)
        {
            // With speed 0.2 the offset reaches 1 after 5 seconds, and the clock then resets, so
            // the scroll wraps. The frame that reaches 1 shows a U offset of 0.5 because Lerp
            // clamps.
            yellowHazeUVOffsetClock += Time.deltaTime;
            currentYellowHazeUVOffset = yellowHazeUVOffsetClock * yellowHazeUVOffsetSpeed;
            if (currentYellowHazeUVOffset >= 1)
            {
                yellowHazeUVOffsetClock = 0;
            }
        }
    }

    public void SetYellowHazeUVOffsetSpeed(float newSpeed)
    {
        // Zero only disables the update and keeps the clock and speed, which also avoids dividing
        // by zero below.
        if (newSpeed == 0)
        {
            doYelloHazeOffsetInUpdate = false;
        }
        else
        {
            doYelloHazeOffsetInUpdate = true;
            float previousSpeed = yellowHazeUVOffsetSpeed;
            float previousTime = yellowHazeUVOffsetClock;

            // Rescaling the clock keeps the current offset: speed 0.05 at clock 10 gives 0.5, and
            // switching to 0.2 sets the clock to 2.5, which still gives 0.5.
            yellowHazeUVOffsetClock = (previousSpeed * previousTime) / newSpeed;
            yellowHazeUVOffsetSpeed = newSpeed;
        }
    }

    /// <summary>
    /// Wander bounds: offsets of x within ±10 and y within ±50, a move time of 0.6 to 1 second, and
    /// a start delay of 0 to 1.5 seconds.
    /// </summary>
    Vector2 xRange = new Vector2(-10, 10);
    Vector2 yRange = new Vector2(-50, 50);
    Vector2 timeRange = new Vector2(0.6f, 1f);
    Vector2 delayRange = new Vector2(0f, 1.5f);

    public void KillIcons()
    {
        for (int i = 0; i < icons.Count; i++)
        {
            icons[i].Kill();
        }
    }

    /// <summary>
    /// The float overload of Random.Range can return either bound.
    /// </summary>
    public float RandomFloatFromVector2(Vector2 range)
    {
        return Random.Range(range.x, range.y);
    }

    public void MoveToRandomOffset(Icon icon)
    {
        icon.Kill();
        var newOffsetVec2 = new Vector2(RandomFloatFromVector2(xRange), RandomFloatFromVector2(yRange));
        var timeInSeconds = Random.Range(timeRange.x, timeRange.y);
        // The offset is added to cachedAnchoredPos rather than the current position, so the point
        // wanders around a fixed home; cached (100, 200) with offset (4, -20) moves to (104, 180).
        Vector2 pos = icon.cachedAnchoredPos + newOffsetVec2;
        icon
            .Move(pos, timeInSeconds)
            .OnComplete(() => MoveToRandomOffset(icon))
            .SetDelay(RandomFloatFromVector2(delayRange))
            .SetEase(Ease.OutQuint);
    }

    public void InstantlyRandomizeAllDots()
    {
        for (int i = 0; i < icons.Count; i++)
        {
            var newOffsetVec2 = new Vector2(RandomFloatFromVector2(xRange), RandomFloatFromVector2(yRange));
            // Sets anchoredPosition directly, with no tween, using the same bounds as
            // MoveToRandomOffset.
            icons[i].target.rectTransform.anchoredPosition = icons[i].cachedAnchoredPos + newOffsetVec2;
        }
    }
}
