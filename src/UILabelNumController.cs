/*
 * Watches the text of m_kLabel and writes ceil(min(value, maxNum) * ratio) into the UILabel on
 * this GameObject. For example, with maxNum 100 and ratio 0.5, "250" gives "50" and "33" gives
 * "17". Empty text counts as 0, and text that is not a number leaves the output unchanged.
 */
using UnityEngine;

public class UILabelNumController : MonoBehaviour
{

    public UILabel m_kLabel;
    public int maxNum;
    public float ratio = 1.0f;

    private string strCurValue = "0";

    // Use this for initialization
    void Start ()
    {
        strCurValue = m_kLabel.text;
        int iStartValue;
        // If the starting text is not a number, TryParse leaves 0, so the output starts at "0".
        int.TryParse(strCurValue, out iStartValue);
        OnValueChange(iStartValue);
    }

    // Update is called once per frame
    void Update ()
    {
        if(strCurValue != m_kLabel.text)
        {
            strCurValue = m_kLabel.text;
            if (strCurValue == string.Empty)
                OnValueChange(0);
            else
            {
                int iCurValue;
                if(int.TryParse(strCurValue, out iCurValue))
                {
                    OnValueChange(iCurValue);
                }
            }
        }
    }

    public void OnValueChange(int iCurValue)
    {
        UILabel label = gameObject.GetComponent<UILabel>();

        if (maxNum >= iCurValue)
        {
            label.text = Mathf.Ceil(iCurValue * ratio).ToString();
        }
        else
        {
            label.text = Mathf.Ceil(maxNum * ratio).ToString();
        }
    }
}
