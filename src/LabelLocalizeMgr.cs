/*
 * At play start, sets the attached label's text to the localized string for nameInCSV, followed by
 * the localized extension if one is given; an empty name shows "missing" and logs an error.
 */
using UnityEngine;

[AddComponentMenu("I18n/LabelLocalizeMgr")]
[ExecuteInEditMode]
public class LabelLocalizeMgr : MonoBehaviour
{
    public string nameInCSV;
    public string extension;
	
	void Awake()
    {
        // Edit mode is skipped, so the label text stays as authored in the editor.
        if (Application.isPlaying)
        {
            UILabel label = GetComponent<UILabel>();
            if (!string.IsNullOrEmpty(nameInCSV))
            {
                label.text = UTF8String.Lan(nameInCSV);
            }
            else
            {
                GetComponent<UILabel>().text = "missing";
                Debug.LogError("[Label Localization] Forgot to set the name in csv for " + gameObject.name + ", please fix it in editor");
                return;
            }

            if(!string.IsNullOrEmpty(extension))
            {
                label.text += UTF8String.Lan(extension);
            }
        }
    }
}
