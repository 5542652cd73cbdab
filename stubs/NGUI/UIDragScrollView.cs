// Stands in for NGUI's UIDragScrollView: names the scroll view a drag on this object moves.
public class UIDragScrollView : UnityEngine.MonoBehaviour
{
    UIScrollView mScrollView;

    public UIScrollView scrollView
    {
        get { return mScrollView; }
        set { mScrollView = value; }
    }
}
