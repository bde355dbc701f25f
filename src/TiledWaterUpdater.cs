/*
 * Animates a water material by recomputing its wave offset every frame from the time since the
 * level loaded. Start caches the renderer's shared material and the shader property IDs. Update
 * reads speed and scale from the material and writes back _WaveOffset and _WaveScale4.
 */
using UnityEngine;

public class TiledWaterUpdater : MonoBehaviour
{
    private int m_waveOffset;
    private int m_waveScale4;
    private int m_waveScale;
    private int m_waveSpeed;
    private Material m_kMat;

    private void Start()
    {
        // A shared material, so every renderer using it shows the same animation.
        m_kMat = GetComponent<Renderer>().sharedMaterial;
        m_waveOffset = Shader.PropertyToID("_WaveOffset");
        m_waveScale4 = Shader.PropertyToID("_WaveScale4");
        m_waveScale = Shader.PropertyToID("_WaveScale");
        m_waveSpeed = Shader.PropertyToID("WaveSpeed");
    }

    private void Update()
    {
        if (!m_kMat)
        {
            return;
        }

        Vector4 waveSpeed = m_kMat.GetVector(m_waveSpeed);
        float waveScale = m_kMat.GetFloat(m_waveScale);
        // The z and w components damp the base scale to 0.4 and 0.45 of its value.
        Vector4 waveScale4 = new Vector4(waveScale, waveScale, waveScale * 0.4f, waveScale * 0.45f);
        double t = Time.timeSinceLevelLoad / 20d;
        // IEEERemainder by 1 keeps each offset within [-0.5, 0.5]. Example: speed 2, scale 0.85
        // and t = 1 (20 seconds) give 1.7, which is written as -0.3.
        Vector4 offset = new Vector4(
            (float)System.Math.IEEERemainder(waveSpeed.x * waveScale4.x * t, 1d),
            (float)System.Math.IEEERemainder(waveSpeed.y * waveScale4.y * t, 1d),
            (float)System.Math.IEEERemainder(waveSpeed.z * waveScale4.z * t, 1d),
            (float)System.Math.IEEERemainder(waveSpeed.w * waveScale4.w * t, 1d));
        m_kMat.SetVector(m_waveOffset, offset);
        m_kMat.SetVector(m_waveScale4, waveScale4);
    }
}
