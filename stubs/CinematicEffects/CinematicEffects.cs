// Stand-in for Unity's Cinematic Image Effects (UnityStandardAssets.CinematicEffects): the camera effect components the
// scripts switch on and off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    public class TonemappingColorGrading : MonoBehaviour { }

    public class AntiAliasing : MonoBehaviour { }
}
