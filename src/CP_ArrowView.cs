using UnityEngine;

// The arrows of a CP_PageView: a click on mLeftArrow calls switchDir(false), on mRightArrow switchDir(true).
public class CP_ArrowView : MonoBehaviour
{
    public delegate void SwitchDir(bool toRight);

    public GameObject mLeftArrow;
    public GameObject mRightArrow;
    public SwitchDir switchDir;

    void Start()
    {
        if (mLeftArrow != null)
        {
            UIEventListener.Get(mLeftArrow).onClick += delegate { OnArrow(false); };
        }
        if (mRightArrow != null)
        {
            UIEventListener.Get(mRightArrow).onClick += delegate { OnArrow(true); };
        }
    }

    void OnArrow(bool toRight)
    {
        if (switchDir != null)
        {
            switchDir(toRight);
        }
    }
}
