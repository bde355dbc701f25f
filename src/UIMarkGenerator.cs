/*
 * Places a labelled marker beside every active UITexture and UILabel in a UI hierarchy. The marker
 * shows the widget's rounded local position, its size, its texture or font name and any tint that
 * is not white. m_markNode is a template: its frame and label are resized and filled for each
 * widget before it is cloned, so each clone keeps the values set just before it was made.
 * GetUIPrefab picks a UI root that is not the mark prefab itself, and StartMarking walks a given
 * hierarchy and calls ShowMark once per matching widget.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIMarkGenerator : MonoBehaviour {
	public GameObject m_markNode;
	public UITexture m_markNodeFrame;
	public UILabel m_markNodeLabel;

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Skips the mark prefab both under its own name and under the "(Clone)" name Unity gives
	/// instantiated copies. The first other root found wins, and null is returned when there is
	/// none. FindObjectsOfType has no defined order, so with several roots any of them may be
	/// chosen.
	/// </summary>
	GameObject GetUIPrefab() {
		UIRoot[] uiRoots = FindObjectsOfType<UIRoot>();
		for(int i=0; i<uiRoots.Length; ++i) {
			if(uiRoots[i].gameObject.name != "UI_Mark_Prefab" &&
			   uiRoots[i].gameObject.name != "UI_Mark_Prefab(Clone)") {
				return uiRoots[i].gameObject;
			}
		}
		return null;
	}

	void StartMarking(GameObject prefab) {
		// The result includes the root's own Transform, so the root is marked too if it is a
		// widget.
		Transform[] trans = prefab.GetComponentsInChildren<Transform>();
		for(int i=0; i<trans.Length; ++i) {
			GameObject go = trans[i].gameObject;
			if(!go.activeInHierarchy) {
				continue;
			}

			UITexture texture = go.GetComponent<UITexture>();
			// The texture check comes first, so an object carrying both components gets only a
			// texture mark.
			if(texture != null) {
				// Uses the position relative to the parent, rounded; for example (12.6, -3.4)
				// becomes "(13, -3) ".
				string info = "(" + Mathf.RoundToInt(go.transform.localPosition.x) + ", " + Mathf.RoundToInt(go.transform.localPosition.y) + ") ";
				info += GetUITextureMarkInfo(texture);
				ShowMark(texture, info);
				continue;
			} else {
				UILabel label = go.GetComponent<UILabel>();
				if(label != null) {
					string info = "(" + Mathf.RoundToInt(go.transform.localPosition.x) + ", " + Mathf.RoundToInt(go.transform.localPosition.y) + ") ";
					info += GetUILabelMarkInfo(label);
					ShowMark(label, info);
					continue;
				} else {
					// skip this gameobject
				}
			}
		}
	}

	void ShowMark(UIWidget widget, string info) {
		// The template frame is sized before cloning so that the clone copies the widget's width
		// and height.
		m_markNodeFrame.width = widget.width;
		m_markNodeFrame.height = widget.height;

		m_markNodeLabel.text = info;

		GameObject markNode = (GameObject)Instantiate(m_markNode);
		// The clone sits next to the template, is moved to the widget's world position, and is
		// then shifted in local space.
		markNode.transform.parent = m_markNode.transform.parent;
		markNode.transform.localScale = widget.transform.localScale;
		markNode.transform.position = widget.gameObject.transform.position;
		markNode.transform.localPosition += GetPositionOffset(widget);
		markNode.name = "[mark]" + widget.gameObject.name;
		markNode.SetActive(true);
		return;
	}

	string GetUITextureMarkInfo(UITexture texture) {
		string info = string.Empty;
		if(texture == null) {
			return info;
		}

		info = texture.width + "x" + texture.height + "\n";

		if(texture.mainTexture != null) {
			info += texture.mainTexture.name + " " + GetColorCode(texture.color);
		} else {
			info += GetColorCode(texture.color);
		}
		return info;
	}

	/// <summary>
	/// Pure white returns nothing, so an untinted widget adds no line. Alpha is prefixed only when
	/// the colour is translucent; for example (255,0,0,128) gives "\n#80FF0000".
	/// </summary>
	string GetColorCode(Color color) {
		if(color == Color.white)
			return string.Empty;

		Color32 color32 = (Color32)color;
		string code = "\n#";
		if(color32.a < 255) {
			code += string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color32.a, color32.r, color32.g, color32.b);
		} else {
			code += string.Format("{0:X2}{1:X2}{2:X2}", color32.r, color32.g, color32.b);
		}
		return code;
	}

	string GetUILabelMarkInfo(UILabel label) {
		string info = string.Empty;
		if(label == null) {
			return info;
		}

		info = label.width + "x" + label.height + "\n" +
			(label.trueTypeFont != null ? label.trueTypeFont.name : string.Empty) + " " +
				label.fontSize;

		return info;
	}

	Vector3 GetPositionOffset(UIWidget widget) {
		// pivotOffset is (0,0) at the bottom-left pivot and (1,1) at the top-right. A centred
		// 100x40 widget with pivot (0.5,0.5) gets an offset of (50,20), which places the mark at
		// its top-right corner.
		Vector2 markInfoOffset = new Vector2((1.0f - widget.pivotOffset.x) * widget.width, (1.0f - widget.pivotOffset.y) * widget.height);
		return new Vector3(markInfoOffset.x, markInfoOffset.y, 0);
	}
}
