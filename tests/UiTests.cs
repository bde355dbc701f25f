using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class UiTests : IDisposable
{
    internal static string Root;

    public UiTests()
    {
        Start();
    }

    internal static void Start()
    {
        EngineLoop.Reset();
        Root = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(Root, "Resources"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
        string data = Path.Combine(Path.GetTempPath(), "uitests");
        if (Directory.Exists(data)) Directory.Delete(data, true);
        EngineLoop.Init(Path.Combine(Root, "Resources"), data);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    static GameObject Load(string path)
    {
        return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
    }

    [Fact]
    public void WrapViewRecyclesRowsAndReportsItems()
    {
        GameObject view = Load("UI/Test/WrapView");
        UT_UIScrollView list = view.GetComponentInChildren<UT_UIScrollView>();
        var updated = new List<int>();
        var destroyed = new List<GameObject>();
        int clicked = -1;
        list.onUpdateItem += (go, i) => updated.Add(i);
        list.onDestoryGo += go => destroyed.Add(go);
        list.onClickItem += (go, i) => clicked = i;
        EngineLoop.Frame();

        list.ResizeItemCount(20);
        Assert.True(list.mItemLoaded);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, updated.ToArray());
        Assert.Null(list.FindRealItem(8));
        list.FindItem(1, 1).SendMessage("OnClick");
        Assert.Equal(3, clicked);

        updated.Clear();
        list.MoveTo(1, true);
        Assert.Equal(new[] { 8, 9 }, updated.ToArray());
        UT_UIScrollView.mUpdateOnce = false;
        updated.Clear();
        list.MoveTo(2, true);
        UT_UIScrollView.mUpdateOnce = true;
        Assert.Equal(8, updated.Count);

        updated.Clear();
        list.MoveTo(5, true);
        Assert.Null(list.FindRealItem(0));
        Assert.Equal(new Vector3(0, -600, 0), list.FindRealItem(12).transform.localPosition);
        updated.Sort();
        Assert.Equal(new[] { 12, 13, 14, 15, 16, 17 }, updated.ToArray());

        updated.Clear();
        list.ResizeItemCount(3);
        Assert.Equal(4, destroyed.Count);
        Assert.Equal(new[] { 0, 1, 2 }, updated.ToArray());
        Assert.Null(list.FindRealItem(3));
    }

    [Fact]
    public void WrapViewFillsEmptyCellsWithTheDefaultBackground()
    {
        GameObject view = Load("UI/Test/WrapView");
        UT_UIScrollView list = view.GetComponentInChildren<UT_UIScrollView>();
        list.mDefaultItemBG = new GameObject("BG");
        EngineLoop.Frame();
        list.ResizeItemCount(3);
        int items = 0, bgs = 0;
        foreach (Transform t in list.transform)
        {
            if (!t.gameObject.activeSelf) continue;
            if (t.name.StartsWith("BG")) bgs++;
            else if (t.name != "Bounds") items++;
        }
        Assert.Equal(3, items);
        Assert.Equal(5, bgs);
    }

    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static Transform Find(GameObject root, string path)
    {
        return root.transform.Find(path);
    }

    [Fact]
    public void FontPoolRebindsLabelFontsByName()
    {
        GameObject root = Load("UI/Test/Fonts");
        EngineLoop.Frame();
        Assert.Equal("Title", Find(root, "Ttf").GetComponent<UILabel>().trueTypeFont.name);
        Assert.Same(UIFontPool.GetUIFont("Num"), Find(root, "Bmp").GetComponent<UILabel>().bitmapFont);
        Assert.NotNull(UIFontPool.GetUIFont("Num"));
        Assert.Null(UIFontPool.GetFont("Other"));
    }

    [Fact]
    public void LayoutHelpersPlaceAndOffsetDepths()
    {
        GameObject root = Load("UI/Test/Layout");
        EngineLoop.Frame();
        Assert.Equal(new Vector3(94, 5, 0), Find(root, "Icon").localPosition);
        Assert.Equal(12, Find(root, "Depth/C").GetComponent<UIWidget>().depth);
        Assert.Equal(10, Find(root, "Depth").GetComponent<UIWidget>().depth);
        Assert.Equal(new Vector3(30, -4, 0), Find(root, "Center/Lab").localPosition);
        Assert.Equal(-45f, Find(root, "Center").localPosition.x);
    }

    [Fact]
    public void ScreenFitScalesFollowTheScreen()
    {
        Screen.SetSize(1136, 640);
        UIRoot root = Add<UIRoot>("Root");
        UT_UIScaleAdapter adapter = Add<UT_UIScaleAdapter>("A", root.transform);
        Transform half = new GameObject("Half").transform;
        half.localScale = new Vector3(0.5f, 0.5f, 1f);
        CP_ImageAdjustToScreenRatio image = Add<CP_ImageAdjustToScreenRatio>("B", half);
        Assert.Equal(new Vector3(1136f / 640f / 1.5f * 2f, 2f, 1f), image.transform.localScale);
        EngineLoop.Run(2);
        Assert.Equal(1f, adapter.transform.localScale.x);
        EngineLoop.Frame();
        Assert.Equal(720f / 640f, adapter.transform.localScale.x, 4);
    }

    [Fact]
    public void CheckboxTogglesAndClickControllerLocksTheButton()
    {
        GameObject btn = new GameObject("Btn");
        BoxCollider box = btn.AddComponent<BoxCollider>();
        UIButtonClickController ctrl = btn.AddComponent<UIButtonClickController>();
        ctrl.m_fClickRepeatTime = 0.5f;
        ctrl.m_bColorTween = true;
        UICheckbox check = btn.AddComponent<UICheckbox>();
        check.m_kCheckMark = new GameObject("Mark");
        UISprite sprite = Add<UISprite>("S", btn.transform);
        EngineLoop.Frame();
        Assert.True(check.m_kCheckMark.activeSelf);

        btn.SendMessage("OnClick");
        Assert.False(check.m_kCheckMark.activeSelf);
        Assert.False(box.enabled);
        Assert.Equal(Color.gray, sprite.color);
        EngineLoop.Run(10);
        Assert.False(box.enabled);
        EngineLoop.Run(10);
        Assert.True(box.enabled);
        Assert.Equal(Color.white, sprite.color);
    }

    [Fact]
    public void DragHelpersBroadcastAndCullChildren()
    {
        int started = -1, ended = 0;
        Action<int> onStart = v => started = v;
        Action onEnd = () => ended++;
        MessageHelper.AddListener(MessageName.MN_SoldireDead, onStart);
        MessageHelper.AddListener(MessageName.MN_CITY_FADE_IN, onEnd);
        UIDragItem item = Add<UIDragItem>("Item");
        item.m_iMsgIDDragStart = MessageName.MN_SoldireDead;
        item.m_iMsgIDDragEnd = MessageName.MN_CITY_FADE_IN;
        item.SendMessage("OnDragStart");
        item.SendMessage("OnDragEnd");
        MessageHelper.RemoveListener(MessageName.MN_SoldireDead, onStart);
        MessageHelper.RemoveListener(MessageName.MN_CITY_FADE_IN, onEnd);
        Assert.Equal(0, started);
        Assert.Equal(1, ended);

        UIPanel panel = Add<UIPanel>("Panel");
        UIDragPanelMonitor monitor = Add<UIDragPanelMonitor>("Grid", panel.transform);
        monitor.m_kRect = new Vector2(150, 150);
        UIGrid grid = monitor.gameObject.AddComponent<UIGrid>();
        grid.cellWidth = 100;
        for (int i = 0; i < 3; i++) new GameObject("C" + i).transform.parent = monitor.transform;
        for (int i = 0; i < 3; i++) monitor.transform.GetChild(i).localPosition = new Vector3(i * 100, 0, 0);
        panel.transform.localPosition = new Vector3(-100, 0, 0);
        EngineLoop.Frame();
        Assert.True(monitor.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(monitor.transform.GetChild(2).gameObject.activeSelf);
        monitor.SetValidCount(2);
        EngineLoop.Frame();
        Assert.Equal(0f, panel.transform.localPosition.x);
        Assert.True(monitor.transform.GetChild(1).gameObject.activeSelf);
        Assert.False(monitor.transform.GetChild(2).gameObject.activeSelf);
    }

    [Fact]
    public void NumberLabelMirrorsItsSourceCappedAndScaled()
    {
        UILabel src = Add<UILabel>("Src");
        src.text = "250";
        UILabelNumController ctrl = Add<UILabelNumController>("Dst");
        UILabel dst = ctrl.gameObject.AddComponent<UILabel>();
        ctrl.m_kLabel = src;
        ctrl.maxNum = 100;
        ctrl.ratio = 0.5f;
        EngineLoop.Frame();
        Assert.Equal("50", dst.text);
        src.text = "33";
        EngineLoop.Frame();
        Assert.Equal("17", dst.text);
        src.text = "x";
        EngineLoop.Frame();
        Assert.Equal("17", dst.text);
    }

    [Fact]
    public void FastBlurSpreadsAPixel()
    {
        Texture2D tex = new Texture2D(9, 1);
        for (int x = 0; x < 9; x++) tex.SetPixel(x, 0, x == 4 ? Color.white : Color.black);
        tex.Apply();
        UITexture ui = Add<UITexture>("Tex");
        ui.mainTexture = tex;
        ui.gameObject.AddComponent<UITextureFastBlur>().blurSize = 2;
        EngineLoop.Frame();
        Texture2D blurred = (Texture2D)ui.mainTexture;
        Assert.NotSame(tex, blurred);
        Assert.InRange(blurred.GetPixel(4, 0).r, 0.01f, 0.99f);
        Assert.True(blurred.GetPixel(3, 0).r > 0f);
        Assert.Equal(0f, blurred.GetPixel(0, 0).r);
    }

    [Fact]
    public void PageViewSwitchesByDotArrowAndDrag()
    {
        GameObject root = Load("UI/Test/PageView");
        CP_PageView view = root.GetComponentInChildren<CP_PageView>();
        SpringPanel spring = view.GetComponent<SpringPanel>();
        var edges = new List<EDir>();
        view.OnTriggerEdge = d => edges.Add(d);
        EngineLoop.Frame();
        view.SetCount(3);
        EngineLoop.Frame();
        Transform dots = Find(root, "Dots");
        Assert.Equal(4, dots.childCount);
        Assert.Equal("White", dots.Find("0").GetComponent<UISprite>().spriteName);

        dots.Find("1").gameObject.SendMessage("OnClick");
        Assert.Equal(-200f, spring.target.x);
        Assert.Equal("Black", dots.Find("0").GetComponent<UISprite>().spriteName);
        Assert.Equal("White", dots.Find("1").GetComponent<UISprite>().spriteName);
        Find(root, "Arrows/R").gameObject.SendMessage("OnClick");
        Assert.Equal(-400f, spring.target.x);
        Assert.Equal(EDir.Right, edges[edges.Count - 1]);

        GameObject page = Find(root, "View/2").gameObject;
        page.SendMessage("OnDrag", new Vector2(-30, 2));
        page.SendMessage("OnDragEnd");
        Assert.Equal(-200f, spring.target.x);
        Assert.Equal(EDir.Left, CP_PageView.GetOffsetDir(-5, 1));
        Assert.Equal(EDir.Up, CP_PageView.GetOffsetDir(1, 5));
    }

    [Fact]
    public void ColorWrapperDrivesTheWidgetColour()
    {
        UIWidget w = Add<UIWidget>("W");
        NGUIColorWrapper wrap = w.gameObject.AddComponent<NGUIColorWrapper>();
        wrap.g = 0.5f;
        EngineLoop.Frame();
        Assert.Equal(new Color(1, 0.5f, 1, 1), w.color);
    }
}
