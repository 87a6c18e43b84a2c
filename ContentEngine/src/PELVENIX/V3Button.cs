using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace PELVENIX
{
    /// <summary>
    /// A button that names itself in its click event and tints its graphic by multiplying the
    /// graphic's own colour.
    /// </summary>
    public class V3Button : Button
    {
        public event Action<V3Button> ButtonClick;

        // The graphic's colour before the first tint, so tints never compound.
        [NonSerialized]
        private Color? baseColor;
        private Tweener tweener_tint;

        protected override void Awake()
        {
            base.Awake();
            onClick.AddListener(() => { if (ButtonClick != null) ButtonClick(this); });
        }

        public void MultiplyButtonColor(Color multiplier, bool immediate = false)
        {
            Graphic graphic = image;
            if (graphic == null) return;
            if (baseColor == null) baseColor = graphic.color;
            Color b = baseColor.Value;
            Color to = new Color(b.r * multiplier.r, b.g * multiplier.g, b.b * multiplier.b, b.a * multiplier.a);
            if (tweener_tint != null) tweener_tint.Kill();
            if (immediate) graphic.color = to;
            else tweener_tint = DOTween.To(() => graphic.color, c => graphic.color = c, to, 0.1f);
        }
    }
}
