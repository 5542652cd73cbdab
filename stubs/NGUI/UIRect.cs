// Stands in for NGUI's UIRect: the base of widgets and panels, with alpha and the four anchor points.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnUpdate,
        OnStart
    }

    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    public abstract float alpha { get; set; }

    // There is no screen here to lay anchors out against: the anchor values are only kept.
    public void ResetAnchors()
    {
    }

    public void UpdateAnchors()
    {
    }
}
