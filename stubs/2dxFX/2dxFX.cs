// Stand-in for the 2DxFX sprite effects asset: the effect components the scripts switch on and off; nothing is drawn.
using UnityEngine;

public class _2dxFX_Additive : MonoBehaviour { }

public class _2dxFX_Hologram_RawImage : MonoBehaviour { }
