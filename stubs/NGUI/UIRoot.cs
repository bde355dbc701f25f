// Stand-in for NGUI's UIRoot: the top of a UI hierarchy, scaled so that activeHeight virtual pixels
// fill the screen height (camera orthographic size 1).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained,
        ConstrainedOnMobiles,
    }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth = false;
    public bool fitHeight = true;

    /// <summary>
    /// Height of the screen in virtual pixels. Flexible: the screen height kept within the minimum
    /// and maximum; Constrained (and on mobiles, which this build targets): the manual size fitted
    /// by width and/or height.
    /// </summary>
    public int activeHeight
    {
        get
        {
            float sw = Mathf.Max(1, Screen.width);
            float sh = Mathf.Max(1, Screen.height);
            if (scalingStyle == Scaling.Flexible)
            {
                if (sh < minimumHeight) return minimumHeight;
                if (sh > maximumHeight) return maximumHeight;
                return Mathf.RoundToInt(sh);
            }
            float aspect = sw / sh;
            float manualAspect = (float)manualWidth / manualHeight;
            if (fitWidth && fitHeight)
                return aspect < manualAspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
            if (fitWidth) return Mathf.RoundToInt(manualWidth / aspect);
            return manualHeight;
        }
    }

    public float pixelSizeAdjustment
    {
        get { return GetPixelSizeAdjustment(Screen.height); }
    }

    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        return root != null ? root.pixelSizeAdjustment : 1f;
    }

    /// <summary>
    /// Virtual pixels per screen pixel for a screen of the given height.
    /// </summary>
    public float GetPixelSizeAdjustment(int height)
    {
        height = Mathf.Max(2, height);
        return (float)activeHeight / height;
    }

    void Awake()
    {
        UpdateScale();
    }

    void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Update()
    {
        UpdateScale();
    }

    void UpdateScale()
    {
        float h = activeHeight;
        if (h <= 0f) return;
        float size = 2f / h;
        if (transform.localScale != new Vector3(size, size, size)) transform.localScale = new Vector3(size, size, size);
    }
}
