/*
 * In Awake, scales the object once so an image of imageWidth by imageHeigt covers the screen. It
 * stretches X when the screen is wider than the image and Y otherwise. The result is divided by
 * the product of all ancestors' localScale so the combined scale matches the computed factors.
 */
using UnityEngine;

public class CP_ImageAdjustToScreenRatio : MonoBehaviour
{
    public int imageWidth = 960;
    public int imageHeigt = 640;

    void _Adjust()
    {
        Vector3 vCorrectedScale = Vector3.one;
        float fScreenRatio = ((float)Screen.width / (float)Screen.height);
        float fImageRatio = ((float)imageWidth / (float)imageHeigt);
        float fScaleFactorX = 1;
        float fScaleFactorY = 1;
        float fScaleFactorZ = 1;

        // Example: a 1920x1080 screen (ratio about 1.778) with a 960x640 image (ratio 1.5) gives
        // an X factor of about 1.185 and a Y factor of 1.
        if (fScreenRatio > fImageRatio)
        {
            fScaleFactorX = fScreenRatio / fImageRatio;
        }
        else
        {
            fScaleFactorY = fImageRatio / fScreenRatio;
        }
        vCorrectedScale = new Vector3(fScaleFactorX, fScaleFactorY, fScaleFactorZ);
        Vector3 vParentsScale = Vector3.one;

        Transform obj = gameObject.transform.parent;
        // Multiplies every ancestor's localScale up to the root. Rotation is not taken into
        // account.
        while (obj != null)
        {
            vParentsScale = Vector3.Scale(vParentsScale, obj.localScale);
            obj = obj.parent;
        }

        gameObject.transform.localScale = new Vector3(vCorrectedScale.x / vParentsScale.x, vCorrectedScale.y / vParentsScale.y, vCorrectedScale.z / vParentsScale.z);

    }

	void Awake() 
    {
        _Adjust();
	}
}
