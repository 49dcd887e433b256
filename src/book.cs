/*
 * Lets the user pick a lexicon and a book within it, and commits the choice only after the server
 * returns that book's study record. Start copies the current lexicon and book into the pending
 * fields, wires the buttons and builds the list. Each lexicon button then makes three calls in
 * order: UnSelectLexicon resets every button's look and enabled state, SelectLexicon highlights
 * one and sets the pending lexicon, and FillListBoxBook rebuilds the toggle list and picks its
 * first book. Turning on a list item changes the pending book. OK runs LoadAndQuit; Cancel returns
 * to the main scene without touching Global.User.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class book:MonoBehaviour
{
    public GameObject ListBox;
    public Button bOk;
    public Button bCancel;
    public Button bFree;
    public Button bPrimary;
    public Button bJunior;
    public Button bSenior;
    public Button bCet4;
    public Button bCet6;
    public Button bToefl;
    public Button bPost;
    public Button bIelts;
    public GameObject listView;
    /// <summary>
    /// Pending lexicon and book. They live only in this screen until LoadAndQuit copies them into
    /// Global.User, and Cancel discards them.
    /// </summary>
    private int tmpLexiconId;
    private int tmpBookId;
    public ToggleGroup tgBook;
    /// <summary>
    /// Books shown in the list, in display order; the item named "itemN" stands for the entry at
    /// index N.
    /// </summary>
    private List<AppData.BookInfo> tmpBookList = new List<AppData.BookInfo>();
    private ModalWaitting modalWaitting;
    private ModalPanel modalPanel;

    void Start()
    {
        Global.Log("start");
        modalPanel = ModalPanel.Instance();
        modalWaitting = ModalWaitting.Instance();

        bIelts.enabled = false;
        // Starting from the user's current choice makes the screen open with that lexicon
        // highlighted and, if the current book belongs to it, that book selected first.
        tmpBookId = Global.User.CurrentBookId;
        tmpLexiconId = Global.User.CurrentLexiconId;

        bOk.onClick.AddListener(OnOkClick);
        bCancel.onClick.AddListener(OnCancelClick);
        bFree.onClick.AddListener(OnFreeClick);
        bPrimary.onClick.AddListener(OnPrimaryClick);
        bJunior.onClick.AddListener(OnJuniorClick);
        bSenior.onClick.AddListener(OnSeniorClick);
        bCet4.onClick.AddListener(OnCet4Click);
        bCet6.onClick.AddListener(OnCet6Click);
        bToefl.onClick.AddListener(OnToeflClick);
        bPost.onClick.AddListener(OnPostClick);
        bIelts.onClick.AddListener(OnIeltsClick);
        // UnSelectLexicon must run before SelectLexicon, because it overwrites every button
        // sprite, including the one SelectLexicon highlights. FillListBoxBook comes last because
        // it filters by the tmpLexiconId that SelectLexicon has just set.
        UnSelectLexicon();
        SelectLexicon(tmpLexiconId);
        FillListBoxBook();
    }

    /// <summary>
    /// Rebuilds the list for tmpLexiconId and resets tmpBookId to its first entry. The user's
    /// current book goes first when it belongs to this lexicon, with no UserPermission check. Every
    /// other book of the lexicon follows in AppData.BookList order only if its UserPermission is
    /// true; the current book is skipped in that loop so it is not listed twice.
    /// </summary>
    void FillListBoxBook()
    {
        tmpBookList.Clear();
        // Rows from the previous fill are removed by tag. Unity's Destroy takes effect at the end
        // of the frame, so the old objects still exist while the new rows are added.
        GameObject[] objs = GameObject.FindGameObjectsWithTag("item");

        Global.Log(objs.Length);
        foreach (GameObject o in objs) {
            Destroy(o);
        }
        if (Global.User.CurrentBookId != 0) {
            AppData.BookInfo book = AppData.GetBookById(Global.User.CurrentBookId);
            if (book.LexiconId == tmpLexiconId) {
                tmpBookList.Add(book);
            }
        }
        for (int i = 0; i < AppData.BookList.Count; i++) {
            if (AppData.BookList[i].BookId != Global.User.CurrentBookId && AppData.BookList[i].LexiconId == tmpLexiconId && AppData.BookList[i].UserPermission) {
                tmpBookList.Add(AppData.BookList[i]);
            }
        }
        // The content height grows 42 units per entry to match AddItem's row spacing; three books,
        // for example, give a 339 by 126 area.
        listView.GetComponent<RectTransform>().sizeDelta = new Vector2(339, tmpBookList.Count * 42);
        for (int i = 0; i < tmpBookList.Count; i++) {
            AddItem(i, "item" + i.ToString(), tmpBookList[i].BookName);
        }
        // With an empty list no book is chosen (0), so no book of another lexicon goes with it.
        if (tmpBookList.Count > 0) {
            // The first entry is preselected, matching AddItem turning on the toggle at index 0.
            AppData.BookInfo defaultbook = tmpBookList[0];
            tmpBookId = defaultbook.BookId;
        }
        else {
            tmpBookId = 0;
        }
        Global.Log("lexicon: " + tmpLexiconId + "  bookId:" + tmpBookId);
    }
    /// <summary>
    /// Creates one toggle row from the ListItem prefab and adds it to the list at the given row.
    /// The name must keep the "item" + index form, since OnBookClick reads the index back from it.
    /// </summary>
    private void AddItem(int index, string name, string text)
    {
        Toggle item = Instantiate(Resources.Load<Toggle>("ListItem"));
        item.name = name;
        item.GetComponentInChildren<Text>().text = text;
        // Rows stack downward 42 units each, so index 2 sits at y = -84. SetParent below keeps
        // these values as the local position and scale under listView, because worldPositionStays
        // is false.
        item.GetComponent<RectTransform>().position = new Vector3(0, index * -42, 0);
        item.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(339, 42);
        item.GetComponent<RectTransform>().SetParent(listView.transform.GetComponent<RectTransform>(), false);
        // Setting isOn here, before the listener is attached, does not call OnBookClick; tmpBookId
        // for the first row is set by FillListBoxBook instead.
        if (index == 0)
            item.isOn = true;
        else
            item.isOn = false;
        // The toggle group also fires this when it turns the old row off, so only the row being
        // turned on updates the choice.
        item.onValueChanged.AddListener((a) =>
        {
            if (item.isOn)
            {
                OnBookClick(item.name);
            }
        });
        item.group = tgBook;

    }
    void OnBookClick(string name)
    {
        Global.Log("OnBookClick: " + name);
        // Skips the four characters of "item", so "item12" gives 12, the index into tmpBookList.
        int index = int.Parse(name.Substring(4));
        AppData.BookInfo book = tmpBookList[index];
        tmpBookId = book.BookId;
        Global.Log("lexicon: " + tmpLexiconId + "  bookId:" + tmpBookId);
    }

    /// <summary>
    /// Each lexicon handler below makes the same three calls in the order Start uses. A button
    /// whose component UnSelectLexicon has disabled does not reach its handler.
    /// </summary>
    void OnFreeClick()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_FREE);
        FillListBoxBook();

    }
    void OnPrimaryClick()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_PRIMARY);
        FillListBoxBook();
    }
    void OnJuniorClick()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_JUNIOR);
        FillListBoxBook();
    }
    void OnSeniorClick()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_SENIOR);
        FillListBoxBook();
    }
    void OnCet4Click()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_CET4);
        FillListBoxBook();

    }
    void OnCet6Click()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_CET6);
        FillListBoxBook();
    }
    void OnToeflClick()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_TOEFL);
        FillListBoxBook();
    }
    void OnPostClick()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_POST);
        FillListBoxBook();
    }
    void OnIeltsClick()
    {
        UnSelectLexicon();
        SelectLexicon(Global.LEXICON_IELTS);
        FillListBoxBook();
    }
    /// <summary>
    /// Restores every lexicon button to its normal look. The free lexicon is always available. For
    /// each other one, a Global.User Enable flag of 0 shows the disabled sprite and turns the
    /// Button component off so it ignores clicks; any other value shows its own sprite and turns it
    /// back on.
    /// </summary>
    void UnSelectLexicon()
    {
        bFree.image.overrideSprite = Resources.Load<Sprite>("book/bookfree");
        if (Global.User.EnablePrimary == 0)
        {
            bPrimary.image.overrideSprite = Resources.Load<Sprite>("book/bookdisable");
            bPrimary.enabled = false;
        }
        else
        {
            bPrimary.image.overrideSprite = Resources.Load<Sprite>("book/bookprimary");
            bPrimary.enabled = true;
        }

        if (Global.User.EnableJunior == 0)
        {
            bJunior.image.overrideSprite = Resources.Load<Sprite>("book/bookdisable");
            bJunior.enabled = false;
        }
        else
        {
            bJunior.image.overrideSprite = Resources.Load<Sprite>("book/bookjunior");
            bJunior.enabled = true;
        }
        if (Global.User.EnableSenior == 0)
        {
            bSenior.image.overrideSprite = Resources.Load<Sprite>("book/bookdisable");
            bSenior.enabled = false;
        }
        else
        {
            bSenior.image.overrideSprite = Resources.Load<Sprite>("book/booksenior");
            bSenior.enabled = true;
        }
        if (Global.User.EnableCet4 == 0)
        {
            bCet4.image.overrideSprite = Resources.Load<Sprite>("book/bookdisable");
            bCet4.enabled = false;
        }
        else
        {
            bCet4.image.overrideSprite = Resources.Load<Sprite>("book/bookcet4");
            bCet4.enabled = true;
        }
        if (Global.User.EnableCet6 == 0)
        {
            bCet6.image.overrideSprite = Resources.Load<Sprite>("book/bookdisable");
            bCet6.enabled = false;
        }
        else
        {
            bCet6.image.overrideSprite = Resources.Load<Sprite>("book/bookcet6");
            bCet6.enabled = true;
        }
        if (Global.User.EnableToefl == 0)
        {
            bToefl.image.overrideSprite = Resources.Load<Sprite>("book/bookdisable");
            bToefl.enabled = false;
        }
        else
        {
            bToefl.image.overrideSprite = Resources.Load<Sprite>("book/booktoefl");
            bToefl.enabled = true;
        }

        if (Global.User.EnablePost == 0)
        {
            bPost.image.overrideSprite = Resources.Load<Sprite>("book/bookdisable");
            bPost.enabled = false;
        }
        else
        {
            bPost.image.overrideSprite = Resources.Load<Sprite>("book/bookpost");
            bPost.enabled = true;
        }
        if (Global.User.EnableIelts == 0)
        {
            bIelts.image.overrideSprite = Resources.Load<Sprite>("book/bookdisable");
            bIelts.enabled = false;
        }
        else
        {
            bIelts.image.overrideSprite = Resources.Load<Sprite>("book/bookielts");
            bIelts.enabled = true;
        }
    }

    /// <summary>
    /// Records LexiconId as the pending lexicon and gives the matching button its _select sprite.
    /// An id that matches no constant still becomes tmpLexiconId but highlights nothing.
    /// </summary>
    void SelectLexicon(int LexiconId)
    {
        tmpLexiconId = LexiconId;
        if (LexiconId == Global.LEXICON_FREE)
        {
            bFree.image.overrideSprite = Resources.Load<Sprite>("book/bookfree_select");
        }
        if (LexiconId == Global.LEXICON_PRIMARY)
        {
            bPrimary.image.overrideSprite = Resources.Load<Sprite>("book/bookprimary_select");
        }
        if (LexiconId == Global.LEXICON_JUNIOR)
        {
            bJunior.image.overrideSprite = Resources.Load<Sprite>("book/bookjunior_select");
        }
        if (LexiconId == Global.LEXICON_SENIOR)
        {
            bSenior.image.overrideSprite = Resources.Load<Sprite>("book/booksenior_select");
        }
        if (LexiconId == Global.LEXICON_CET4)
        {
            bCet4.image.overrideSprite = Resources.Load<Sprite>("book/bookcet4_select");
        }
        if (LexiconId == Global.LEXICON_CET6)
        {
            bCet6.image.overrideSprite = Resources.Load<Sprite>("book/bookcet6_select");
        }
        if (LexiconId == Global.LEXICON_TOEFL)
        {
            bToefl.image.overrideSprite = Resources.Load<Sprite>("book/booktoefl_select");
        }
        if (LexiconId == Global.LEXICON_POST)
        {
            bPost.image.overrideSprite = Resources.Load<Sprite>("book/bookpost_select");
        }
        if (LexiconId == Global.LEXICON_IELTS)
        {
            bIelts.image.overrideSprite = Resources.Load<Sprite>("book/bookielts_select");
        }

    }
    void OnOkClick()
    {

        // The waiting panel stays up through the request. On failure ModalFailCloseFunction closes
        // it; on success the scene changes instead.
        modalWaitting.Show("正在加载数据...");
        StartCoroutine(LoadAndQuit());
    }

    /// <summary>
    /// The chosen lexicon and book are written to Global.User only once the chosen book's record
    /// has loaded, so a failed load leaves the current ones as they were.
    /// </summary>
    IEnumerator LoadAndQuit()
    {
        #region 联网操作
        // Asks the server for the study record of the pending book, sending the user's id and
        // password with the client's version and type. tmpBookId is sent even when it is 0 after
        // an empty list.
        string url = Global.Server + "userstudy.php";
        SimpleJSON.JSONStr postJson = new SimpleJSON.JSONStr();
        postJson.Add("act", "load");
        postJson.Add("id", Global.User.UserId.ToString());
        postJson.Add("pwd", Global.User.PassWord);
        postJson.Add("book", tmpBookId.ToString());
        postJson.Add("major_ver", Global.MajorVer.ToString());
        postJson.Add("minor_ver", Global.MinorVer.ToString());
        postJson.Add("revision_ver", Global.RevisionVer.ToString());
        postJson.Add("client_type", Global.ClientType.ToString());
        Global.Log("LoadAndQuit:" + url);
        WWW www = AppData.POST(url, postJson);
        yield return www;

        // If the request fails, the failure dialog is shown; its button closes it and the
        // waiting panel, and the scene stays unchanged.
        if (!string.IsNullOrEmpty(www.error)) {
            modalPanel.ChoiceOne("加载数据失败，请检查网络后重试", "确定", ModalFailCloseFunction);
            yield break;
        }
        Global.Log("LoadAndQuit Return:" + www.text);
        // The lesson box is copied before it is cleared, so the -1 path below can restore exactly
        // the old contents.
        List<AppData.TinyLessonInfo> oldLessonInBox = new List<AppData.TinyLessonInfo>(AppData.LessonInBox);
        AppData.LessonInBox.Clear();
        // A return of -1 from LoadBookRecord puts the old lesson box back and shows the same failure
        // dialog on this screen; any other value goes on to sort the lessons and enter the main scene.
        int ret = Global.LoadBookRecord(www.text);
        if (ret == -1) {
            AppData.LessonInBox.AddRange(oldLessonInBox);
            modalPanel.ChoiceOne("加载数据失败，请检查网络后重试", "确定", ModalFailCloseFunction);
            yield break;
        }
        #region 将修改后参数保存到全局参数
        Global.User.CurrentLexiconId = tmpLexiconId;
        Global.User.CurrentBookId = tmpBookId;
        Global.User.CurrentLesson = null;
        #endregion
        // The lessons are sorted and marked for study after the new ids are in Global.User, and
        // both steps finish before the main scene loads.
        AppData.SortLessonInBox();
        AppData.SetLessonAbleStudy();
        Application.LoadLevel("main");
        #endregion
    }
    void OnCancelClick()
    {
        // Leaves without writing tmpLexiconId or tmpBookId anywhere, so the current choice stays
        // as it was.
        Application.LoadLevel("main");
    }
    /// <summary>
    /// Failure handler for both error paths in LoadAndQuit. Closing the waiting panel as well as
    /// the dialog returns the user to the book screen, where OK can be pressed again.
    /// </summary>
    void ModalFailCloseFunction()
    {
        Global.Log("click FailClose!");
        modalWaitting.ClosePanel();
        modalPanel.ClosePanel();
    }
}
