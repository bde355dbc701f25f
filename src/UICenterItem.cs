using UnityEngine;

public class UICenterItem : MonoBehaviour {
    
    public UITexture m_kIcon;
    public UILabel m_kLab;

    private float offset = 0;

	void Start () 
    {
        m_kLab.transform.localPosition = new Vector3(m_kIcon.transform.localScale.x + offset, -4, 0);
        float labSize = m_kLab.transform.localScale.x * NGUIMath.CalculateRelativeWidgetBounds(m_kLab.transform).size.x;
        if (labSize <= 10)
            labSize = 10;
        float width = m_kIcon.transform.localScale.x + labSize + offset;
        gameObject.transform.localPosition = new Vector3(-width / 2, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
	}

    void OnEnable()
    {
    }

	// Update is called once per frame
	void Update () 
    {
      
    }
}
