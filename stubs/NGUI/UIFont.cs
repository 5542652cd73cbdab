// Stands in for NGUI's UIFont: a bitmap font a label can name; it draws nothing here.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
