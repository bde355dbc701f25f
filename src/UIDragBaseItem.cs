/*
 * Base for items in a drag list: it can attach a script-driven UIScript component and lets
 * subclasses react to selection and to newly assigned data.
 */
using UnityEngine;

public class UIDragBaseItem : MonoBehaviour
{
    public string m_kUiScriptFile = null;
    //外部设置的数据
    private object data = null;
    public object Data
    {
        get { return data; }
        set
        {
            data = value;
            // Every assignment triggers a refresh, even when the same object is assigned again.
            RefreshData();
        }
    }

    //此脚本对应的Lua脚本对象
    private UIScript m_kLuaScript = null;

    #region Unity游戏循环

    private void Awake()
    {
        // The script file name must be set before Awake, for example in the inspector; setting it
        // later attaches nothing.
        if (!string.IsNullOrEmpty(m_kUiScriptFile))
        {
            //给该对象添加一个UIScript脚本
            m_kLuaScript = gameObject.AddComponent<UIScript>();
            m_kLuaScript.m_kUiScriptFile = m_kUiScriptFile;
        }
    }

    #endregion

    #region 选中

    public void Select(bool selected)
    {
        OnDragSelect(selected);
    }

    //拖拽时被选中
    protected virtual void OnDragSelect(bool selected)
    {
    }

    #endregion

    #region 数据

    //外部参数改变后要做的事
    protected virtual void RefreshData()
    {
    }

    #endregion
}
