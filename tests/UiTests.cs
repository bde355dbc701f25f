using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class UiTests : IDisposable
{
    public UiTests()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Resources"))) dir = Path.GetDirectoryName(dir);
        string data = Path.Combine(Path.GetTempPath(), "uitests");
        Directory.CreateDirectory(data);
        EngineLoop.Init(Path.Combine(dir, "Resources"), data);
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
        list.MoveTo(5, true);
        Assert.Null(list.FindRealItem(0));
        Assert.Equal(new Vector3(0, -600, 0), list.FindRealItem(12).transform.localPosition);
        updated.Sort();
        Assert.Equal(new[] { 10, 11, 12, 13, 14, 15, 16, 17 }, updated.ToArray());

        updated.Clear();
        list.ResizeItemCount(3);
        Assert.Equal(4, destroyed.Count);
        Assert.Equal(new[] { 0, 1, 2 }, updated.ToArray());
        Assert.Null(list.FindRealItem(3));
    }
}
