// Stands in for NGUI's UIRoot: the marker at the top of the UI tree.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
