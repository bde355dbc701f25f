/*
 * Animates only the alpha channel of one colour property on the materials of this renderer, or of
 * all child renderers. It evaluates `_curve` at normalised time from 0 to 1 each frame. The curve
 * either loops every `_duration` seconds or plays once and then stops writing.
 */
using UnityEngine;
using System.Collections.Generic;

class MaterialAlphaAnim : MonoBehaviour
{
    public AnimationCurve _curve = new AnimationCurve();
    public bool _loop;
    public bool _includeChildren;
    public float _duration = 1f;
    public string _shaderPropName = "_TintColor";


    private int propId = -1;
    private List<Material> materials = new List<Material>();
    private float elaspeTime;

    void Start()
    {
        // Until Start sets the id, `propId` stays -1 and Update does nothing.
        propId = Shader.PropertyToID(_shaderPropName);
        // The floor on duration keeps the divisions in Update from dividing by zero.
        _duration = Mathf.Max(0.00001f, _duration);
        if (_includeChildren)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (var item in renderers)
            {
                // `.materials` gives per-renderer instances, so shared materials elsewhere are
                // unchanged.
                materials.AddRange(item.materials);
            }
        }
        else
        {
            Renderer renderer = GetComponent<Renderer>();
            materials.AddRange(renderer.materials);
        }
    }

    void Update()
    {
        if (propId == -1)
            return;
        elaspeTime += Time.deltaTime;
        float t = 0;
        if (_loop)
        {
            // Example: with duration 2 and 5 seconds elapsed, 5 % 2 = 1, so t = 0.5.
            t = (elaspeTime % _duration) / _duration;
        }
        else
        {
            // Once past the duration, writing stops, so the alpha stays at the last evaluated
            // value, which may come from a t slightly below 1.
            if (elaspeTime > _duration)
                return;
            t = elaspeTime / _duration;
        }

        float alpha = _curve.Evaluate(t);
        for (int i = 0, c = materials.Count; i < c; i++)
        {
            var color = materials[i].GetColor(propId);
            color.a = alpha;
            materials[i].SetColor(propId, color);
        }
        
    }
}
