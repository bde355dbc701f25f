/*
 * Gives a widget's color as four float fields that can be animated. Update copies them onto the
 * widget every frame, so a color set on the widget directly is overwritten.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class NGUIColorWrapper : MonoBehaviour {
	private UIWidget mWidget;

	public float r = 1;
	public float g = 1;
	public float b = 1;
	public float a = 1;
	void Awake(){
		mWidget = GetComponent<UIWidget> ();
	}
	// Update is called once per frame
	void Update () {
		mWidget.color = new Color(r, g, b, a);
	}

	/// <summary>
	/// Takes effect in the next Update, not at once.
	/// </summary>
	public void SetColor(Color clr){
		this.r = clr.r;
		this.g = clr.g;
		this.b = clr.b;
		this.a = clr.a;
	}
}
