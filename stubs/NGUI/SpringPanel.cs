// Stands in for NGUI's SpringPanel: moves a panel to its target; here the move is made at once.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        sp.target = pos;
        NGUITools.MovePanel(go.transform, pos);
        sp.enabled = false;
        return sp;
    }
}
