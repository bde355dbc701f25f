/*
 * Shows the server's announcement either as one block of text or as a clickable list of titled
 * entries. Start loads the logo and background, hooks the close button and parses
 * SYSServerSystem's AnnouncementContent. If that text is still empty, Update re-polls it every
 * half second until a parse succeeds. _parse_content turns the text into AnnouncementData records,
 * and _init_annocement_titles clones one AnnoucementItem row per record. Each row is wired to
 * _set_selected, which fills m_kContent and moves the shared highlight object onto the chosen row.
 * Closing only deactivates the panel, so OnEnable replays the open animation when it is shown
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class UIAnnouncement : MonoBehaviour
{
    /// <summary>
    /// One parsed notice. bNew is set when the raw title carried a (new) marker, which is removed
    /// from strTitle.
    /// </summary>
    public class AnnouncementData
    {
        public string strTitle;
        public string strContent;
        public bool bNew;

        public AnnouncementData(string title, string content, bool isNew)
        {
            strTitle = title;
            strContent = content;
            bNew = isNew;
        }
    }

    /// <summary>
    /// Wraps one cloned title row. It keeps the unstyled title so the row can switch between the
    /// normal and selected NGUI colour tags without the prefixes piling up.
    /// </summary>
    public class AnnoucementItem
    {
        private const string m_sTitleColor = "[714930]";
        private const string m_sTitleSelectColor = "[493730]";

        private GameObject go;
        private GameObject objNew;
        private UILabel lblTitle;

        private string m_sOriTitle;
        private bool visible = false;

        public AnnoucementItem(GameObject go)
        {
            this.go = go;
            GameObject titleObj = UnityTools.FindChild(go, "Label_Title");
            this.lblTitle = titleObj.GetComponent<UILabel>();
            this.objNew = UnityTools.FindChild(go, "Tex_New");
        }

        /// <summary>
        /// A null or empty title hides the row and leaves the stored title unchanged.
        /// </summary>
        public void Refresh(string title, bool isNew)
        {
            if (string.IsNullOrEmpty(title))
            {
                go.SetActive(false);
                return;
            }
            m_sOriTitle = title;
            lblTitle.text = m_sTitleColor + title;
            objNew.SetActive(isNew);
            go.SetActive(true);
        }

        /// <summary>
        /// Selecting reparents the single shared highlight object under this row at a fixed offset,
        /// so only one row shows it at a time. Deselecting only recolours the title, which is why
        /// callers may pass null in that case.
        /// </summary>
        public void SetSelected(bool selected, GameObject obj_selected)
        {
            if (selected)
            {
                lblTitle.text = m_sTitleSelectColor + m_sOriTitle;
                obj_selected.transform.parent = go.transform;
                obj_selected.transform.localPosition = new Vector3(2f, 3f, 0f);
            }
            else
            {
                lblTitle.text = m_sTitleColor + m_sOriTitle;
            }
        }
    }

    /// <summary>
    /// m_bInit turns true once a non-empty announcement has been parsed, and this stops the polling
    /// in Update. m_bInitialize marks that Start has run.
    /// </summary>
    private bool m_bInit = false;
    private float m_fLastCheckTime;
    private bool m_bInitialize = false;

    public Animator m_kAnimator;
    public GameObject m_kBtnClose;
    public UITexture m_kTexture;
    public UILabel m_kContent;

    public GameObject m_kBaseItem;
    public GameObject m_kGridItems;
    public UIGrid m_kGrid;
    public GameObject m_kSelectItem;
    public GameObject m_kScrollbar;
    public UILabel m_kTitle;
    public UIScrollView m_kScrollview;

    public UITexture m_kLogo;

    private AnnoucementItem m_kLastSelectItem;

    private List<AnnouncementData> m_kDatas;
    private List<AnnoucementItem> m_kAnnoucementItems;
    private const string m_sContentColor = "[6a3831]";

    void OnEnable()
    {
        // Skipped on the first enable, which comes before Start. Later enables replay the open
        // animation from its beginning.
        if (m_bInitialize)
        {
            m_kAnimator.Play("ui_quest_open", -1, 0.0f);
        }
    }

    // Use this for initialization
    void Start()
    {
        // The built-in logo is loaded straight from Resources, so its loaded flag is set by hand
        // here.
        if(Game.Instance().UseBuildInLogo)
        {
            Texture2D logoTex = Resources.Load("UI/Texture/Logo/Logo") as Texture2D ;
            m_kLogo.mainTexture = logoTex;
            m_kLogo.m_bLoaded = true ;
        }
        else
        {
            RenderUtility.LoadUITexture(m_kLogo, "UI/Texture/Logo/Logo_Small", RenderUtility.MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED);
        }

        RenderUtility.LoadUITexture(m_kTexture, "UI/Texture/Bg/Bg_Notice01", RenderUtility.MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED);

        UIEventListener.Get(m_kBtnClose).onClick += _onclick_Close;

        _parse_content(Singleton<SYSServerSystem>.Instance().AnnouncementContent);

        StartCoroutine(_show_scrollbar());

        m_bInitialize = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bInit)
        {
            return;
        }

        if (Time.realtimeSinceStartup - m_fLastCheckTime > 0.5)
        {
            m_fLastCheckTime = Time.realtimeSinceStartup;
            _parse_content(Singleton<SYSServerSystem>.Instance().AnnouncementContent);
        }
    }

    /// <summary>
    /// A null or empty string returns before m_bInit is set, so Update keeps polling.
    /// </summary>
    void _parse_content(string annoncement)
    {
        if (string.IsNullOrEmpty(annoncement))
        {
            return;
        }
        m_kDatas = new List<AnnouncementData>();

        // regex captures each [notice=Title]...[/notice] block; its content must be at least one
        // character and may span line breaks. regex2 keeps the text before the first (new) in a
        // title. Example: [notice=Patch(new)]Fixes[/notice] gives title Patch, content Fixes and
        // isnew true. A title of just (new) has nothing before the marker, so it stays as it is.
        Regex regex = new Regex(@"\[notice=(?<title>.*?)\](?<content>[\s\S]+?)\[/notice\]");
        Regex regex2 = new Regex(@"(?<title>.+?)\(new\)");
        MatchCollection matches = regex.Matches(annoncement);
        if (matches.Count > 0)
        {
            for (int i = 0; i < matches.Count; i++)
            {
                Match match = matches[i];
                string title = match.Groups["title"].Value;
                string content = match.Groups["content"].Value;
                bool isnew = false;

                match = regex2.Match(title);
                if (match.Success)
                {
                    isnew = true;
                    title = match.Groups["title"].Value;
                }

                m_kDatas.Add(new AnnouncementData(title, content, isnew));
            }
        }

        // With no blocks, the raw string is shown whole. A single block with an empty title shows
        // its content alone. Anything else builds the list.
        if (m_kDatas.Count <= 0)
        {
            m_kContent.text = m_sContentColor + annoncement;
        }
        else if (m_kDatas.Count == 1 && string.IsNullOrEmpty(m_kDatas[0].strTitle))
        {
            m_kContent.text = m_sContentColor + m_kDatas[0].strContent;
        }
        else
        {
            _init_annocement_titles();
        }

        m_bInit = true;
    }

    public void SetDefaultContent(string title, string content)
    {
        m_kTitle.text = title;
        m_kContent.text = content;
    }

    void _init_annocement_titles()
    {
        if (m_kDatas.Count <= 0)
        {
            Debug.LogError("unexpected error, none annoucement data");
            return;
        }
        m_kAnnoucementItems = new List<AnnoucementItem>();

        for (int i = 0; i < m_kDatas.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(m_kGridItems, m_kBaseItem);
            GameObject obj_label = obj.transform.Find("Label_Title").gameObject;
            AnnoucementItem item = new AnnoucementItem(obj);
            item.Refresh(m_kDatas[i].strTitle, m_kDatas[i].bNew);
            // The loop variable is copied so that each click handler selects its own row instead
            // of the last value of i.
            int index = i;
            UIEventListener.Get(obj_label).onClick += (GameObject o) =>
            {
                _set_selected(index);
            };
            obj.SetActive(true);
            m_kAnnoucementItems.Add(item);
        }

        // The first entry starts selected. Rows with empty titles are hidden by Refresh but keep
        // their index, so row positions still match m_kDatas.
        _set_selected(0);
        m_kGrid.enabled = true;
    }

    private void _set_selected(int index)
    {
        if (index < 0 && index >= m_kDatas.Count)
        {
            Debug.LogError("unexpected error, annoucement data index out of range|index:" + index + "|total:" + m_kDatas.Count);
            return;
        }

        if (index < 0 && index >= m_kAnnoucementItems.Count)
        {
            Debug.LogError("unexpected error, annoucement title index out of range|index:" + index + "|total:" + m_kAnnoucementItems.Count);
            return;
        }

        AnnouncementData data = m_kDatas[index];
        AnnoucementItem item = m_kAnnoucementItems[index];
        m_kContent.text = m_sContentColor + data.strContent;
        m_kScrollview.ResetPosition();

        if(m_kLastSelectItem != null)
        {
            m_kLastSelectItem.SetSelected(false, null);
        }

        m_kLastSelectItem = item;
        item.SetSelected(true, m_kSelectItem);
        m_kSelectItem.SetActive(true);
    }

    IEnumerator _show_scrollbar()
    {
        yield return new WaitForSeconds(0.2f);
        m_kScrollbar.SetActive(true);
    }

    private void _onclick_Close(GameObject go)
    {
        gameObject.SetActive(false);
    }
}
