// Stands in for NGUI's UIDrawCall: here only its clipping kinds.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None,
        TextureMask,
        SoftClip
    }
}
