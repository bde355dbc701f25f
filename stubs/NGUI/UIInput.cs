// Stand-in for NGUI's UIInput: a text field. Clicking selects it (UICamera.selectedObject); while
// selected it takes the typed text from Input.inputString ('\b' deletes, a line break submits) and
// shows its value, or the default text when empty, in its label.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the focused field in the static selection; value changes go through Set, which trims to
/// characterLimit, refreshes the label and runs onChange with current set to this field, then
/// restores it.
/// </summary>
public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public static UIInput selection;

    public UILabel label;
    public int characterLimit = 0;
    public bool selectAllTextOnFocus = true;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [SerializeField] protected string mDefaultText = "";

    bool mInit = false;
    bool mSelectAll = false;

    public string value
    {
        get { return mValue ?? ""; }
        set { Set(value, true); }
    }

    public string defaultText
    {
        get { Init(); return mDefaultText; }
        set { mInit = true; mDefaultText = value; UpdateLabel(); }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (selection == this) UICamera.selectedObject = null;
        }
    }

    void Init()
    {
        if (mInit) return;
        mInit = true;
        if (string.IsNullOrEmpty(mDefaultText) && label != null) mDefaultText = label.text;
    }

    void Start()
    {
        Init();
        UpdateLabel();
    }

    void OnDisable()
    {
        if (selection == this) isSelected = false;
    }

    void OnSelect(bool selected)
    {
        if (selected)
        {
            selection = this;
            mSelectAll = selectAllTextOnFocus;
        }
        else if (selection == this)
        {
            selection = null;
        }
        UpdateLabel();
    }

    void Update()
    {
        if (selection != this) return;
        string typed = Input.inputString;
        if (string.IsNullOrEmpty(typed)) return;
        string text = value;
        // Unlike NGUI's UIInput, this stub has no caret, validation or touch keyboard: characters
        // are appended and backspace removes the last.
        for (int i = 0; i < typed.Length; ++i)
        {
            char c = typed[i];
            if (c == '\n' || c == '\r')
            {
                Set(text, true);
                Submit();
                text = value;
                continue;
            }
            if (mSelectAll) { text = ""; mSelectAll = false; }
            if (c == '\b')
            {
                if (text.Length > 0) text = text.Substring(0, text.Length - 1);
            }
            else if (characterLimit <= 0 || text.Length < characterLimit)
            {
                text += c;
            }
        }
        Set(text, true);
    }

    public void Submit()
    {
        UIInput before = current;
        current = this;
        EventDelegate.Execute(onSubmit);
        current = before;
    }

    protected void Set(string text, bool notify)
    {
        if (text == null) text = "";
        if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
        if (mValue == text) return;
        mValue = text;
        UpdateLabel();
        if (notify)
        {
            UIInput before = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = before;
        }
    }

    void UpdateLabel()
    {
        Init();
        if (label != null) label.text = string.IsNullOrEmpty(mValue) && !isSelected ? mDefaultText : mValue;
    }
}
