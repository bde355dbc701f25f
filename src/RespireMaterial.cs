/*
 * Pulses the alpha of an NGUI UITexture by writing white with a varying alpha to `_Color` on its
 * draw call's dynamic material. CIRCLE repeats a fade-out-and-in cycle, while SINGLE fades in once
 * and holds.
 */
using UnityEngine;

public class RespireMaterial : MonoBehaviour
{
    public enum RespireType
    {
        CIRCLE = 1,//圈
        SINGLE = 2,//单线
    }

    public RespireType type = RespireType.CIRCLE;

    public float m_Alpha;
    private float m_curTime;
    public float m_CircleTime = 2f;
    public UITexture tex;

	// Use this for initialization
	void Start ()
	{
	    tex = GetComponent<UITexture>();
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Nothing happens until NGUI has created a draw call with a dynamic material for the
        // texture.
        if (tex != null && tex.drawCall != null && tex.drawCall.dynamicMaterial != null)
	    {
            float curalpha = type == RespireType.CIRCLE ? _GetCicleAlpha() : _GetLineAlpha();
            tex.drawCall.dynamicMaterial.SetColor("_Color", new Color(1,1,1,curalpha));
	    }
	}

    float _GetCicleAlpha()
    {
        // A triangle wave computed before time advances. For example, with `m_CircleTime` 2, alpha
        // is 1 at 0 s, 0 at 1 s and back to 1 at 2 s, and then the cycle restarts.
        float res = Mathf.Abs(0.5f - m_curTime/m_CircleTime)*2;
        m_curTime += Time.deltaTime;
        if (m_curTime > m_CircleTime)
        {
            m_curTime = 0;
        }

        return res;
    }

    float _GetLineAlpha()
    {
        // Rises from 0 to 1 over 1.5 seconds and is clamped at 1 after that; `m_curTime` keeps
        // growing.
        float res = m_curTime/1.5f;
        m_curTime += Time.deltaTime;
        return Mathf.Clamp(res, 0, 1);
    }
}
