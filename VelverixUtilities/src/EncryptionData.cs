/*
 * A serialized asset that holds the scrambled key, the IV and their scrambled lengths, hidden from
 * the Inspector.
 */
using UnityEngine;

namespace Velverix.Utilities
{
    public class EncryptionData: ScriptableObject
    {
        [HideInInspector] public byte[] net;
        [HideInInspector] public byte[] netSize;
        [HideInInspector] public byte[] fall;
        [HideInInspector] public byte[] fallSize;
    }
}
