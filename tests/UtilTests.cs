/*
 * Tests shared helper classes and small components: hashing, RSA, a JSON model, string and bit
 * helpers, caches, singletons, a graph search, hierarchy helpers and camera-plane maths. Most
 * tests call static helpers directly and assert their results. Several touch shared state and
 * reset it so that later tests are unaffected: files under Application.persistentDataPath, the
 * singletons GameCfgManager and UT_IniConfigSystem, the thread culture and the static
 * DestroyObjectCollecter.AddToCache. Component tests run EngineLoop.Frame so Unity callbacks fire
 * before the asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Dijkstra;
using UnityEngine;
using Xunit;
using Zenbenex.Json;

// Utilities and data (X1-X3, X5, X6, X13, X15, X17-X22).
public class UtilTests : TestEnv
{
    [Fact]
    public void Md5OfTextAndFilesIsLowercaseHex()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Sum.Calc("abc"));
        // Calc16 returns the middle 16 hex characters of the full 32-character hash, indexes 8 to
        // 23.
        Assert.Equal("3cd24fb0d6963f7d", Md5Sum.Calc16("abc"));
        // Hashing the bytes, the file path and the string must all give the same text.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Checksum.Calculate(Encoding.UTF8.GetBytes("abc")));
        string path = Path.Combine(Application.persistentDataPath, "md5.txt");
        File.WriteAllText(path, "abc");
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Checksum.Calculate(path));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Sum.GetMD5HashFromFile(path));
        // a file that a reader holds open (sharing reads only) hashes too
        using (File.OpenRead(path))
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Sum.GetMD5HashFromFile(path));
        }
        // a byte below 0x10 keeps its leading zero
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Md5Sum.Calc(""));
    }

    [Fact]
    public void RsaRoundTripsWithTheCallersKeys()
    {
        using (var rsa = new RSACryptoServiceProvider(1024))
        {
            string cipher = RSA.RSAEncrypt(rsa.ToXmlString(false), "héllo");
            // The public key XML encrypts and the private key XML decrypts; the non-ASCII text has
            // to survive the round trip.
            Assert.Equal("héllo", RSA.RSADecrypt(rsa.ToXmlString(true), cipher));
        }
    }

    [Fact]
    public void JsonModelNavigatesValuesModelsAndCollections()
    {
        var m = new CommonJsonModel("{\"a\":\"1\",\"b\":{\"c\":\"x\"},\"d\":[{\"e\":\"2\"},{\"e\":\"3\"}]}");
        Assert.True(m.IsModel());
        // Keys come back in their order in the source text.
        Assert.Equal(new[] { "a", "b", "d" }, m.GetKeys().ToArray());
        Assert.True(m.IsValue("a"));
        Assert.Equal("1", m.GetValue("a"));
        Assert.True(m.IsModel("b"));
        Assert.Equal("x", m.GetModel("b").GetValue("c"));
        Assert.True(m.IsCollection("d"));
        List<CommonJsonModel> items = m.GetCollection("d").GetCollection();
        Assert.Equal("3", items[1].GetValue("e"));
        // A missing key gives null rather than an exception.
        Assert.Null(m.GetValue("zz"));

        // an empty value, and string values holding commas, braces and brackets
        var s = new CommonJsonModel("{\"e\":\"\",\"t\":\"a, {b\",\"u\":\"[c\"}");
        Assert.True(s.IsValue("e"));
        // An empty string is still a value, so asking for it as a model gives null.
        Assert.Null(s.GetModel("e"));
        Assert.Equal(new[] { "e", "t", "u" }, s.GetKeys().ToArray());
        Assert.Equal("a, {b", s.GetValue("t"));
        Assert.Equal("[c", s.GetValue("u"));
    }

    [Fact]
    public void StringAndBitHelpers()
    {
        Assert.Equal("a,b,c", TkString.FromList(new List<string> { "a", "b", "c" }, ","));
        Assert.Equal("", TkString.FromArray(null, ","));
        // With the flag true the suffix matches case-insensitively, so ".TXT" is stripped by
        // ".txt".
        Assert.Equal("file", TkString.GetFromSuffix("file.TXT", ".txt", true));
        Assert.Equal("", TkString.GetFromPrefix("abc", "x", false));
        // Token 1 is the empty text between the two commas; index 3 is past the three tokens 0..2,
        // so it gives null.
        Assert.Equal("", TkString.GetToken("a,,b", 1, ','));
        Assert.Null(TkString.GetToken("a,,b", 3, ','));
        Assert.Equal("cba", TkString.Reverse("abc"));

        // 255, 10 and 0 become FF0A00; alpha 128 adds 80 unless the flag drops it, and an array of
        // fewer than four entries gives "".
        Assert.Equal("[FF0A00]t[-]", StringHelper.GetRgbaTextStr("t", new[] { 255, 10, 0, 128 }, true));
        Assert.Equal("[FF0A0080]t[-]", StringHelper.GetRgbaTextStr("t", new[] { 255, 10, 0, 128 }));
        Assert.Equal("", StringHelper.GetRgbaTextStr("t", new[] { 1, 2 }));
        // Too few arguments leave the format text unchanged instead of throwing.
        Assert.Equal("{0} {1}", StringHelper.SafeStringFormat("{0} {1}", 1));
        // 1234567 becomes 1234K, dropping the remainder; 99999 stays as is, and 250000000 becomes
        // 250M.
        Assert.Equal("1234K", StringHelper.NumberShorthand(1234567));
        Assert.Equal("99999", StringHelper.NumberShorthand(99999));
        Assert.Equal("250M", StringHelper.NumberShorthand(250000000));

        byte[] bits = new byte[2];
        // Bit 10 lives in byte 10 / 8 = 1 at position 10 % 8 = 2, so that byte becomes 4.
        Assert.True(BitOperator.SetBitFlag(bits, 10, true));
        Assert.Equal(4, bits[1]);
        Assert.True(BitOperator.GetBitFlag(bits, 10));
        // Bit 16 is past the 16 bits of two bytes, so the set is refused, and a negative index
        // reads as false.
        Assert.False(BitOperator.SetBitFlag(bits, 16, true));
        Assert.False(BitOperator.GetBitFlag(bits, -1));
        BitOperator.SetBitFlag(bits, 10, false);
        Assert.Equal(0, bits[1]);
        // int.MinValue has only bit 31 set; bit 32 is outside an int, so it reads as false even
        // for -1, which has every bit set.
        Assert.True(BitOperator.GetBitFlag(int.MinValue, 31));
        Assert.False(BitOperator.GetBitFlag(-1, 32));
    }

    [Fact]
    public void SkillBitsAndTouch()
    {
        Assert.True(SanguoDef.canTouch());
        // The results fit a mask test: 6 & 2 is nonzero, 6 & 1 is zero and 3 & 1 is nonzero.
        Assert.True(SanguoDef.HasBit(6, (ESkillTypeBit)2));
        Assert.False(SanguoDef.HasBit(6, (ESkillTypeBit)1));
        Assert.True(SanguoDef.HasBit((ESkillTypeBit)3, (ESkillTypeBit)1));
    }

    [Fact]
    public void TransformTakesTheEnabledEntryOfTheConfiguredLanguage()
    {
        // The config C, as a downloaded bundle, sets language 2 (English).
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "C.uab"), "{ \"C.txt\": \"http://127.0.0.1/entrance\\r\\n2\" }");
        // Released so the manager reads the config file just written; released again at the end so
        // later tests don't get this config.
        Singleton<GameCfgManager>.Release();
        GameObject go = new GameObject("L");
        go.AddComponent<BoxCollider>();
        var mgr = go.AddComponent<TransformLocalizeMgr>();
        string lang = "English";
        mgr.mTransformDataList = new List<TransformData>
        {
            new TransformData { language = "x", isEnabled = true, scale = Vector3.one },
            new TransformData { language = lang, isEnabled = true, position = new Vector3(1, 2, 3), scale = new Vector3(2, 2, 2) },
        };
        // The entry whose language matches and is enabled supplies both position and scale.
        EngineLoop.Frame();
        Assert.Equal(new Vector3(1, 2, 3), go.transform.localPosition);
        Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);

        // an entry that is not enabled falls back to the first
        GameObject other = new GameObject("M");
        other.AddComponent<BoxCollider>();
        var mgr2 = other.AddComponent<TransformLocalizeMgr>();
        mgr2.mTransformDataList = new List<TransformData>
        {
            new TransformData { language = "x", isEnabled = true, position = new Vector3(5, 0, 0), scale = Vector3.one },
            new TransformData { language = lang, position = new Vector3(1, 2, 3) },
        };
        EngineLoop.Frame();
        Assert.Equal(new Vector3(5, 0, 0), other.transform.localPosition);
        Singleton<GameCfgManager>.Release();
    }

    // X10: an INI float reads the same under a locale with a decimal comma.
    [Fact]
    public void IniFloatsReadTheSameInEveryLocale()
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Config"));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Config/f.uab"), "{ \"f.txt\": \"[a]\\r\\nscale=0.5\" }");
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Singleton<UT_IniConfigSystem>.Instance().Load("Config/f");
            Assert.Equal(0.5f, Singleton<UT_IniConfigSystem>.Instance().GetFloatValue("a", "scale", 0f));
        }
        finally
        {
            // Restored in finally so a failing assert does not leave the thread under the de-DE
            // culture or the singleton loaded.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            Singleton<UT_IniConfigSystem>.Release();
        }
    }

    [Fact]
    public void DijkstraFindsShortestPathsAndSkipsBlockedEdges()
    {
        var g = new Graph();
        Vertex a = g.AddVertex(1), b = g.AddVertex(2), c = g.AddVertex(3), d = g.AddVertex(4);
        g.AddEdge(10, a, b, 5);
        g.AddEdge(11, b, c, 1);
        g.AddEdge(12, a, c, 10);
        g.AddEdge(13, c, d, 2);
        // The constructor runs the search from vertex 1 and writes distances and predecessors into
        // the vertices.
        new Dijkstra.Dijkstra(g, 1);
        // a to c directly costs 10, but a to b to c costs 5 + 1 = 6 with b (vertex 2) as
        // predecessor; d adds 2 for 8.
        Assert.Equal(6, c.distance);
        Assert.Equal(2, c.prevVertIndex);
        Assert.Equal(8, d.distance);
        Assert.Equal(0, a.distance);

        g.SetEdgeCost(13, 0);
        new Dijkstra.Dijkstra(g, 4);
        // With edge 13 at cost 0 and the search starting at vertex 4, vertex 1 is never reached
        // and keeps int.MaxValue.
        Assert.Equal(int.MaxValue, a.distance);
        Assert.Equal(0, d.distance);
    }

    [Fact]
    public void QueueAndComparer()
    {
        var q = new SimpleQueue<int>();
        // Dequeuing an empty queue gives null; nodes come out first in, first out.
        Assert.Null(q.dequeue());
        q.enqueue(new SimpleQueueNode<int> { data = 1 });
        q.enqueue(new SimpleQueueNode<int> { data = 2 });
        Assert.Equal(1, q.dequeue().data);
        Assert.Equal(2, q.dequeue().data);
        Assert.Equal(0, q.Count);
        q.enqueue(new SimpleQueueNode<int> { data = 3 });
        // get_first_node reads the head without removing it.
        Assert.Equal(3, q.get_first_node().data);

        var list = new List<Vector3> { new Vector3(3, 0, 0), Vector3.up, new Vector3(0, -2, 0) };
        list.Sort(new Vector3Comparer());
        // The order fits a sort by length: up is 1, (0, -2, 0) is 2 and (3, 0, 0) is 3.
        Assert.Equal(Vector3.up, list[0]);
        Assert.Equal(new Vector3(3, 0, 0), list[2]);
    }

    [Fact]
    public void CachesHoldObjectsUntilACollectorGoes()
    {
        var cache = new CacheDictionary();
        var tex = new Texture2D(2, 2);
        cache.Add("t", tex, default(CacheType));
        Assert.Same(tex, cache["t"].CObject);

        GameObject cached = new GameObject("cached");
        // A collected object stays alive until a collector component goes away.
        DestroyObjectCollecter.Add(cached);
        EngineLoop.Frame();
        Assert.True(cached != null);
        GameObject holder = new GameObject("holder");
        UnityEngine.Object.Destroy(holder.AddComponent<DestroyObjectCollecter>());
        EngineLoop.Frame();
        // Two frames pass after the collector is destroyed before the collected object is gone.
        EngineLoop.Frame();
        Assert.True(cached == null);

        // AddToCache is static, so it is switched back on right after the direct Add; with it off,
        // the object is destroyed without waiting for a collector.
        DestroyObjectCollecter.AddToCache = false;
        GameObject direct = new GameObject("direct");
        DestroyObjectCollecter.Add(direct);
        DestroyObjectCollecter.AddToCache = true;
        EngineLoop.Frame();
        Assert.True(direct == null);
    }

    [Fact]
    public void SingletonIsSharedUntilReleased()
    {
        DebugOutput first = Singleton<DebugOutput>.Instance();
        Assert.Same(first, Singleton<DebugOutput>.Instance());
        Singleton<DebugOutput>.Release();
        Assert.NotSame(first, Singleton<DebugOutput>.Instance());
    }

    [Fact]
    public void DebugConsoleShowsNewestLinesFirst()
    {
        var console = new DebugOutput();
        console.Log("a");
        console.Log("b");
        // The private field is read by reflection because the console keeps its text in m_kLines,
        // newest line first.
        var lines = typeof(DebugOutput).GetField("m_kLines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Assert.Equal("b\na\n", lines.GetValue(console));
    }

    [Fact]
    public void HierarchyHelpers()
    {
        GameObject root = new GameObject("root");
        GameObject body = UnityTools.AddChild(root);
        body.name = "Body";
        GameObject head = UnityTools.AddChild(body);
        head.name = "Head";
        // FindChild accepts '.' or '/' as separators but only follows a path from the root, so
        // "Head" alone is not found; FindRecursive searches all descendants.
        Assert.Same(head, UnityTools.FindChild(root, "Body.Head"));
        Assert.Same(head, UnityTools.FindChild(root, "Body/Head"));
        Assert.Null(UnityTools.FindChild(root, "Head"));
        Assert.Same(head, UnityTools.FindRecursive(root, "Head"));
        UnityTools.SetLayerRecursively(root, 12);
        Assert.Equal(12, head.layer);

        body.transform.localPosition = new Vector3(1, 0, 0);
        head.transform.localPosition = new Vector3(0, 2, 0);
        // The result is the sum of local positions down the chain: (1, 0, 0) + (0, 2, 0).
        Assert.Equal(new Vector3(1, 2, 0), UnityTools.CalcRelativePostion(root.transform, head.transform));
        Assert.Equal(new Vector3(0, 2, 0), UnityTools.CalcRelativePostion(body.transform, head.transform));
        // The y values are ignored, leaving a 3, 4 triangle with distance 5.
        Assert.Equal(5f, UnityTools.GetHorizontalDistance(new Vector3(0, 9, 0), new Vector3(3, -4, 4)), 4);
        Assert.Equal(typeof(TkString), UnityTools.GetType("TkString"));
        Assert.Equal(typeof(ConfigSystem.ConfigType), UnityTools.GetType("ConfigSystem.ConfigType"));
        // Dotted names also resolve nested types such as Environment.SpecialFolder.
        Assert.Equal(typeof(Environment.SpecialFolder), UnityTools.GetType("System.Environment.SpecialFolder"));
    }

    [Fact]
    public void CameraPlaneMaths()
    {
        GameObject camGo = new GameObject("cam");
        camGo.tag = "MainCamera";
        Camera cam = camGo.AddComponent<Camera>();
        camGo.transform.position = new Vector3(0, 10, 0);
        camGo.transform.rotation = Quaternion.Euler(60, 0, 0);
        Vector3 focal = UnityTools.CalFocalPos(cam, 0);
        Assert.Equal(0f, focal.y, 3);
        // The camera is 10 high and pitched 60 degrees down, so its view meets y = 0 at z = 10 /
        // tan 60, about 5.77.
        Assert.Equal(5.77f, focal.z, 2);
        Assert.Equal(focal, UnityTools.CalFocalPos(new Vector3(0, 10, 0), new Vector3(60, 0, 0)));

        Bounds box = UnityTools.CalFrustumIntersectPlaneBox(cam, 0);
        Vector3[] corners = UnityTools.CalFrustumIntersectCorners(cam, 0);
        Assert.True(corners[1].z > corners[0].z);
        Assert.Equal(corners[0].z, box.min.z, 3);
        Assert.Equal(corners[3].x, box.max.x, 3);
        // a plane halfway up to the camera is met at half the size
        Vector2 size = UnityTools.CalFrustumIntersectSize(cam, 0);
        Vector2 half = UnityTools.CalFrustumIntersectSize(cam, 5);
        // The plane at y = 5 is half the camera's height away, so the frustum meets it at half the
        // size on each axis.
        Assert.Equal(size.x / 2, half.x, 3);
        Assert.Equal(size.y / 2, half.y, 3);

        // A mouse at the screen centre picks the same ground point as the focal position.
        Input.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), false);
        EngineLoop.Frame();
        Vector3 pick;
        Assert.True(UnityTools.GetPickByPlane(out pick, 0));
        Assert.Equal(focal.z, pick.z, 2);

        GameObject npc = new GameObject("npc");
        npc.AddComponent<BoxCollider>();
        npc.layer = 12;
        // The npc is put on layer 12 at the focal point, so the centre ray hits its collider.
        npc.transform.position = focal;
        GameObject hit;
        Assert.True(UnityTools.GetPickByNpc(out pick, out hit));
        Assert.Same(npc, hit);
        Assert.False(UnityTools.GetPickedGameObject(5, out hit));
    }
}
