/*
 * Runs a vocabulary study session in a Unity scene, one word at a time. StatePoint fetches each
 * word from WordSort and starts AddWordAnima, which routes by the user's current box to one of
 * four stages: the show stage (a yes/no choice or a scored recording), or the spell, guess or
 * fill-in-the-blank stage. Answers then lead to the pass screen or straight to the next word, and
 * StudyState holds the stage and decides how keys and buttons are handled. Every key from Update
 * and every button goes through OnClick, which first banks the seconds counted since the last
 * action into day, box and lesson totals, while FixedUpdate counts the seconds that drive the
 * answer countdown and the idle pause and assistant prompts in CheckTime. When no word remains,
 * SaveLesson posts statistics and the lesson record in sequence, reloads the book, and either
 * leaves the scene or restarts the lesson in the yellow box.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using NAudio.Lame;
using NAudio.Wave;

public class study : MonoBehaviour
{
    /// <summary>
    /// None of these controls is assigned in this class; Start attaches their click listeners, and
    /// HideAll together with the State methods decides which of the panels are visible for the
    /// current stage.
    /// </summary>
    public Button bYes;
    public Button bNo;
    public Button bRecStart;
    public Button bRecStop;
    public Button bBack;
    public Button bInfo;
    public Button bReview;
    public Button bInfoBack;
    public Button bRight;
    public Button bWrong;
    public Button bFocus;
    public Button bPass;
    public Button bSpeak1;
    public Button bSpeak2;
    public Button bEndBack;
    public Button bContinue;
    public Button bSpell;
    public Button bMem;
    public Button bBoard;

    /// <summary>
    /// Mnemonic type buttons. ClickMemButton makes the selected type's button non-interactable to
    /// mark it as chosen, and NoClickMemButton makes the previously marked one clickable again.
    /// </summary>
    public Button bMemH;
    public Button bMemM;
    public Button bMemA;
    public Button bMemN;
    public Button bMemC;
    public Button bMemU;

    /// <summary>
    /// Buttons of the shared-mnemonic list window opened by OnMemNClick: one closes it, the other
    /// adopts the selected entry.
    /// </summary>
    public Button bNClose;
    public Button bNUse;

    /// <summary>
    /// Buttons of the own-mnemonic editor opened by OnMemUClick: close it, upload the text through
    /// PostMem, or adopt the text for this word.
    /// </summary>
    public Button bUClose;
    public Button bUPost;
    public Button bUUse;

    /// <summary>
    /// Shown on the score panel by StateRecScore: one accepts the score and counts the word as
    /// right, the other repeats the show stage for a new recording.
    /// </summary>
    public Button bRecScore;
    public Button bRecAgain;

    /// <summary>
    /// Share flag of the own-mnemonic editor; OnMemUClick preloads it from the user's existing
    /// mnemonic and PostMem sends it as 0 or 1.
    /// </summary>
    public Toggle toMemU;

    public Text tExplain;
    public Text tSec;
    public Text tSen1;
    public Text tSen2;
    public Text tEndBack;
    public Text tContinue;
    public Text tMem;
    public Text tMemTitle;
    public Text tMemTip;
    public Text tIpa;
    public Text tEndTip;

    public Text tMemH;
    public Text tMemC;
    public Text tMemA;
    public Text tMemM;
    public Text tPass;

    /// <summary>
    /// Recording prompt, score number, remark and per-phone report, all filled by the recording and
    /// scoring flow.
    /// </summary>
    public Text tRec;
    public Text tRecScore;
    public Text tRecRemark;
    public Text tScoreInfo;

    public Text tSpell;

    /// <summary>
    /// Text box of the own-mnemonic editor; OnUPostClick and OnUUseClick ignore it while it is
    /// blank or whitespace only.
    /// </summary>
    public InputField iMemU;

    /// <summary>
    /// Stage panels and containers. pWord and pAnima are also the parents of the character objects
    /// that AddWord and AddCharacterAnima create, which is why AddWord briefly activates pWord
    /// before searching for old objects.
    /// </summary>
    public GameObject pPoint;
    public GameObject pAnima;
    public GameObject pShow;
    public GameObject pRecShow;
    public GameObject pMain;
    public GameObject pExplain;
    public GameObject pPass;
    public GameObject pSpell;
    public GameObject pWord;
    public GameObject pEnd;
    public GameObject pInfo;
    public GameObject pReview;
    public GameObject pBoard;
    public GameObject pMem;
    public GameObject pMemShow;
    public GameObject pMemShowN;
    public GameObject pMemShowU;
    public GameObject pRecScore;

    /// <summary>
    /// Assistant sprite whose Animator controller Start swaps by the chosen assistant;
    /// ShowAssistant activates it, plays queued actions and puts the spoken line in tTalk.
    /// </summary>
    public GameObject sA;
    public Text tTalk;

    public Text tBoard;

    /// <summary>
    /// Letter keys of the on-screen keyboard; Start maps each to the same "k" plus lowercase letter
    /// command that a typed key produces, so both reach OnKeyClick through OnClick.
    /// </summary>
    public Button bA;
    public Button bB;
    public Button bC;
    public Button bD;
    public Button bE;
    public Button bF;
    public Button bG;
    public Button bH;
    public Button bI;
    public Button bJ;
    public Button bK;
    public Button bL;
    public Button bM;
    public Button bN;
    public Button bO;
    public Button bP;
    public Button bQ;
    public Button bR;
    public Button bS;
    public Button bT;
    public Button bU;
    public Button bV;
    public Button bW;
    public Button bX;
    public Button bY;
    public Button bZ;

    public Button bBackspace;
    public Button bKeySound;

    public SimpleSpectrum spMic; //麦克风的频谱
    public SimpleSpectrum spAudio; //单词发音的频谱

    /// <summary>
    /// Values of StudyState. The State methods set them, except STATE_ANIMA which AddWordAnima sets
    /// directly, and OnClick, Update, CheckRemain, AfterAudio and SetWord branch on them.
    /// </summary>
    const int STATE_POINT = 1;
    const int STATE_ANIMA = 2;
    const int STATE_SHOW = 3;
    const int STATE_EXPLAIN = 4;
    const int STATE_PASS = 5;
    const int STATE_SPELL = 6;
    const int STATE_GUESS = 7;
    const int STATE_FILL = 8;
    const int STATE_END = 9;
    const int STATE_REC_SCORE = 10;

    /// <summary>
    /// When true, OnKeyClick and the backspace command play the key click; OnKeySoundClick flips it
    /// together with the button label.
    /// </summary>
    bool keySound = true;
    /// <summary>
    /// Current stage; it decides which commands OnClick honours and what happens when a countdown
    /// runs out.
    /// </summary>
    int StudyState;
    /// <summary>
    /// Countdown shown in tSec. CheckRemain lowers it by one per counted second, so it holds
    /// seconds; 0 means no countdown is running, which is why StateShow and OnRecStopClick set it
    /// to 0.
    /// </summary>
    int RemainMS;
    /// <summary>
    /// Number of recordings scored for the current word. StatePoint resets it, StateRecScore raises
    /// it after deciding whether a retry is offered, and it is folded into the s_id field sent for
    /// scoring.
    /// </summary>
    int MicTimes;
    /// <summary>
    /// Rounded suggested score from the last scoring reply, or 0 when the reply held no score;
    /// StateRecScore picks the remark and the offered buttons from it.
    /// </summary>
    int MicScore;

    /// <summary>
    /// 1 when the current white-box word is laid out from DivideList segments, 0 when it is laid
    /// out one character per object; StatePoint sets it and AddWord and AddWordAnima read it.
    /// </summary>
    int UseDivide;

    /// <summary>
    /// Seconds since the last action that went through OnClick. CheckTime raises it each counted
    /// second and pauses timing when it reaches the break limit; OnClick adds it to the day, box
    /// and lesson totals and then zeroes it.
    /// </summary>
    int ValidCountSec;
    /// <summary>
    /// Grows by 20 on each FixedUpdate call; each time it reaches 1000 one study second is counted.
    /// That matches real time only with the Unity default fixed step of 0.02 s; with a 0.01 s step
    /// a counted second would last half a real second.
    /// </summary>
    int tmpMilliSec;
    const int KEY_ANY = 600;

    /// <summary>
    /// Width reserved for a space when a word is laid out; AddCharacter also uses it as the
    /// vertical offset of the IPA label above a segment.
    /// </summary>
    const float BLANK_WIDTH = 30.0f;

    /// <summary>
    /// Shared modal dialogs fetched in Start: the blocking saving notice shown around SaveLesson
    /// and the pause prompt shown by CheckTime.
    /// </summary>
    ModalWaitting modalWaitting;
    ModalPanel modalPanel;

    public AudioSource KeyDownAudio;
    public AudioSource WordSource;
    public AudioSource Sen1Source;
    public AudioSource Sen2Source;
    public AudioSource CharacterSource;
    public AudioSource RecordAudio;

    /// <summary>
    /// True only when at least one microphone device exists and the user's group number is at most
    /// 2; it turns the show stage from the yes/no countdown into a recording.
    /// </summary>
    bool UseMic;
    /// <summary>
    /// Mnemonic type the user picked for the current word, or 0. StatePoint checks it before
    /// loading the next word and, if nonzero, starts AddMem to report SelectMemId, then zeroes it.
    /// </summary>
    int UserClickMemType;
    /// <summary>
    /// Index of the example sentence the fill stage uses, or -1 when the fill falls back to the
    /// bare word; the "soundword" and "space" commands use it to choose which audio source plays.
    /// </summary>
    int selectEngId;

    public Animator aMem;
    /// <summary>
    /// 1 while the mnemonic panel is raised; OnMemClick toggles it by animation and ShowpMem puts
    /// the panel back down directly.
    /// </summary>
    int isMemUp;
    public Animator aBoard;
    /// <summary>
    /// 1 while the on-screen keyboard panel is raised; OnBoardClick toggles it together with the
    /// animation and the label.
    /// </summary>
    int isBoardUp;

    List<AppData.Mnemonic> NewMemList = new List<AppData.Mnemonic>();
    /// <summary>
    /// Net mnemonics listed in the selection window, in the same order as the toggles AddItemToMemN
    /// creates, so a toggle's index is also an index into this list.
    /// </summary>
    List<AppData.Mnemonic> MemNList = new List<AppData.Mnemonic>();
    /// <summary>
    /// Example sentence and its translation chosen by SetWord for the fill stage; in the bracket
    /// mode selectEng keeps its brackets, in the search mode they are already removed.
    /// </summary>
    string selectEng = String.Empty;
    string selectChn = String.Empty;
    /// <summary>
    /// Width of each laid-out piece from the last AddWord call, in order. AddWordAnima places its
    /// animated pieces with the same widths, and SetIpaExplain sums them to place the IPA label in
    /// the white box.
    /// </summary>
    List<float> WList = new List<float>();

    public GameObject vMem;
    public ToggleGroup tgMem;
    public Text tWord;

    /// <summary>
    /// One segment of a divided word as GenDivide builds it: its text, whether it is drawn raised,
    /// the character indexes to mark with a single or double line, and an optional IPA string over
    /// the characters IpaStart to IpaEnd. The -1 defaults make that range match no character, so a
    /// segment without IPA gets no IPA styling.
    /// </summary>
    public class DivideInfo
    {
        public string Divide;
        public int IsUp;
        public List<int> SingleLine = new List<int>();
        public List<int> DoubleLine = new List<int>();
        public int IpaStart = -1;
        public int IpaEnd = -1;
        public string Ipa = String.Empty;
    }

    /// <summary>
    /// Segments of the current word from the last GenDivide call; AddWord and AddWordAnima read
    /// them only when UseDivide is 1, which StatePoint sets only after GenDivide returns 0.
    /// </summary>
    List<DivideInfo> DivideList = new List<DivideInfo>();

    /// <summary>
    /// Wires every control, prepares the assistant, copies the lesson's box into the user's current
    /// box, decides microphone use, starts the audio download and enters the first word through
    /// StatePoint.
    /// </summary>
    void Start()
    {
        Global.Log("Study Start func begin - Time : " + Time.time);

        modalPanel = ModalPanel.Instance();
        modalWaitting = ModalWaitting.Instance();

        /* setup panel */
        bYes.onClick.AddListener(OnYesClick);
        bNo.onClick.AddListener(OnNoClick);
        bRecStart.onClick.AddListener(OnRecStartClick);
        bRecStop.onClick.AddListener(OnRecStopClick);
        bRight.onClick.AddListener(OnRightClick);
        bWrong.onClick.AddListener(OnWrongClick);
        bPass.onClick.AddListener(OnPassClick);
        bSpell.onClick.AddListener(OnSpellClick);
        bBack.onClick.AddListener(OnBackClick);
        bInfo.onClick.AddListener(OnInfoClick);
        bReview.onClick.AddListener(OnReviewClick);
        bInfoBack.onClick.AddListener(OnInfoBackClick);
        bEndBack.onClick.AddListener(OnEndBackClick);
        bContinue.onClick.AddListener(OnContinueClick);
        // The sentence replay buttons go through OnClick like the keyboard shortcuts do, so a tap
        // also banks the counted seconds and restarts the idle count.
        bSpeak1.onClick.AddListener(() => { OnClick("soundsen1"); });
        bSpeak2.onClick.AddListener(() => { OnClick("soundsen2"); });
        bFocus.onClick.AddListener(OnFocusClick);
        bMem.onClick.AddListener(OnMemClick);
        bMemA.onClick.AddListener(OnMemAClick);
        bMemC.onClick.AddListener(OnMemCClick);
        bMemH.onClick.AddListener(OnMemHClick);
        bMemM.onClick.AddListener(OnMemMClick);
        bMemN.onClick.AddListener(OnMemNClick);
        bMemU.onClick.AddListener(OnMemUClick);
        bRecScore.onClick.AddListener(OnRecScoreClick);
        bRecAgain.onClick.AddListener(OnRecAgainClick);

        bNClose.onClick.AddListener(OnNCloseClick);
        bNUse.onClick.AddListener(OnNUseClick);

        bUClose.onClick.AddListener(OnUCloseClick);
        bUUse.onClick.AddListener(OnUUseClick);
        bUPost.onClick.AddListener(OnUPostClick);

        // With the assistant enabled, one of four animator controllers is loaded by the stored
        // assistant name; an unmatched name leaves the Animator's existing controller. A welcome
        // event is then queued for ShowAssistant to play on a later tick.
        if (Global.User.EnableAssistant == 1)
        {
            if (Global.User.Assistant == "AssistantBobo")
            {
                sA.GetComponent<Animator>().runtimeAnimatorController =
                    Resources.Load<RuntimeAnimatorController>("assistant/BoboAnima/bobo");
            }
            else if (Global.User.Assistant == "AssistantWanzi")
            {
                sA.GetComponent<Animator>().runtimeAnimatorController =
                    Resources.Load<RuntimeAnimatorController>("assistant/WanziAnima/wanzi");
            }
            else if (Global.User.Assistant == "AssistantLily")
            {
                sA.GetComponent<Animator>().runtimeAnimatorController =
                    Resources.Load<RuntimeAnimatorController>("assistant/LilyAnima/lily");
            }
            else if (Global.User.Assistant == "AssistantFuzi")
            {
                sA.GetComponent<Animator>().runtimeAnimatorController =
                    Resources.Load<RuntimeAnimatorController>("assistant/FuziAnima/fuzi");
            }

            SpriteAct.AddEvent("Welcome", 1);
        }

        // Each letter key sends "k" plus its lowercase letter, which OnClick turns into a
        // character code for OnKeyClick, the same path a typed key takes.
        bA.onClick.AddListener(() => { OnClick("ka"); });
        bB.onClick.AddListener(() => { OnClick("kb"); });
        bC.onClick.AddListener(() => { OnClick("kc"); });
        bD.onClick.AddListener(() => { OnClick("kd"); });
        bE.onClick.AddListener(() => { OnClick("ke"); });
        bF.onClick.AddListener(() => { OnClick("kf"); });
        bG.onClick.AddListener(() => { OnClick("kg"); });
        bH.onClick.AddListener(() => { OnClick("kh"); });
        bI.onClick.AddListener(() => { OnClick("ki"); });
        bJ.onClick.AddListener(() => { OnClick("kj"); });
        bK.onClick.AddListener(() => { OnClick("kk"); });
        bL.onClick.AddListener(() => { OnClick("kl"); });
        bM.onClick.AddListener(() => { OnClick("km"); });
        bN.onClick.AddListener(() => { OnClick("kn"); });
        bO.onClick.AddListener(() => { OnClick("ko"); });
        bP.onClick.AddListener(() => { OnClick("kp"); });
        bQ.onClick.AddListener(() => { OnClick("kq"); });
        bR.onClick.AddListener(() => { OnClick("kr"); });
        bS.onClick.AddListener(() => { OnClick("ks"); });
        bT.onClick.AddListener(() => { OnClick("kt"); });
        bU.onClick.AddListener(() => { OnClick("ku"); });
        bV.onClick.AddListener(() => { OnClick("kv"); });
        bW.onClick.AddListener(() => { OnClick("kw"); });
        bX.onClick.AddListener(() => { OnClick("kx"); });
        bY.onClick.AddListener(() => { OnClick("ky"); });
        bZ.onClick.AddListener(() => { OnClick("kz"); });

        // The on-screen backspace sends the same command as the physical key, so both undo the
        // last typed letter.
        bBackspace.onClick.AddListener(() => { OnClick("backspace"); });
        bKeySound.onClick.AddListener(OnKeySoundClick);

        bBoard.onClick.AddListener(OnBoardClick);

        // Tapping the word panel or the word text replays audio; in the fill stage OnClick plays
        // the chosen sentence instead of the word.
        pWord.GetComponent<Button>().onClick.AddListener(() => { OnClick("soundword"); });
        tWord.GetComponent<Button>().onClick.AddListener(() => { OnClick("soundword"); });

        /* Init value for study */
        Global.Log("CurrentBoxId " + Global.User.CurrentBoxId + " -> CurrentLesson.BoxId " +
                   Global.User.CurrentLesson.BoxId);
        // The rest of this class reads the user's current box, not the lesson's, to choose stages
        // and layouts, so the two are made equal before the first word.
        Global.User.CurrentBoxId = Global.User.CurrentLesson.BoxId;
        // Marks the timer valid so FixedUpdate starts counting; CheckTime switches it to paused
        // after a long idle period and GoOnStudy switches it back.
        Global.UserStatus.BackTimerStatus = Global.UserStatus.BACK_TIMER_VALID;

        Global.Log("=================before Sound.LoadNetAudio() ");
        // Recording is offered only with a microphone device present and a user group of 2 or
        // lower.
        if (Microphone.devices.Length != 0 && Global.User.UserGroup <= 2)
        {
            UseMic = true;
        }

        Sound.IsDownComplete = false;
        StartCoroutine(Sound.DownNetAudio(false));
        // Loads the first word; if WordSort has none, the session goes straight to StateEnd.
        StatePoint();
    }

    /// <summary>
    /// Central handler for every key and button. Before dispatching it banks ValidCountSec into
    /// today's total, the current box's daily total and the lesson timer, then zeroes it, so every
    /// command, even ones with no branch below such as "focus" or "mem", counts as activity and
    /// restarts the idle count. Example: 14 seconds in the yellow box followed by a click add 14 to
    /// TodayValidSec, TodayYellowValidSec and LessonTimer.
    /// </summary>
    void OnClick(string bName)
    {
        Global.User.TodayValidSec += ValidCountSec;

        // Only these four boxes have a daily per-box counter; in any other box the seconds still
        // reach the day total and the lesson timer.
        if (Global.User.CurrentLesson.BoxId == Global.WHITEBOX)
        {
            Global.User.TodayWhiteValidSec += ValidCountSec;
        }
        else if (Global.User.CurrentLesson.BoxId == Global.YELLOWBOX)
        {
            Global.User.TodayYellowValidSec += ValidCountSec;
        }
        else if (Global.User.CurrentLesson.BoxId == Global.GREENBOX)
        {
            Global.User.TodayGreenValidSec += ValidCountSec;
        }
        else if (Global.User.CurrentLesson.BoxId == Global.BLUEBOX)
        {
            Global.User.TodayBlueValidSec += ValidCountSec;
        }

        Global.User.CurrentLesson.LessonTimer += ValidCountSec;
        ValidCountSec = 0;

        // The answer commands update click counters and the assistant's loop counters used by
        // CheckTime; PlaySound(-1) stops any word or sentence audio without starting another.
        if (bName == "w")
        {
            PlaySound(-1);
            Global.User.TodayClickTimes++;
            Global.User.TodayWrongClick++;
            Global.UserStatus.AssistantErrorTimesInLoop++;
            Global.UserStatus.AssistantYesNoTimesInLoop++;
            Global.UserStatus.AssistantTotalErrorTimes++;
        }
        else if (bName == "r")
        {
            Global.User.TodayClickTimes++;
            Global.User.TodayRightClick++;
            Global.User.TodayShowWord++;
            Global.UserStatus.AssistantYesNoTimesInLoop++;

            PlaySound(-1);
        }
        else if (bName == "y")
        {
            Global.User.TodayClickTimes++;
            Global.User.TodayYesClick++;
            Global.UserStatus.AssistantYesNoTimesInLoop++;

            PlaySound(-1);
        }
        else if (bName == "n")
        {
            PlaySound(-1);
            Global.User.TodayClickTimes++;
            Global.User.TodayNoClick++;
            Global.UserStatus.AssistantErrorTimesInLoop++;
            Global.UserStatus.AssistantYesNoTimesInLoop++;
            Global.UserStatus.AssistantTotalErrorTimes++;
        }
        else if (bName == "p")
        {
            PlaySound(-1);
            Global.User.TodayClickTimes++;
            Global.User.TodayPassClick++;
            Global.User.TodayShowWord++;
            Global.User.TodayWrongWord++;
        }
        else if (bName == "e" || bName == "s")
        {
        }
        else if (bName == "o")
        {
            // For a timeout ("o") the guess stage, which plays no audio when it starts, now plays
            // the word so the user hears the answer; other stages only stop audio. The "c" branch
            // below does the same for giving up.
            if (StudyState == STATE_GUESS)
            {
                PlaySound(0);
            }
            else
            {
                PlaySound(-1);
            }

            tPass.text = "超时！";
            Global.User.TodayClickTimes++;
            Global.User.TodayCantSpellClick++;
            Global.UserStatus.AssistantErrorTimesInLoop++;
            Global.UserStatus.AssistantYesNoTimesInLoop++;
            Global.UserStatus.AssistantTotalErrorTimes++;
        }

        else if (bName == "c")
        {
            if (StudyState == STATE_GUESS)
            {
                PlaySound(0);
            }
            else
            {
                PlaySound(-1);
            }

            tPass.text = "请仔细记忆这个单词";
            Global.User.TodayClickTimes++;
            Global.User.TodayCantSpellClick++;
            Global.UserStatus.AssistantErrorTimesInLoop++;
            Global.UserStatus.AssistantYesNoTimesInLoop++;
            Global.UserStatus.AssistantTotalErrorTimes++;
        }
        else if (bName == "anykey")
        {
            // Sent by Update during the letter animation: it hides the animation panel and jumps
            // to the show stage, whose StopCoroutine call halts the letters still to come.
            pAnima.SetActive(false);
            StateShow();
        }
        else if (bName == "alpha1")
        {
            // Number-key shortcuts replay an example sentence only in the show, explain and pass
            // stages and only when that sentence's text is not empty; UseShortKey records that a
            // shortcut was used.
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                if (tSen1.text != string.Empty)
                {
                    PlaySound(1);
                }
            }
        }
        else if (bName == "alpha2")
        {
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                if (tSen2.text != string.Empty)
                {
                    PlaySound(2);
                }
            }
        }
        else if (bName == "soundsen1")
        {
            // The on-screen sentence buttons work in the same stages plus the score screen, and
            // they do not set the shortcut flag.
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS ||
                StudyState == STATE_REC_SCORE)
            {
                if (tSen1.text != string.Empty)
                {
                    PlaySound(1);
                }
            }
        }
        else if (bName == "soundsen2")
        {
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS ||
                StudyState == STATE_REC_SCORE)
            {
                if (tSen2.text != string.Empty)
                {
                    PlaySound(2);
                }
            }
        }
        else if (bName == "soundword")
        {
            // logic to select audio according to EngId
            if (StudyState == STATE_FILL)
            {
                // In the fill stage -1 means the blanks are in the bare word, so the word plays; 0
                // or 1 plays the matching sentence source. Example: a blank built from the second
                // sentence sets selectEngId to 1, which plays Sen2Source.
                if (selectEngId == -1)
                {
                    PlaySound(0);
                }
                else if (selectEngId == 0)
                {
                    PlaySound(selectEngId + 1);
                }
                else if (selectEngId == 1)
                {
                    PlaySound(selectEngId + 1);
                }
            }
            else
            {
                PlaySound(0);
            }
        }
        else if (bName == "backspace")
        {
            // Backspace undoes the last letter typed in the spell, guess and fill stages. It walks
            // tWord from the end and resets the first position whose character differs,
            // case-insensitively, from the fillContent template; hints and fixed characters never
            // differ, so only typed letters are cleared. Example: template "a___e" and text
            // "ap__e" differ at index 1, giving "a___e" again.
            if (StudyState == STATE_SPELL || StudyState == STATE_GUESS || StudyState == STATE_FILL)
            {
                Global.Log("tWord.text:" + tWord.text);
                if (keySound)
                {
                    KeyDownAudio.Play();
                }
                    currentIndexOfSen = tWord.text.Length - 1;
                    while (currentIndexOfSen > -1)
                    {
                        if (tWord.text[currentIndexOfSen].ToString().ToLower() !=
                            fillContent[currentIndexOfSen].ToString().ToLower())
                        {
                            tWord.text = tWord.text.Substring(0, currentIndexOfSen) + "_" +
                                         tWord.text.Substring(currentIndexOfSen + 1,
                                             tWord.text.Length - currentIndexOfSen - 1);
                            break;
                        }
                        currentIndexOfSen--;
                    }
            }
        }
        else if (bName.Length == 2 && bName[0] == 'k')
        {
            // The second character becomes its character code, and codes 65 to 90 (upper case) get
            // 32 added to reach the lowercase range OnKeyClick accepts. Example: "kA" gives 65,
            // which becomes 97 for 'a'. Typed input of more than one character fails the length
            // test above and is ignored.
            int ki = bName[1];
            Global.Log("OnClick Studystate " + StudyState + " press board key is not null" + ki);
            if (ki > 64 && ki < 91)
            {
                ki += 32;
            }

            OnKeyClick(ki);
        }
        else if (bName == "up")
        {
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN || StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                PlaySound(0);
            }
        }
        else if (bName == "down")
        {
            // The down arrow reveals the answer in the spell and guess stages. In debug mode it is
            // scored as a correct spelling; otherwise it is scored like giving up, through
            // OnSpellClick.
            if (StudyState == STATE_SPELL || StudyState == STATE_GUESS)
            {
                Global.UserStatus.UseShortKey = 1;
                tWord.text = AppData.CurrentWord.Word;
                if (Global.DebugMode == 1)
                {
                    if (StudyState == STATE_GUESS)
                    {
                        PlaySound(0);
                    }
                    tPass.text = "拼写正确";
                    SpellRight();
                }
                else
                {
                    if (StudyState == STATE_GUESS)
                    {
                        PlaySound(0);
                    }
                    tPass.text = "三次拼写错误";
                    OnSpellClick();
                }
            }
            else if (StudyState == STATE_FILL)
            {
                // The fill stage reveals the template text rather than the word, then scores the
                // same way.
                Global.UserStatus.UseShortKey = 1;
                tWord.text = fillContent;
                if (Global.DebugMode == 1)
                {
                    tPass.text = "拼写正确";
                    SpellRight();
                }
                else
                {
                    tPass.text = "三次拼写错误";
                    OnSpellClick();
                }
            }
        }
        else if (bName == "return")
        {
            // Return continues from the pass screen and, in the spelling stages, reveals the
            // answer the same way the down arrow does.
            if (StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                OnPassClick();
            }
            else if (StudyState == STATE_SPELL || StudyState == STATE_GUESS)
            {
                tWord.text = AppData.CurrentWord.Word;
                if (Global.DebugMode == 1)
                {
                    if (StudyState == STATE_GUESS)
                    {
                        PlaySound(0);
                    }
                    tPass.text = "拼写正确";
                    SpellRight();
                }
                else
                {
                    if (StudyState == STATE_GUESS)
                    {
                        PlaySound(0);
                    }
                    tPass.text = "三次拼写错误";
                    OnSpellClick();
                }
            }
            else if (StudyState == STATE_FILL)
            {
                Global.UserStatus.UseShortKey = 1;
                tWord.text = fillContent;
                if (Global.DebugMode == 1)
                {
                    tPass.text = "拼写正确";
                    SpellRight();
                }
                else
                {
                    tPass.text = "三次拼写错误";
                    OnSpellClick();
                }
            }
        }
        else if (bName == "space")
        {
            // In the show and explain stages with a microphone, space starts or stops recording
            // depending on which of the two record buttons is visible; with neither or both
            // visible it does nothing. Without a microphone it replays the word.
            if (StudyState == STATE_SHOW || StudyState == STATE_EXPLAIN)
            {
                if (UseMic)
                {
                    if (bRecStart.gameObject.activeInHierarchy && !bRecStop.gameObject.activeInHierarchy)
                    {
                        OnRecStartClick();
                    }
                    else if (!bRecStart.gameObject.activeInHierarchy && bRecStop.gameObject.activeInHierarchy)
                    {
                        OnRecStopClick();
                    }
                }
                else
                {
                    Global.UserStatus.UseShortKey = 1;
                    PlaySound(0);
                }
            }
            else if (StudyState == STATE_FILL)
            {
                // logic to select audio according to EngId
                if (selectEngId == -1)
                {
                    PlaySound(0);
                }
                else if (selectEngId == 0)
                {
                    PlaySound(selectEngId + 1);
                }
                else if (selectEngId == 1)
                {
                    PlaySound(selectEngId + 1);
                }
            }
            else if (StudyState == STATE_SPELL)
            {
                Global.UserStatus.UseShortKey = 1;
                PlaySound(0);
            }
            else if (StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                OnPassClick();
            }
        }
        else if (bName == "right")
        {
            // Arrow keys stand for the answer buttons: right is "no" in the show stage and "wrong"
            // in the explain stage, left is "yes" and "right"; either arrow continues from the
            // pass screen.
            if (StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                OnPassClick();
            }
            else if (StudyState == STATE_SHOW)
            {
                Global.UserStatus.UseShortKey = 1;
                OnNoClick();
            }
            else if (StudyState == STATE_EXPLAIN)
            {
                Global.UserStatus.UseShortKey = 1;
                OnWrongClick();
            }
        }
        else if (bName == "left")
        {
            if (StudyState == STATE_PASS)
            {
                Global.UserStatus.UseShortKey = 1;
                OnPassClick();
            }
            else if (StudyState == STATE_SHOW)
            {
                Global.UserStatus.UseShortKey = 1;
                OnYesClick();
            }
            else if (StudyState == STATE_EXPLAIN)
            {
                Global.UserStatus.UseShortKey = 1;
                OnRightClick();
            }
        }
    }

    /// <summary>
    /// The user confirms in the explain stage that the word was known. WordSort records a success;
    /// if it now counts the word as remembered, the word joins the lesson's complete list and is
    /// counted as converted. The next word loads at once, without a pass screen.
    /// </summary>
    void OnRightClick()
    {
        OnClick("r");

        WordSort.SetResult(AppData.CurrentWord.WordId, true);
        if (WordSort.IsWordRemember(AppData.CurrentWord.WordId))
        {
            Global.User.CurrentLesson.CompleteWordList.Add(AppData.CurrentWord.WordId);
            Global.AddConvertWord(AppData.CurrentWord.WordId);
        }

        StatePoint();
    }

    /// <summary>
    /// A failed confirmation is recorded as a failure, and the pass screen then shows the word with
    /// the message asking the user to memorise it.
    /// </summary>
    void OnWrongClick()
    {
        OnClick("w");

        tPass.text = "请仔细记忆这个单词";

        WordSort.SetResult(AppData.CurrentWord.WordId, false);

        StatePass();
    }

    /// <summary>
    /// Leaves the pass screen; the "p" command also counts the word as shown and as wrong in
    /// today's statistics before the next word loads.
    /// </summary>
    void OnPassClick()
    {
        OnClick("p");

        StatePoint();
    }

    /// <summary>
    /// Giving up on a spelling, or revealing it by key, is scored as a failure and leads to the
    /// pass screen; the "c" command also counts a can't-spell click.
    /// </summary>
    void OnSpellClick()
    {
        OnClick("c");

        WordSort.SetResult(AppData.CurrentWord.WordId, false);

        StatePass();
    }

    /// <summary>
    /// Toggles whether the current word is in the lesson's focus list and swaps the icon to match.
    /// WordDelFocus returning nonzero is logged as an error; WordFocus returning 1 means the word
    /// was already focused and is only logged.
    /// </summary>
    void OnFocusClick()
    {
        OnClick("focus");

        if (Global.User.CurrentLesson.IsWordFocus(AppData.CurrentWord.WordId))
        {
            bFocus.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("study/focus");
            int delResult = Global.User.CurrentLesson.WordDelFocus(AppData.CurrentWord.WordId);
            if (delResult != 0)
            {
                Global.Error("WordDelFocus wordId" + AppData.CurrentWord.WordId + "Error!");
            }
        }
        else
        {
            bFocus.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("study/focused");
            int r = Global.User.CurrentLesson.WordFocus(AppData.CurrentWord.WordId);
            if (r == 1)
            {
                Global.Log("WordFocus wordId" + AppData.CurrentWord.WordId + " already Added!");
            }
        }
    }

    /// <summary>
    /// Every spelling stage ends here on success. The result is recorded and, for a word WordSort
    /// now counts as remembered, it joins the complete list; only in the blue box does that also
    /// raise today's mastered-word count. The pass screen follows.
    /// </summary>
    void SpellRight()
    {
        OnClick("s");

        WordSort.SetResult(AppData.CurrentWord.WordId, true);
        if (WordSort.IsWordRemember(AppData.CurrentWord.WordId))
        {
            Global.User.CurrentLesson.CompleteWordList.Add(AppData.CurrentWord.WordId);
            Global.AddConvertWord(AppData.CurrentWord.WordId);
            if (Global.User.CurrentBoxId == Global.BLUEBOX)
            {
                Global.User.TodayCompleteWord++;
            }
        }

        StatePass();
    }

    /// <summary>
    /// Reached after the third wrong complete attempt in OnKeyClick; scored as a failure before the
    /// pass screen.
    /// </summary>
    void SpellWrong()
    {
        OnClick("e");

        WordSort.SetResult(AppData.CurrentWord.WordId, false);

        StatePass();
    }

    /// <summary>
    /// Switches off every stage panel and the word display so each state can turn on only its own;
    /// ShowpMem(false) also puts down a raised mnemonic panel.
    /// </summary>
    void HideAll()
    {
        Global.Log("Func HideAll");

        pPoint.SetActive(false);
        pAnima.SetActive(false);
        tSec.gameObject.SetActive(false);
        pShow.SetActive(false);
        pRecShow.SetActive(false);
        spMic.gameObject.SetActive(false);
        spAudio.gameObject.SetActive(false);
        tExplain.gameObject.SetActive(false);
        pExplain.SetActive(false);
        pPass.SetActive(false);
        pSpell.SetActive(false);
        bBack.gameObject.SetActive(false);
        ShowpMem(false);
        bInfo.gameObject.SetActive(false);
        pWord.SetActive(false);
        pMain.SetActive(false);
        pEnd.SetActive(false);
        pReview.SetActive(false);
        pBoard.SetActive(false);
        pRecScore.SetActive(false);
        tWord.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs when WordSort has no next word. For box id 2 on the lesson's first loop (StudyLoop 0)
    /// it saves and marks the lesson complete, and SaveLesson then continues in the yellow box;
    /// otherwise it shows today's and overall statistics with only the back button.
    /// </summary>
    void StateEnd()
    {
        Global.Log("Func StateEnd");

        StudyState = STATE_END;

        HideAll();

        if (Global.User.CurrentBoxId == 2 && Global.User.CurrentLesson.StudyLoop == 0)
        {
            modalWaitting.Show("正在保存数据，请稍候...");
            // Stopping every coroutine first keeps a pending animation, scoring or upload from
            // changing the stage while SaveLesson runs.
            StopAllCoroutines();
            StartCoroutine(SaveLesson(1));
        }
        else
        {
            pEnd.SetActive(true);

            // Seconds become minutes rounded to one decimal for display. Attention is valid plus
            // exam time as a percentage of study time, left at 0 when there is no study time so
            // nothing is divided by zero. Example: 600 study seconds with 300 valid and 60 exam
            // seconds show 10 minutes and 60%.
            float TodayStudy = (float) Global.User.TodayStudySec/60;
            float TodayValid = (float) Global.User.TodayValidSec/60;
            float TodayExam = (float) Global.User.TodayExamSec/60;
            float TotalStudy = (float) (Global.User.TotalStudySec + Global.User.TodayStudySec)/60;
            float TotalValid = (float) (Global.User.TotalValidSec + Global.User.TodayValidSec)/60;
            float TotalExam = (float) (Global.User.TotalExamSec + Global.User.TodayExamSec)/60;
            int TodayCompleteWord = Global.User.TodayCompleteWord;
            int TotalCompleteWord = Global.User.TotalCompleteWord + Global.User.TodayCompleteWord;

            float TodaySpeed = 0;
            if (Global.User.TodayStudySec != 0)
            {
                TodaySpeed = 60f*Global.User.TodayConvertWord/Global.User.TodayStudySec;
            }
            float TotalSpeed = 0;
            if (Global.User.TotalStudySec + Global.User.TodayStudySec != 0)
            {
                TotalSpeed = 60f*(Global.User.TotalConvertWord + Global.User.TodayConvertWord)/
                             (Global.User.TotalStudySec + Global.User.TodayStudySec);
            }
            float TodayAttention = 0;
            if (Global.User.TodayStudySec != 0)
            {
                TodayAttention = 100f*(Global.User.TodayValidSec + Global.User.TodayExamSec)/
                                 Global.User.TodayStudySec;
            }
            float TotalAttention = 0;
            if (Global.User.TotalStudySec + Global.User.TodayStudySec != 0)
            {
                TotalAttention = 100f*(Global.User.TotalValidSec + Global.User.TotalExamSec + Global.User.TodayValidSec +
                                      Global.User.TodayExamSec)/(Global.User.TotalStudySec + Global.User.TodayStudySec);
            }
            tEndTip.text = "您今日使用时间为" + Math.Round(TodayStudy, 1) + "分\n" +
                           "您今日有效学习时间为" + Math.Round(TodayValid, 1) + "分\n" +
                           "您今日测试时间为" + Math.Round(TodayExam, 1) + "分\n" +
                           "您今日掌握单词为" + TodayCompleteWord + "个\n" +
                           "您今日专注度为" + Math.Round(TodayAttention, 1) + "%\n" +
                           "-----\n" +
                           "您总计使用时间为" + Math.Round(TotalStudy, 1) + "分\n" +
                           "您总计有效学习时间为" + Math.Round(TotalValid, 1) + "分\n" +
                           "您总计测试时间为" + Math.Round(TotalExam, 1) + "分\n" +
                           "您总计掌握单词为" + TotalCompleteWord + "个\n" +
                           "您总计专注度为" + Math.Round(TotalAttention, 1) + "%\n";
            bEndBack.gameObject.SetActive(true);
            tEndBack.gameObject.SetActive(true);
            bContinue.gameObject.SetActive(false);
            tContinue.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reports the mnemonic the user chose for the previous word by sending SelectMemId. StatePoint
    /// starts it only when UserClickMemType is nonzero, and the id is read before the first yield,
    /// so it is captured before the next word can be chosen. SelectMemId is reset afterwards
    /// whether or not the request failed.
    /// </summary>
    IEnumerator AddMem()
    {
        SimpleJSON.JSONStr json = new SimpleJSON.JSONStr();
        json.Add("act", "add");
        json.Add("id", Global.User.UserId.ToString());
        json.Add("pwd", Global.User.PassWord);
        json.Add("mem_id", SelectMemId.ToString());
        string url = Global.Server + "wordmem.php";
        Global.Log("Wordmem:" + url);
        WWW www = AppData.POST(url, json);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }
        else
        {
            Global.Log("Wordmem adduse ret: " + www.text.Trim());
            SimpleJSON.JSONNode AddMemJson = SimpleJSON.JSON.Parse(www.text.Trim());
            int error = AddMemJson["error"].AsInt;
        }

        SelectMemId = 0;
    }

    /// <summary>
    /// Saves the session, reloads the book's progress and then leaves or continues. The steps run
    /// in order, each waiting for its request: day statistics, total statistics, the lesson record
    /// (sent as complete after SetLessonComplete moves the box when isComplete is 1), then a fresh
    /// load of the book record followed by sorting and marking which lessons can be studied.
    /// Failures are logged and the next step still runs. With isBack 1 it ends the book or returns
    /// to the main scene; otherwise it restarts the lesson in the yellow box.
    /// </summary>
    IEnumerator SaveLesson(int isComplete, int isBack = 0)
    {
        // save data
        Global.Log("SaveLesson: " + isComplete);
        WWW www = Global.SaveUserDayStatistic(1);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }
        else
        {
            Global.Log("SaveUserDayStatistic return - " + www.text);

            SimpleJSON.JSONNode SaveJson = SimpleJSON.JSON.Parse(www.text.Trim());
            int error = SaveJson["error"].AsInt;
            if (error != 0)
            {
                Global.Log("SaveUserDayStatistic error - " + www.text.Trim());
            }
        }

        www = Global.SaveUserTotalStatistic();
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }
        else
        {
            SimpleJSON.JSONNode SaveJson = SimpleJSON.JSON.Parse(www.text.Trim());
            int error = SaveJson["error"].AsInt;
            if (error != 0)
            {
                Global.Log("SaveUserTotalStatistic error - " + www.text.Trim());
            }
        }

        if (isComplete == 1)
        {
            // The box id from before SetLessonComplete changes it is sent with the record.
            int oldBoxId = Global.User.CurrentLesson.BoxId;
            SetLessonComplete(Global.User.CurrentLesson);
            www = Global.SaveLessonRecord(1, oldBoxId);
        }
        else
        {
            www = Global.SaveLessonRecord(0);
        }

        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Global.Log(www.error);
        }

        Global.Log("SaveLessonRecord return - " + www.text);
        // The record reply is parsed only when the request succeeded and returned text.
        if (string.IsNullOrEmpty(www.error) && www.text.Trim() != string.Empty && www.text != null)
        {
            SimpleJSON.JSONNode SaveLessonJson = SimpleJSON.JSON.Parse(www.text.Trim());
            int error = SaveLessonJson["error"].AsInt;
        }

        AppData.LessonInBox.Clear();

        string url = Global.Server + "userstudy.php";
        SimpleJSON.JSONStr jsonStr = new SimpleJSON.JSONStr();
        jsonStr.Add("act", "load");
        jsonStr.Add("id", Global.User.UserId.ToString());
        jsonStr.Add("pwd", Global.User.PassWord);
        jsonStr.Add("book", Global.User.CurrentBookId.ToString());
        jsonStr.Add("major_ver", Global.MajorVer.ToString());
        jsonStr.Add("minor_ver", Global.MinorVer.ToString());
        jsonStr.Add("revision_ver", Global.RevisionVer.ToString());
        jsonStr.Add("client_type", Global.ClientType.ToString());

        Global.Log("LoadBookRecord:" + url);
        www = AppData.POST(url, jsonStr);

        yield return www;

        Global.Log("LoadBookRecord return" + www.text.Trim());

        // A failed load request skips LoadBookRecord; the lesson list is still sorted and marked.
        int ret = string.IsNullOrEmpty(www.error) ? Global.LoadBookRecord(www.text) : -1;

        AppData.SortLessonInBox();
        AppData.SetLessonAbleStudy();

        if (isBack == 1)
        {
            // A completed lesson is detached from the user: no current lesson and current box 0.
            if (isComplete == 1)
            {
                Global.User.CurrentLesson = null;
                Global.User.CurrentBoxId = 0;
            }

            // The book counts as finished only if every lesson of the current book has box id 6 or
            // a StudyLoop above 0. Example: three lessons with boxes 6, 6 and 3, the third at
            // StudyLoop 0, leave the book unfinished.
            int FinishBook = 1;
            foreach (AppData.LessonInfo df in AppData.LessonList)
            {
                if (df.BookId == Global.User.CurrentBookId)
                {
                    Global.Log("book_id:" + df.BookId + " lesson_id:" + df.LessonId + " box_id:" + df.BoxId +
                               " study_loop:" + df.StudyLoop);
                    if (df.BoxId != 6 && df.StudyLoop <= 0)
                    {
                        FinishBook = 0;
                    }
                }
            }

            // For a finished book the review panel appears with its button hidden until the
            // end-book request returns, and the coroutine stops without loading the main scene;
            // OnReviewClick does that once the button is back.
            if (FinishBook == 1)
            {
                pReview.SetActive(true);
                bReview.gameObject.SetActive(false);

                url = Global.Server + "userstudy.php";
                jsonStr = new SimpleJSON.JSONStr();
                jsonStr.Add("act", "end");
                jsonStr.Add("id", Global.User.UserId.ToString());
                jsonStr.Add("pwd", Global.User.PassWord);
                jsonStr.Add("book", Global.User.CurrentBookId.ToString());

                Global.Log("EndBook:" + url);
                www = AppData.POST(url, jsonStr);

                yield return www;

                Global.Log("EndBook return" + www.text.Trim());

                ret = string.IsNullOrEmpty(www.error) ? Global.EndBook(www.text) : -1;

                pEnd.SetActive(false);
                modalWaitting.ClosePanel();
                bReview.gameObject.SetActive(true);

                yield break;
            }

            SceneManager.LoadScene("main");

            yield break;
        }

        // Not leaving: the same lesson restarts in the yellow box. StudyWordList is rebuilt from
        // the lesson's words not yet complete and WordSort is set up again before the end panel
        // offers the continue button.
        Global.User.CurrentBoxId = Global.YELLOWBOX;
        AppData.StudyWordList.Clear();
        if (Global.User.CurrentLesson == null)
        {
            Global.Error("CurrentLesson is null!");
            yield break;
        }
        foreach (AppData.LessonInfo.TinyWordInfo tinyWord in Global.User.CurrentLesson.WordList)
        {
            if (!Global.User.CurrentLesson.IsWordComplete(tinyWord.WordId))
            {
                AppData.StudyWordList.Add(tinyWord.WordId);
            }
        }
        Global.User.CurrentLesson.BoxId = Global.YELLOWBOX;

        WordSort.InitWord(Global.User.CurrentLesson, Global.User.TrueMemoryEngine);

        Global.Log("CurrentBoxId " + Global.User.CurrentBoxId + " -> Global.User.CurrentLesson.BoxId:" +
                   Global.User.CurrentLesson.BoxId);

        // The statistics are shown as in StateEnd, but with the continue button instead of the
        // back button.
        pEnd.SetActive(true);

        float TodayStudy = (float) Global.User.TodayStudySec/60;
        float TodayValid = (float) Global.User.TodayValidSec/60;
        float TodayExam = (float) Global.User.TodayExamSec/60;
        float TotalStudy = (float) (Global.User.TotalStudySec + Global.User.TodayStudySec)/60;
        float TotalValid = (float) (Global.User.TotalValidSec + Global.User.TodayValidSec)/60;
        float TotalExam = (float) (Global.User.TotalExamSec + Global.User.TodayExamSec)/60;
        int TodayCompleteWord = Global.User.TodayCompleteWord;
        int TotalCompleteWord = Global.User.TotalCompleteWord + Global.User.TodayCompleteWord;

        float TodaySpeed = 0;
        if (Global.User.TodayStudySec != 0)
        {
            TodaySpeed = 60f*Global.User.TodayConvertWord/Global.User.TodayStudySec;
        }
        float TotalSpeed = 0;
        if (Global.User.TotalStudySec + Global.User.TodayStudySec != 0)
        {
            TotalSpeed = 60f*(Global.User.TotalConvertWord + Global.User.TodayConvertWord)/
                         (Global.User.TotalStudySec + Global.User.TodayStudySec);
        }
        float TodayAttention = 0;
        if (Global.User.TodayStudySec != 0)
        {
            TodayAttention = 100f*(Global.User.TodayValidSec + Global.User.TodayExamSec)/Global.User.TodayStudySec;
        }
        float TotalAttention = 0;
        if (Global.User.TotalStudySec + Global.User.TodayStudySec != 0)
        {
            TotalAttention = 100f*(Global.User.TotalValidSec + Global.User.TotalExamSec + Global.User.TodayValidSec +
                                  Global.User.TodayExamSec)/(Global.User.TotalStudySec + Global.User.TodayStudySec);
        }

        tEndTip.text = "您今日使用时间为" + Math.Round(TodayStudy, 1) + "分\n" +
                       "您今日有效学习时间为" + Math.Round(TodayValid, 1) + "分\n" +
                       "您今日测试时间为" + Math.Round(TodayExam, 1) + "分\n" +
                       "您今日掌握单词为" + TodayCompleteWord + "个\n" +
                       "您今日专注度为" + Math.Round(TodayAttention, 1) + "%\n" +
                       "-----\n" +
                       "您总计使用时间为" + Math.Round(TotalStudy, 1) + "分\n" +
                       "您总计有效学习时间为" + Math.Round(TotalValid, 1) + "分\n" +
                       "您总计测试时间为" + Math.Round(TotalExam, 1) + "分\n" +
                       "您总计掌握单词为" + TotalCompleteWord + "个\n" +
                       "您总计专注度为" + Math.Round(TotalAttention, 1) + "%\n";

        bEndBack.gameObject.SetActive(false);
        tEndBack.gameObject.SetActive(false);
        bContinue.gameObject.SetActive(true);
        tContinue.gameObject.SetActive(true);

        // Closes the saving notice StateEnd opened, returning control to the user.
        modalWaitting.ClosePanel();
    }

    /// <summary>
    /// Moves a completed lesson to its next box by book type and loop, then empties its complete
    /// list. On the first loop (StudyLoop 0) a follow book sends INITBOX, ALLBOX and WHITEBOX to
    /// yellow, then yellow to green, green to blue, blue to purple and purple back to yellow. A
    /// quick book sends those three and yellow to green, green to purple when no difficult or focus
    /// words remain or to blue otherwise, blue to purple and purple to yellow. Any other book type
    /// or box keeps BoxId.
    /// </summary>
    void SetLessonComplete(AppData.LessonInfo lessonInfo)
    {
        if (lessonInfo.StudyLoop == 0)
        {
            if (lessonInfo.BookType == Global.BOOKTYPE_FOLLOW)
            {
                //Book One
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX;
                        break;
                    case Global.ALLBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX;
                        break;
                    case Global.WHITEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX;
                        break;
                    case Global.YELLOWBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.GREENBOX:
                        lessonInfo.BoxId = Global.BLUEBOX;
                        break;
                    case Global.BLUEBOX:
                        lessonInfo.BoxId = Global.PURPLEBOX;
                        break;
                    case Global.PURPLEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX;
                        break;
                }
            }
            else if (lessonInfo.BookType == Global.BOOKTYPE_QUICK)
            {
                // Book Two
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.ALLBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.WHITEBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.YELLOWBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.GREENBOX:
                        if ((lessonInfo.DifficultVocabulary.Count == 0) && (lessonInfo.FocusList.Count == 0))
                        {
                            lessonInfo.BoxId = Global.PURPLEBOX;
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.BLUEBOX;
                        }
                        break;
                    case Global.BLUEBOX:
                        lessonInfo.BoxId = Global.PURPLEBOX;
                        break;
                    case Global.PURPLEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX;
                        break;
                }
            }
        }
        else
        {
            // On any other StudyLoop a follow book sends INITBOX, ALLBOX and WHITEBOX to green
            // when it has no difficult or focus words and to yellow otherwise, and green to purple
            // or blue by the same test. Example: StudyLoop 2, white box, one focus word gives
            // yellow. The quick book rules match the first loop.
            if (lessonInfo.BookType == Global.BOOKTYPE_FOLLOW)
            {
                //Book One
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                    {
                        if ((lessonInfo.DifficultVocabulary.Count == 0) && (lessonInfo.FocusList.Count == 0))
                        {
                            lessonInfo.BoxId = Global.GREENBOX;
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.YELLOWBOX;
                        }
                        break;
                    }
                    case Global.ALLBOX:
                    {
                        if ((lessonInfo.DifficultVocabulary.Count == 0) && (lessonInfo.FocusList.Count == 0))
                        {
                            lessonInfo.BoxId = Global.GREENBOX;
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.YELLOWBOX;
                        }
                        break;
                    }
                    case Global.WHITEBOX:
                    {
                        if ((lessonInfo.DifficultVocabulary.Count == 0) && (lessonInfo.FocusList.Count == 0))
                        {
                            lessonInfo.BoxId = Global.GREENBOX;
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.YELLOWBOX;
                        }
                        break;
                    }
                    case Global.YELLOWBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.GREENBOX:
                        if ((lessonInfo.DifficultVocabulary.Count == 0) && (lessonInfo.FocusList.Count == 0))
                        {
                            lessonInfo.BoxId = Global.PURPLEBOX;
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.BLUEBOX;
                        }
                        break;
                    case Global.BLUEBOX:
                        lessonInfo.BoxId = Global.PURPLEBOX;
                        break;
                    case Global.PURPLEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX;
                        break;
                }
            }
            else if (lessonInfo.BookType == Global.BOOKTYPE_QUICK)
            {
                // Book Two
                switch (lessonInfo.BoxId)
                {
                    case Global.INITBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.ALLBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.WHITEBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.YELLOWBOX:
                        lessonInfo.BoxId = Global.GREENBOX;
                        break;
                    case Global.GREENBOX:
                    {
                        if ((lessonInfo.DifficultVocabulary.Count == 0) && (lessonInfo.FocusList.Count == 0))
                        {
                            lessonInfo.BoxId = Global.PURPLEBOX;
                        }
                        else
                        {
                            lessonInfo.BoxId = Global.BLUEBOX;
                        }
                        break;
                    }
                    case Global.BLUEBOX:
                        lessonInfo.BoxId = Global.PURPLEBOX;
                        break;
                    case Global.PURPLEBOX:
                        lessonInfo.BoxId = Global.YELLOWBOX;
                        break;
                }
            }
        }
        // The complete list is emptied for every book type, even when the box did not change.
        lessonInfo.CompleteWordList.Clear();
    }

    /// <summary>
    /// Returns 1 after setting AppData.CurrentWord, or 0 when WordSort has no word left or gives an
    /// id AppData cannot find; StatePoint treats either 0 as the end of the session.
    /// </summary>
    int GetNextWord()
    {
        int nextId = WordSort.GetNextWord();
        if (nextId == 0)
        {
            Global.Log("WordSort.GetNextWord - 0 ,process end!!!");
            return 0;
        }
        else
        {
            AppData.CurrentWord = AppData.GetWordById(nextId);
            if (AppData.CurrentWord == null)
            {
                Global.Error("CurrentWordId Error!!!!  GetWordById()  can't find wordid " + nextId + " in lessonid " +
                             Global.User.CurrentLesson.LessonId + " bookid " + Global.User.CurrentBookId);
                return 0;
            }
            Global.Log("GetNextWord - " + AppData.CurrentWord.Word);
            return 1;
        }
    }

    /// <summary>
    /// First stage outside the spelling boxes: plays the word, sizes the fonts, shows the laid-out
    /// word panel and waits in AfterAudio. Words longer than 12 characters use size 47 instead of
    /// 60; the explanation size follows the number of '\r' pieces: 5 or more give 17, 4 give 25,
    /// fewer give 32. Example: three '\r' characters split into 4 pieces, so size 25.
    /// </summary>
    void StateShow()
    {
        Global.Log("Func StateShow");
        spAudio.gameObject.SetActive(true);

        StudyState = STATE_SHOW;
        PlaySound(0);

        tWord.gameObject.SetActive(false);
        if (AppData.CurrentWord.Word.Length > 12)
            tWord.fontSize = 47;
        else
            tWord.fontSize = 60;

        if (AppData.CurrentWord.Explain.Split('\r').Length >= 5)
            tExplain.fontSize = 17;
        else if (AppData.CurrentWord.Explain.Split('\r').Length >= 4)
            tExplain.fontSize = 25;
        else
        {
            tExplain.fontSize = 32;
        }

        // Stopping by name only affects a coroutine started by name, as StatePoint starts it; this
        // keeps a skipped animation from placing more letters or calling StateShow a second time.
        StopCoroutine("AddWordAnima");
        pWord.SetActive(true);
        // No countdown runs while the word audio plays; AfterAudio starts one afterwards.
        RemainMS = 0;
        StartCoroutine(AfterAudio(WordSource.clip));
    }

    /// <summary>
    /// Waits for the word audio to finish, with 0.3 s of margin, before offering recording or the
    /// 5-second yes/no countdown. A word already answered by key meanwhile is not offered again.
    /// </summary>
    IEnumerator AfterAudio(AudioClip clip)
    {
        float time = Sound.Length(clip) + 0.3f;

        yield return new WaitForSeconds(time);
        if (StudyState != STATE_SHOW)
        {
            yield break;
        }
        // The recording limit is the waiting time rounded to whole seconds plus 3. Example: a 2.4
        // s clip waits 2.7 s, which rounds to 3, allowing 6 seconds. Math.Round rounds halves to
        // even, so a wait of 2.5 s rounds to 2.
        RecCount = (int)Math.Round(time) + 3;
        // Recording is offered only when the word has a clip; otherwise the yes/no panel starts a
        // Global.TIME_TO_SHOW countdown, which CheckRemain turns into a timeout.
        if (UseMic && clip != null)
        {
            tRec.text = "按空格键或点击按钮，朗读单词";

            pRecShow.SetActive(true);
            bRecStart.gameObject.SetActive(true);
            bRecStop.gameObject.SetActive(false);
            spMic.gameObject.SetActive(false);
            spAudio.gameObject.SetActive(false);
        }
        else
        {
            pShow.SetActive(true);
            spMic.gameObject.SetActive(false);
            spAudio.gameObject.SetActive(false);
            RemainMS = Global.TIME_TO_SHOW;
            tSec.text = RemainMS.ToString();
            tSec.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called from CheckTime every ASSISTANT_ACTION_TIME seconds. It plays the next queued
    /// assistant event, if any, filling %nickname% with the nickname, or the user name when the
    /// nickname is empty, and %title% with the user's title.
    /// </summary>
    void ShowAssistant()
    {
        if (Global.User.EnableAssistant == 0)
            return;

        SpriteAct.SpriteEvent se = SpriteAct.GetAct();
        if (se != null)
        {
            sA.SetActive(true);
            sA.GetComponent<Animator>().Play(se.ActionName);
            string nick = string.Empty;

            if (Global.User.NickName == string.Empty)
                nick = Global.User.UserName;
            else
                nick = Global.User.NickName;

            tTalk.text = se.Words.Replace("%nickname%", nick).Replace("%title%", Global.User.Title);
        }
    }

    /// <summary>
    /// Runs once per counted second from FixedUpdate. It advances the timer and idle counters, then
    /// either pauses for inactivity or, while active, runs the periodic assistant checks in turn:
    /// loop evaluation, assistant speech, study-time milestones and the total-error milestone.
    /// </summary>
    void CheckTime()
    {
        Global.UserStatus.BackTimerSec++;
        Global.UserStatus.BackTimerValidSec++;
        ValidCountSec++;

        // Once ValidCountSec reaches the break limit the timer is paused, which makes FixedUpdate
        // skip every tick, and the loop counters are cleared. The break event cycles through
        // Break1 to Break4 and back; the dialog's button calls GoOnStudy to resume.
        if (ValidCountSec >= Global.UserStatus.ASSISTANT_BREAK_TIME)
        {
            Global.UserStatus.BackTimerStatus = Global.UserStatus.BACK_TIMER_PAUSE;

            Global.UserStatus.AssistantTotalTimesInLoop = 0;
            Global.UserStatus.AssistantErrorTimesInLoop = 0;
            Global.UserStatus.AssistantYesNoTimesInLoop = 0;

            if (Global.UserStatus.AssistantBreakTimes == 0)
            {
                SpriteAct.AddEvent("Break1", 1);
                Global.UserStatus.AssistantBreakTimes = 1;
            }
            else if (Global.UserStatus.AssistantBreakTimes == 1)
            {
                SpriteAct.AddEvent("Break2", 1);
                Global.UserStatus.AssistantBreakTimes = 2;
            }
            else if (Global.UserStatus.AssistantBreakTimes == 2)
            {
                SpriteAct.AddEvent("Break3", 1);
                Global.UserStatus.AssistantBreakTimes = 3;
            }
            else if (Global.UserStatus.AssistantBreakTimes == 3)
            {
                SpriteAct.AddEvent("Break4", 1);
                Global.UserStatus.AssistantBreakTimes = 0;
            }

            modalPanel.ChoiceOne("您长时间没有操作，计时暂停", "确定", GoOnStudy);
        }
        else
        {
            // Every ASSISTANT_VALID_LOOP seconds the last loop is judged. Fewer than
            // ASSISTANT_LOOP_CLICK actions cycle the Tired events 1 to 4; otherwise the error rate
            // is compared with ASSISTANT_LOOP_ERROR_PERCENT and, above it, the TiredShort events 1
            // to 3 cycle. Example: 6 errors in 20 actions give a rate of 0.3. The counters restart
            // either way.
            if (Global.UserStatus.BackTimerValidSec >= Global.UserStatus.ASSISTANT_VALID_LOOP)
            {
                Global.UserStatus.BackTimerValidSec = 0;

                //检测学习中的错误率
                if (Global.UserStatus.AssistantTotalTimesInLoop < Global.UserStatus.ASSISTANT_LOOP_CLICK)
                {
                    if (Global.UserStatus.AssistantTiredTimes == 0)
                    {
                        SpriteAct.AddEvent("Tired1", 1);
                        Global.UserStatus.AssistantTiredTimes = 1;
                    }
                    else if (Global.UserStatus.AssistantTiredTimes == 1)
                    {
                        SpriteAct.AddEvent("Tired2", 1);
                        Global.UserStatus.AssistantTiredTimes = 2;
                    }
                    else if (Global.UserStatus.AssistantTiredTimes == 2)
                    {
                        SpriteAct.AddEvent("Tired3", 1);
                        Global.UserStatus.AssistantTiredTimes = 3;
                    }
                    else if (Global.UserStatus.AssistantTiredTimes == 3)
                    {
                        SpriteAct.AddEvent("Tired4", 1);
                        Global.UserStatus.AssistantTiredTimes = 0;
                    }
                }
                else
                {
                    var rate = (double) Global.UserStatus.AssistantErrorTimesInLoop/
                               (double) Global.UserStatus.AssistantTotalTimesInLoop;
                    if (rate > Global.UserStatus.ASSISTANT_LOOP_ERROR_PERCENT)
                    {
                        if (Global.UserStatus.AssistantTiredShortTimes == 0)
                        {
                            SpriteAct.AddEvent("TiredShort1", 1);
                            Global.UserStatus.AssistantTiredShortTimes = 1;
                        }
                        else if (Global.UserStatus.AssistantTiredShortTimes == 1)
                        {
                            SpriteAct.AddEvent("TiredShort2", 1);
                            Global.UserStatus.AssistantTiredShortTimes = 2;
                        }
                        else if (Global.UserStatus.AssistantTiredShortTimes == 2)
                        {
                            SpriteAct.AddEvent("TiredShort3", 1);
                            Global.UserStatus.AssistantTiredShortTimes = 0;
                        }
                    }
                }
                Global.UserStatus.AssistantTotalTimesInLoop = 0;
                Global.UserStatus.AssistantErrorTimesInLoop = 0;
                Global.UserStatus.AssistantYesNoTimesInLoop = 0;
            }

            // BackTimerSec is never reset here, so the assistant speaks on a fixed period of
            // unpaused seconds.
            if (Global.UserStatus.BackTimerSec%Global.UserStatus.ASSISTANT_ACTION_TIME == 0)
            {
                //提示小助手抢话
                ShowAssistant();
            }


            //加速学习提醒
            //防止重复出事件
            if (Global.UserStatus.AssistantStudyHardMode == 0)
            {
                // Each milestone of today's valid seconds fires once: AssistantStudyHardMode goes
                // 0, 1, 2, 3 as the first, second and third thresholds are reached, and the return
                // skips the error milestone for that second.
                if (Global.User.TodayValidSec >= Global.UserStatus.ASSISTANT_FIRST_REST)
                {
                    SpriteAct.AddEvent("StudyHard30", 1);
                    Global.UserStatus.AssistantStudyHardMode++;
                    return;
                }
            }
            else
            {
                if (Global.UserStatus.AssistantStudyHardMode == 1)
                {
                    if (Global.User.TodayValidSec >= Global.UserStatus.ASSISTANT_SECOND_REST)
                    {
                        SpriteAct.AddEvent("StudyHard60", 1);
                        Global.UserStatus.AssistantStudyHardMode++;
                        return;
                    }
                }
                else
                {
                    if (Global.UserStatus.AssistantStudyHardMode == 2)
                    {
                        if (Global.User.TodayValidSec >= Global.UserStatus.ASSISTANT_THIRD_REST)
                        {
                            SpriteAct.AddEvent("StudyHard120", 1);
                            Global.UserStatus.AssistantStudyHardMode++;
                            return;
                        }
                    }
                }
            }


            //敲击太多
            if (Global.UserStatus.AssistantErrorToMany == 0)
            {
                // The total-error event fires once per session state, guarded by
                // AssistantErrorToMany.
                if (Global.UserStatus.AssistantTotalErrorTimes >= Global.UserStatus.ASSISTANT_TOTAL_ERROR)
                {
                    SpriteAct.AddEvent("StudyHard500", 1);
                    Global.UserStatus.AssistantErrorToMany = 1;
                }
            }
        }
    }

    //录音的秒数
    int RecCount;

    /// <summary>
    /// Starts the recording countdown from RecCount and restarts the microphone through the
    /// spectrum component; when the countdown reaches 0, CheckRemain calls OnRecStopClick.
    /// </summary>
    void OnRecStartClick()
    {
        tRec.text = "按空格键或点击按钮结束朗读";
        RemainMS = RecCount;
        tSec.text = RemainMS.ToString();
        bRecStart.gameObject.SetActive(false);
        bRecStop.gameObject.SetActive(true);
        tSec.gameObject.SetActive(true);

        spMic.gameObject.SetActive(true);
        spMic.RestartMicrophone();
    }

    /// <summary>
    /// Clears the countdown so CheckRemain cannot stop the recording a second time, and hides both
    /// record buttons so space does nothing while the scoring request runs.
    /// </summary>
    void OnRecStopClick()
    {
        tRec.text = "正在评分....";
        RemainMS = 0;
        tSec.gameObject.SetActive(false);
        bRecStart.gameObject.SetActive(false);
        bRecStop.gameObject.SetActive(false);

        StartCoroutine(GetScoreFromTencent());
    }

    /// <summary>
    /// Accepting a score counts the word as right exactly as OnRightClick does, then loads the next
    /// word.
    /// </summary>
    void OnRecScoreClick()
    {
        pRecScore.SetActive(false);
        OnClick("r");

        WordSort.SetResult(AppData.CurrentWord.WordId, true);
        if (WordSort.IsWordRemember(AppData.CurrentWord.WordId))
        {
            Global.User.CurrentLesson.CompleteWordList.Add(AppData.CurrentWord.WordId);
            Global.AddConvertWord(AppData.CurrentWord.WordId);
        }

        StatePoint();
    }

    /// <summary>
    /// Restarts the show stage for another recording; MicTimes was already raised by StateRecScore,
    /// so a second weak score offers acceptance instead of another retry, except for a score of 0.
    /// </summary>
    void OnRecAgainClick()
    {
        HideAll();
        StateShow();
    }

    /// <summary>
    /// Adds 20 per call and runs one second of logic per 1000 collected, unless the timer is
    /// paused.
    /// </summary>
    void FixedUpdate()
    {

        if (Global.UserStatus.BackTimerStatus == Global.UserStatus.BACK_TIMER_PAUSE)
            return;

        tmpMilliSec += 20;
        if (tmpMilliSec >= 1000)
        {
            // Set back to 0 rather than reduced by 1000; with steps of 20 the sum lands exactly on
            // 1000.
            tmpMilliSec = 0;

            CheckTime();
            CheckRemain();
        }


    }

    /// <summary>
    /// Sends the recording for pronunciation scoring and fills the score panel. It ends at once
    /// when the default microphone is not recording. Otherwise the clip is MP3-encoded,
    /// Base64-encoded and posted as a form with the word text; a reply without SuggestedScore is
    /// shown as a score of 0, otherwise per-word and per-phone details are built as rich text.
    /// StateRecScore follows either way.
    /// </summary>
    IEnumerator GetScoreFromTencent()
    {
        if (!Microphone.IsRecording(null))
        {
            yield break;
        }
        int GetScoreError = 0;
        pRecScore.SetActive(false);
        // The clip comes from the microphone spectrum's audio source; 16 is passed as both sample
        // bit depth and MP3 bit rate.
        string readyToPost = Convert.ToBase64String(GetByteFromClip(spMic.audioSource.clip, 16));
        spMic.gameObject.SetActive(false);

        WWWForm form = new WWWForm();
        form.AddField("voice", readyToPost);
        // s_id joins the word id and the attempt number. Example: word 4521 on its second
        // recording (MicTimes 1) sends 452101.
        form.AddField("s_id", AppData.CurrentWord.WordId*100 + MicTimes);
        form.AddField("type", 3);

        // Mode 0 for a single word, 1 for text containing a space.
        int Mode = 0;
        if (AppData.CurrentWord.Word.IndexOf(" ") == -1)
        {
            Mode = 0; //word
        }
        else
        {
            Mode = 1;
        }

        form.AddField("mode", Mode);
        form.AddField("text", AppData.CurrentWord.Word);
        WWW localFile = new WWW(Global.ScoreServer, form);

        Debug.Log(Global.ScoreServer + "?voice=" + readyToPost + "&s_id=" + AppData.CurrentWord.WordId +
                  "&type=3" + "&mode=" + Mode + "&text=" + AppData.CurrentWord.Word);

        yield return localFile;
        Debug.Log(localFile.text);

        SimpleJSON.JSONNode score = SimpleJSON.JSON.Parse(localFile.text);

        // The reply is treated as failed whenever its text lacks SuggestedScore, whatever the
        // parse returned.
        if (localFile.text.IndexOf("SuggestedScore") == -1)
        {
            GetScoreError = -1;
        }

        if (GetScoreError == -1)
        {
            tRecScore.text = "0";
            MicScore = 0;
            tScoreInfo.text = string.Empty;
            StateRecScore();

            yield break;
        }
        else
        {
            tRecScore.text = GetScore(score["SuggestedScore"].Value);
            MicScore = (int) Math.Round(score["SuggestedScore"].AsDouble);
            string recword = string.Empty;
            // Phrases also get an overall fluency line before the per-word details.
            if (AppData.CurrentWord.Word.IndexOf(" ") != -1)
            {
                //Phrase
                recword += "短语流畅度:" + GetFluency(score["PronFluency"].Value) + "\n";
            }
            // For each scored word: its accuracy and fluency, then each phone coloured red when it
            // should be stressed and blue when not, with its rounded accuracy and a tick when the
            // detected stress matches the expected one.
            for (int i = 0; i < score["Words"].Count; i++)
            {
                recword += score["Words"][i]["Word"].Value + " - 分数:" +
                           GetScore(score["Words"][i]["PronAccuracy"].Value) +
                           " 流畅度:" + GetFluency(score["Words"][i]["PronFluency"].Value) + "\n";
                recword += "音节评分\n红色为重读，蓝色为轻读，√和×表示您的轻重音是否正确:\n";
                for (int j = 0; j < score["Words"][i]["PhoneInfos"].Count; j++)
                {
                    string stress = string.Empty;
                    if (score["Words"][i]["PhoneInfos"][j]["Stress"].AsBool ==
                        score["Words"][i]["PhoneInfos"][j]["DetectedStress"].AsBool)
                    {
                        stress = "√";
                    }
                    else
                    {
                        stress = "×";
                    }
                    if (score["Words"][i]["PhoneInfos"][j]["Stress"].AsBool)
                    {
                        recword += "    <color=red>" + score["Words"][i]["PhoneInfos"][j]["Phone"].Value + "</color> 分数:" +
                               Math.Round(float.Parse(score["Words"][i]["PhoneInfos"][j]["PronAccuracy"].Value), 0) + " " + stress;
                    }
                    else
                    {
                        recword += "    <color=blue>" + score["Words"][i]["PhoneInfos"][j]["Phone"].Value + "</color> 分数:" +
                               Math.Round(float.Parse(score["Words"][i]["PhoneInfos"][j]["PronAccuracy"].Value), 0) + " " + stress;
                    }
                    
                }
                recword += "\n";
            }
            tScoreInfo.text = recword;
            StateRecScore();

            yield break;
        }
    }

    /// <summary>
    /// Multiplies the value by 100, rounds it and adds a percent sign. Example: "0.874" gives
    /// "87%".
    /// </summary>
    string GetFluency(string s)
    {
        return Math.Round(float.Parse(s)*100).ToString() + "%";
    }

    /// <summary>
    /// Rounds the score and colours it by band: 90 and up blue, 60 and up green, 30 and up orange,
    /// anything lower red. Example: "59.6" rounds to 60 and is green.
    /// </summary>
    string GetScore(string s)
    {
        double value = Math.Round(float.Parse(s));

        if (value >= 90)
        {
            return "<color=blue>" + value + "</color>";
        }
        else if (value >= 60)
        {
            return "<color=green>" + value + "</color>";
        }
        else if (value >= 30)
        {
            return "<color=orange>" + value + "</color>";
        }
        return "<color=red>" + value + "</color>";
    }

    /// <summary>
    /// Shows the word with its explanation and the score panel. Scores of 60 or more offer only
    /// acceptance. For scores from 1 to 59, the first attempt (MicTimes 0) offers only a retry and
    /// later attempts only acceptance. A score of 0, which includes a failed scoring reply, always
    /// forces a retry. MicTimes is raised after the choice.
    /// </summary>
    void StateRecScore()
    {
        Global.Log("Func StateRecScore");

        StudyState = STATE_REC_SCORE;
        ShowWord();
        tSec.gameObject.SetActive(false);
        pShow.SetActive(false);
        pRecShow.SetActive(false);
        bBack.gameObject.SetActive(true);
        ShowpMem(true);
        bInfo.gameObject.SetActive(true);
        pExplain.SetActive(false);

        if (MicScore >= 90)
        {
            tRecRemark.text = "你的发音太棒了！";
            bRecScore.gameObject.SetActive(true);
            bRecAgain.gameObject.SetActive(false);
        }
        else if (MicScore >= 60)
        {
            tRecRemark.text = "发音不错！";
            bRecScore.gameObject.SetActive(true);
            bRecAgain.gameObject.SetActive(false);
        }
        else if (MicScore >= 30)
        {
            if (MicTimes == 0)
            {
                tRecRemark.text = "发音较差，重来一遍";
                bRecScore.gameObject.SetActive(false);
                bRecAgain.gameObject.SetActive(true);
            }
            else
            {
                tRecRemark.text = "发音较差，下次好好发挥";
                bRecScore.gameObject.SetActive(true);
                bRecAgain.gameObject.SetActive(false);
            }
        }
        else if (MicScore > 0)
        {
            if (MicTimes == 0)
            {
                tRecRemark.text = "出了什么问题？重来一遍";
                bRecScore.gameObject.SetActive(false);
                bRecAgain.gameObject.SetActive(true);
            }
            else
            {
                tRecRemark.text = "出了什么问题？下次好好发挥";
                bRecScore.gameObject.SetActive(true);
                bRecAgain.gameObject.SetActive(false);
            }
        }
        else if (MicScore == 0)
        {
            tRecRemark.text = "评测出错，重来一遍";
            bRecScore.gameObject.SetActive(false);
            bRecAgain.gameObject.SetActive(true);
        }

        MicTimes++;
        pRecScore.SetActive(true);
        pMain.SetActive(true);
        pBoard.SetActive(false);
        SetIpaExplain();
    }

    /// <summary>
    /// Converts the clip's float samples to 16-bit PCM, wraps them as a raw stream labelled 16 kHz
    /// mono with bitRate bits per sample, and encodes that with LAME using bitRate as the MP3 bit
    /// rate; the MP3 bytes are returned. Every sample of every channel is written in order.
    /// Example: a sample of 0.5 becomes 16383, since the cast drops the fraction of 16383.5.
    /// </summary>
    public byte[] GetByteFromClip(AudioClip clip, int bitRate)
    {
        float[] fSamples = new float[clip.samples*clip.channels];
        clip.GetData(fSamples, 0);
        short[] sSamples = new short[fSamples.Length];
        byte[] resample = new byte[fSamples.Length*2];
        float rescaleFactor = 32767; //to convert float to Int16   
        for (int i = 0; i < fSamples.Length; i++)
        {
            sSamples[i] = (short) (fSamples[i]*rescaleFactor);
            // BitConverter writes in the machine's byte order, two bytes per sample at offset 2
            // times the sample index.
            var byteArr = BitConverter.GetBytes(sSamples[i]);
            byteArr.CopyTo(resample, i*2);
        }

        MemoryStream finalOutputMs = new MemoryStream();
        NAudio.Wave.WaveFormat newFormat = new NAudio.Wave.WaveFormat(16000, bitRate, 1);
        MemoryStream ms = new MemoryStream(resample);
        NAudio.Wave.RawSourceWaveStream rw = new NAudio.Wave.RawSourceWaveStream(ms, newFormat);

        // The using block disposes the writer, which finishes the encoding, before ToArray reads
        // the stream.
        using (LameMP3FileWriter writer = new LameMP3FileWriter(finalOutputMs, rw.WaveFormat, bitRate))
        {
            rw.CopyTo(writer);
        }
        return finalOutputMs.ToArray();
    }

    /// <summary>
    /// Called once per counted second; does nothing when no countdown is running. Reaching 0 during
    /// spelling, guessing or filling fails the word with the timeout command and shows the pass
    /// screen.
    /// </summary>
    void CheckRemain()
    {
        if (RemainMS == 0)
        {
            return;
        }
        RemainMS--;
        tSec.text = RemainMS.ToString();
        if (RemainMS == 0)
        {
            if (StudyState == STATE_SPELL || StudyState == STATE_FILL || StudyState == STATE_GUESS)
            {
                OnClick("o");

                WordSort.SetResult(AppData.CurrentWord.WordId, false);
                StatePass();
            }
            else if (StudyState == STATE_SHOW)
            {
                // With a microphone and the word's clip, the show-state countdown is the recording
                // limit, so reaching zero submits the recording for scoring. Without the clip it is
                // the yes/no countdown that AfterAudio started.
                if (UseMic && WordSource.clip != null)
                {
                    OnRecStopClick();
                }
                else
                {
                    tPass.text = "超时!";
                    StatePass();
                }
            }
        }
    }

    /// <summary>
    /// Confirm button of the pause dialog: resumes ticking and zeroes ValidCountSec so the idle
    /// limit is measured from now.
    /// </summary>
    void GoOnStudy()
    {
        modalPanel.ClosePanel();
        Global.UserStatus.BackTimerStatus = Global.UserStatus.BACK_TIMER_VALID;
        ValidCountSec = 0;
    }

    /// <summary>
    /// Shows the word text, except in the white box where the laid-out characters show it instead,
    /// and up to two example sentences with brackets removed, each as the Chn text, a line break,
    /// then the Eng text. Both sentence texts and speak buttons are cleared first, so a word with
    /// fewer sentences shows nothing left over.
    /// </summary>
    void ShowWord()
    {
        if (Global.User.CurrentBoxId != Global.WHITEBOX)
        {
            tWord.text = AppData.CurrentWord.Word;
            tWord.gameObject.SetActive(true);
            if (AppData.CurrentWord.Word.Length > 12)
                tWord.fontSize = 47;
            else
                tWord.fontSize = 60;

            if (AppData.CurrentWord.Explain.Split('\r').Length >= 5)
                tExplain.fontSize = 17;
            else if (AppData.CurrentWord.Explain.Split('\r').Length >= 4)
                tExplain.fontSize = 25;
            else
            {
                tExplain.fontSize = 32;
            }
        }
        tSen1.text = string.Empty;
        tSen2.text = string.Empty;
        bSpeak1.gameObject.SetActive(false);
        bSpeak2.gameObject.SetActive(false);
        if (AppData.CurrentWord.SenList.Count >= 2)
        {
            tSen2.text = AppData.CurrentWord.SenList[1].Chn.Replace("[", "").Replace("]", "") + "\n" +
                         AppData.CurrentWord.SenList[1].Eng.Replace("[", "").Replace("]", "");
            bSpeak2.gameObject.SetActive(true);
        }
        if (AppData.CurrentWord.SenList.Count >= 1)
        {
            tSen1.text = AppData.CurrentWord.SenList[0].Chn.Replace("[", "").Replace("]", "") + "\n" +
                         AppData.CurrentWord.SenList[0].Eng.Replace("[", "").Replace("]", "");
            bSpeak1.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Places the IPA label and sets it and the explanation. The word width is the sum of WList in
    /// the white box and tWord's preferred width elsewhere; the label's x is 230 plus half that
    /// width. Example: a width of 180 puts it at 320. The UK transcription is preferred over the US
    /// one; with neither the label is blank.
    /// </summary>
    void SetIpaExplain()
    {
        float f = 0;
        if (Global.User.CurrentBoxId == Global.WHITEBOX)
        {
            foreach (float width in WList)
            {
                f += width;
            }
        }
        else
        {
            f = tWord.preferredWidth;
        }
        tIpa.GetComponent<RectTransform>().anchoredPosition = new Vector2(230 + (f/2), 100);
        tIpa.text = String.Empty;
        if (AppData.CurrentWord.Ipauk != String.Empty)
        {
            tIpa.text = "[" + AppData.CurrentWord.Ipauk + "]";
        }
        else if (AppData.CurrentWord.Ipaus != String.Empty)
        {
            tIpa.text = "[" + AppData.CurrentWord.Ipaus + "]";
        }
        tExplain.text = String.Empty;
        tExplain.text += AppData.CurrentWord.Explain;
        tExplain.gameObject.SetActive(true);
    }

    /// <summary>
    /// After "yes": shows the word, sentences, explanation and the right/wrong panel with no
    /// countdown, so the user checks the meaning before confirming.
    /// </summary>
    void StateExplain()
    {
        Global.Log("Func StateExplain");

        StudyState = STATE_EXPLAIN;

        StopCoroutine("AddWordAnima");
        ShowWord();
        tSec.gameObject.SetActive(false);
        pShow.SetActive(false);
        pRecShow.SetActive(false);
        bBack.gameObject.SetActive(true);
        ShowpMem(true);
        bInfo.gameObject.SetActive(true);
        pExplain.SetActive(true);
        pMain.SetActive(true);
        pBoard.SetActive(false);

        SetIpaExplain();
    }

    /// <summary>
    /// Screen shown after an answer that does not lead straight to the next word: the word with its
    /// details and the pass panel, with any countdown and the keyboard hidden; OnPassClick
    /// continues.
    /// </summary>
    void StatePass()
    {
        Global.Log("Func StatePass");

        StudyState = STATE_PASS;
        tSec.gameObject.SetActive(false);
        StopCoroutine("AddWordAnima");
        ShowWord();
        pSpell.SetActive(false);
        pShow.SetActive(false);
        pRecShow.SetActive(false);
        spMic.gameObject.SetActive(false);
        pExplain.SetActive(false);
        pPass.SetActive(true);
        tSpell.gameObject.SetActive(false);
        bBack.gameObject.SetActive(true);
        ShowpMem(true);
        bInfo.gameObject.SetActive(true);
        pMain.SetActive(true);
        pBoard.SetActive(false);

        SetIpaExplain();
    }

    /// <summary>
    /// Yellow-box stage: builds the partial template, plays the word and starts the spelling
    /// countdown of Global.TIME_TO_SPELL, or 50 seconds for words over 7 characters, with the
    /// on-screen keyboard panel shown.
    /// </summary>
    void StateSpell()
    {
        Global.Log("Func StateSpell");

        StudyState = STATE_SPELL;

        StopCoroutine("AddWordAnima");
        SetWord();
        PlaySound(0);
        pSpell.SetActive(true);

        RemainMS = Global.TIME_TO_SPELL;
        if (AppData.CurrentWord.Word.Length > 7)
        {
            RemainMS = 50;
        }

        tSec.text = RemainMS.ToString();
        tSec.gameObject.SetActive(true);
        tExplain.gameObject.SetActive(true);
        tWord.gameObject.SetActive(true);
        pBoard.SetActive(true);
    }

    /// <summary>
    /// Green-box stage: every letter is blank and no audio plays until an answer or timeout; the
    /// countdown is Global.TIME_TO_GUESS, or 50 seconds for words over 7 characters.
    /// </summary>
    void StateGuess()
    {
        Global.Log("Func StateGuess");
        StudyState = STATE_GUESS;

        StopCoroutine("AddWordAnima");
        SetWord();

        pSpell.SetActive(true);

        RemainMS = Global.TIME_TO_GUESS;
        if (AppData.CurrentWord.Word.Length > 7)
        {
            RemainMS = 50;
        }

        tSec.text = RemainMS.ToString();
        tSec.gameObject.SetActive(true);
        tExplain.gameObject.SetActive(true);
        tWord.gameObject.SetActive(true);
        pBoard.SetActive(true);
    }

    /// <summary>
    /// Blue-box stage: SetWord picks a sentence or the bare word, and the "soundword" command plays
    /// the matching audio; the countdown is Global.TIME_TO_FILL, or 50 seconds for words over 7
    /// characters.
    /// </summary>
    void StateFill()
    {
        Global.Log("Func StateFill");
        StudyState = STATE_FILL;

        StopCoroutine("AddWordAnima");
        SetWord();

        OnClick("soundword");

        pSpell.SetActive(true);

        RemainMS = Global.TIME_TO_FILL;
        if (AppData.CurrentWord.Word.Length > 7)
        {
            RemainMS = 50;
        }

        tSec.text = RemainMS.ToString();
        tSec.gameObject.SetActive(true);
        tExplain.gameObject.SetActive(true);
        tWord.gameObject.SetActive(true);
        pBoard.SetActive(true);
    }
    /// <summary>
    /// Answer and blank template of the spelling stages: OnKeyClick compares the filled text with
    /// originContent case-insensitively and restores fillContent after a wrong attempt, and
    /// backspace compares against fillContent.
    /// </summary>
    string originContent = String.Empty;  // add for blank
    string fillContent = String.Empty;  // add for fillContent
    int fillInMode = 1;   // fill mode: 1 word, 2 bracketed blanks, 3 word found in sentence
    /// <summary>
    /// Positions of '[' and ']' in the chosen sentence or, in mode 3, the first and last index of
    /// the found word; entries are paired by their position in the two lists.
    /// </summary>
    List<int> senStartIndex = new List<int>();   // storage index of [
    List<int> senEndIndex = new List<int>(); // storage index of ]


    /// <summary>
    /// Builds the blank template in tWord for the current spelling stage and records originContent
    /// and fillContent. Only characters IsLetter accepts become blanks; spaces and punctuation stay
    /// visible, so the user types letters only.
    /// </summary>
    void SetWord()
    {
        if (StudyState == STATE_SPELL)
        {
            tWord.text = String.Empty;
            tSpell.text = "请正确拼写单词";
            tSpell.gameObject.SetActive(true);
            if (AppData.CurrentWord.Word.Length > 12)
                tWord.fontSize = 47;
            else
                tWord.fontSize = 60;

            // An explanation longer than 28 characters uses the small font.
            if (AppData.CurrentWord.Explain.Length > 28)
                tExplain.fontSize = 17;
            else
            {
                tExplain.fontSize = 32;
            }
            // A one-character word is shown as a single blank.
            if (AppData.CurrentWord.Word.Length == 1)
            {
                tWord.text = "_";
            }
            else
            {
                // In the yellow box a run of letters is blanked from a random start below holepos:
                // 2 blanks for words under 4 characters, 3 for 4 to 7, and 4 for longer words.
                // Example: "apple" has length 5, so 3 blanks and a start from 0 to 2; a start of 1
                // gives "a___e". Non-letters after the start stay visible and use up no blanks.
                if (Global.User.CurrentBoxId == Global.YELLOWBOX)
                {
                    int showpos = 0;
                    int holepos = 0;
                    if (AppData.CurrentWord.Word.Length < 4)
                    {
                        showpos = 2; //留2个
                        holepos = AppData.CurrentWord.Word.Length - 1;
                    }
                    else
                    {
                        if ((AppData.CurrentWord.Word.Length >= 4) && (AppData.CurrentWord.Word.Length < 8))
                        {
                            showpos = 3; //留3个
                            holepos = AppData.CurrentWord.Word.Length - 2;
                        }
                        else
                        {
                            showpos = 4; //留4个
                            holepos = AppData.CurrentWord.Word.Length - 3;
                        }
                    }
                    // Random.Range with integer arguments never returns the upper bound.
                    int rand = UnityEngine.Random.Range(0, holepos);
                    int rest = 0;
                    for (int i = 0; i < AppData.CurrentWord.Word.Length; i++)
                    {
                        if (IsLetter(AppData.CurrentWord.Word[i].ToString()))
                        {
                            if ((i >= rand) && (rest < showpos))
                            {
                                tWord.text = tWord.text + "_";
                                rest++;
                            }
                            else
                            {
                                tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                            }
                        }
                        else
                        {
                            tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                        }
                    }
                }
                else
                {
                    // Other boxes show only the first character, when it is a letter, and blank
                    // every later letter; "apple" becomes "a____".
                    for (int i = 0; i < AppData.CurrentWord.Word.Length; i++)
                    {
                        if (IsLetter(AppData.CurrentWord.Word[i].ToString()))
                        {
                            if (i == 0)
                            {
                                tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                            }
                            else
                            {
                                tWord.text = tWord.text + "_";
                            }
                        }
                        else
                        {
                            tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                        }
                    }
                }
            }
            SetIpaExplain();
            // Resetting the error count per word gives each word three attempts.
            originContent = AppData.CurrentWord.Word;
            fillContent = tWord.text;
            currentIndexOfSen = 0;
            fillErrorTimes = 0;
        }
        else if (StudyState == STATE_GUESS)
        {
            tWord.text = String.Empty;
            tSpell.text = "请正确拼写单词";
            tSpell.gameObject.SetActive(true);
            if (AppData.CurrentWord.Word.Length > 12)
                tWord.fontSize = 47;
            else
                tWord.fontSize = 60;

            if (AppData.CurrentWord.Explain.Length > 28)
                tExplain.fontSize = 17;
            else
            {
                tExplain.fontSize = 32;
            }

            if (AppData.CurrentWord.Word.Length == 1)
            {
                tWord.text = "_";
            }
            else
            {
                // In the guess stage every letter is blank, so "ice-cream" shows "___-_____".
                for (int i = 0; i < AppData.CurrentWord.Word.Length; i++)
                {
                    if (IsLetter(AppData.CurrentWord.Word[i].ToString()))
                    {
                        tWord.text = tWord.text + "_";
                    }
                    else
                    {
                        tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                    }
                }
            }
            SetIpaExplain();
            originContent = AppData.CurrentWord.Word;
            fillContent = tWord.text;
            currentIndexOfSen = 0;
            fillErrorTimes = 0;
        }
        else if (StudyState == STATE_FILL)
        {
            // Mode 1 is the default; it becomes 2 or 3 only when a sentence matches below.
            fillInMode = 1;
            tExplain.text = String.Empty;
            tIpa.text = String.Empty;
            tWord.text = String.Empty;
            tSpell.text = "请正确补全句子里的空白.";
            tSpell.gameObject.SetActive(true);
            fillErrorTimes = 0;
            senStartIndex.Clear();
            senEndIndex.Clear();
            // 解析例句，判断补全模式
            try
            {
                // Sentences are tried in order and the first match wins. A sentence containing '['
                // gives mode 2, with its bracketed parts as blanks; otherwise a sentence
                // containing the word, compared in lower case with brackets removed, gives mode 3
                // with that occurrence blanked.
                for (int i = 0; i < AppData.CurrentWord.SenList.Count; i++)
                {
                    GetIndexOfSen(senStartIndex, AppData.CurrentWord.SenList[i].Eng, '[');
                    GetIndexOfSen(senEndIndex, AppData.CurrentWord.SenList[i].Eng, ']');
                    // 根据[]为匹配模式
                    if (senStartIndex.Count > 0)
                    {
                        selectChn = AppData.CurrentWord.SenList[i].Chn;
                        selectEng = AppData.CurrentWord.SenList[i].Eng;
                        selectEngId = i;
                        fillInMode = 2;
                        break;
                    }
                    // 根据无[]的词组或单词匹配
                    else
                    {
                        string currentEng = AppData.CurrentWord.SenList[i].Eng.ToLower();
                        int index = currentEng.Replace("[", string.Empty).Replace("]", string.Empty).
                            IndexOf(AppData.CurrentWord.Word.ToLower());
                        // 发现包含该词组或单词
                        if (index != -1)
                        {
                            senStartIndex.Add(index);
                            // The end index is inclusive: "run" found at index 3 covers indexes 3
                            // to 5.
                            senEndIndex.Add(index + AppData.CurrentWord.Word.Length - 1);
                            selectChn = AppData.CurrentWord.SenList[i].Chn.Replace("[", string.Empty).Replace("]", string.Empty);
                            selectEng = AppData.CurrentWord.SenList[i].Eng.Replace("[", string.Empty).Replace("]", string.Empty);
                            selectEngId = i;
                            fillInMode = 3;
                            break;
                        }
                    }
                }

                // 出现不匹配的中括号，降为单词模式
                if (CheckSenBracket(selectEng) < 0)
                {
                    fillInMode = 1;
                }

                if (fillInMode == 2)
                {
                    currentIndexOfSen = 0;
                    // 对应可显示数据
                    
                    for (int i = 0; i < senStartIndex.Count; i++)
                    {

                        while (currentIndexOfSen < senStartIndex[i])
                        {
                            tWord.text += selectEng[currentIndexOfSen];
                            currentIndexOfSen++;
                        }
                        // 跳过左括号
                        currentIndexOfSen++;
                        // 对应不可显示数据
                        while (currentIndexOfSen < senEndIndex[i])
                        {
                            if (IsLetter(selectEng[currentIndexOfSen].ToString()))
                                tWord.text += "_";
                            else
                                tWord.text = tWord.text + selectEng[currentIndexOfSen];
                            currentIndexOfSen++;
                        }
                        // 跳过右括号
                        currentIndexOfSen++;
                    }
                    while (currentIndexOfSen < selectEng.Length)
                    {
                        tWord.text += selectEng[currentIndexOfSen];
                        currentIndexOfSen++;
                    }
                    // 处理填空显示部分
                    tExplain.text = selectChn;
                    // Sentences of 120 characters or more use size 17 for both texts, shorter ones
                    // 32.
                    if (tWord.text.Length >= 120)
                    {
                        tWord.fontSize = 17;
                        tExplain.fontSize = 17;
                    }
                    else
                    {
                        tWord.fontSize = 32;
                        tExplain.fontSize = 32;
                    }
                    originContent = selectEng.Replace("[", string.Empty).Replace("]", string.Empty);
                    fillContent = tWord.text;
                    currentIndexOfSen = 0;
                }
                else if (fillInMode == 3)
                {
                    // Mode 3 blanks only the letters of the found occurrence. Example: "run" in
                    // "We run daily." blanks indexes 3 to 5, giving "We ___ daily.".
                    for (int i = 0; i < selectEng.Length; i++)
                    {
                        if (IsLetter(selectEng[i].ToString()))
                        {
                            if (i >= senStartIndex[0] && i <= senEndIndex[0])
                                tWord.text = tWord.text + "_";
                            else
                                tWord.text += selectEng[i];
                        }
                        else
                        {
                            tWord.text = tWord.text + selectEng[i];
                        }
                    }
                    // 处理填空显示部分
                    tExplain.text = selectChn;
                    if (tWord.text.Length >= 120)
                    {
                        tWord.fontSize = 17;
                        tExplain.fontSize = 17;
                    }
                    else
                    {
                        tWord.fontSize = 32;
                        tExplain.fontSize = 32;
                    }
                    originContent = selectEng;
                    fillContent = tWord.text;
                    currentIndexOfSen = 0;
                }
            }
            catch (Exception e)
            {
                // Any exception while reading the sentences drops to mode 1.
                Global.Error("SetWord" + e);
                fillInMode = 1;
            }

            // 正常空白模式
            if (fillInMode == 1)
            {
                // Mode 1 builds the same first-letter template as the non-yellow spell stage and
                // sets selectEngId to -1 so the word audio is played.
                tWord.text = String.Empty;
                if (AppData.CurrentWord.Word.Length > 12)
                    tWord.fontSize = 47;
                else
                    tWord.fontSize = 60;

                if (AppData.CurrentWord.Explain.Length > 28)
                    tExplain.fontSize = 17;
                else
                {
                    tExplain.fontSize = 32;
                }
                if (AppData.CurrentWord.Word.Length == 1)
                {
                    tWord.text = "_";
                }
                else
                {
                    for (int i = 0; i < AppData.CurrentWord.Word.Length; i++)
                    {
                        if (IsLetter(AppData.CurrentWord.Word[i].ToString()))
                        {
                            if (i == 0)
                            {
                                tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                            }
                            else
                            {
                                tWord.text = tWord.text + "_";
                            }
                        }
                        else
                        {
                            tWord.text = tWord.text + AppData.CurrentWord.Word[i];
                        }
                    }
                }
                SetIpaExplain();
                originContent = AppData.CurrentWord.Word;
                fillContent = tWord.text;
                currentIndexOfSen = 0;
                fillErrorTimes = 0;

                selectEngId = -1;
            }
        }
    }

    /// <summary>
    /// fillErrorTimes counts wrong complete attempts at the current word; currentIndexOfSen is a
    /// scratch index shared by SetWord, backspace and OnKeyClick.
    /// </summary>
    int fillErrorTimes;
    int currentIndexOfSen;
    /// <summary>
    /// Accepts character codes 97 to 122 in the spelling stages and writes the letter into the
    /// first blank. The scan counts every blank before filling, so a count of 1 means this letter
    /// filled the last one and the attempt is judged: a match calls SpellRight, a miss restores the
    /// template on the first two errors and on the third shows the word and fails it. Example:
    /// "a___e" needs three keys; after p, p, l the text "apple" is compared.
    /// </summary>
    void OnKeyClick(int ki)
    {
        if (StudyState == STATE_SPELL || StudyState == STATE_GUESS || StudyState == STATE_FILL)
        {
            if (ki > 96 && ki < 123)
            {
                if (keySound)
                {
                    KeyDownAudio.Play();
                }
                int cnt = 0;
                currentIndexOfSen = 0;

                while (currentIndexOfSen < tWord.text.Length)
                {
                    if (tWord.text[currentIndexOfSen] == '_')
                    {
                        cnt++;
                        if (cnt == 1)
                        {
                            tWord.text = tWord.text.Substring(0, currentIndexOfSen) + (char) ki +
                                         tWord.text.Substring(currentIndexOfSen + 1,
                                             tWord.text.Length - currentIndexOfSen - 1);
                        }
                    }
                    currentIndexOfSen++;
                }
                if (cnt == 1)
                {
                    if (tWord.text.ToLower() == originContent.ToLower())
                    {
                        if (StudyState == STATE_GUESS)
                        {
                            PlaySound(0);
                        }
                        tPass.text = "拼写正确";
                        SpellRight();
                    }
                    else
                    {
                        fillErrorTimes++;

                        if (fillErrorTimes == 1)
                        {
                            tWord.text = fillContent;
                            tSpell.text = "错误一次,请正确拼写";
                        }
                        else if (fillErrorTimes == 2)
                        {
                            tWord.text = fillContent;
                            tSpell.text = "错误两次,请正确拼写";
                        }
                        else if (fillErrorTimes == 3)
                        {
                            // On the third error the word itself is shown, in every spelling
                            // stage, and the pass screen follows through SpellWrong.
                            tWord.text = AppData.CurrentWord.Word;
                            if (StudyState == STATE_GUESS)
                            {
                                PlaySound(0);
                            }
                            tPass.text = "三次拼写错误";
                            SpellWrong();
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// While a mnemonic window is open all keys are ignored so typing into it does not spell.
    /// During the letter animation any key skips it. Otherwise at most one command is sent per
    /// frame, checked in this order, with any other typed text sent as "k" plus Input.inputString;
    /// more than one character typed in a frame fails OnClick's length test.
    /// </summary>
    void Update()
    {
        if (ShowMemWin == 1)
        {
            return;
        }
        if (StudyState == STATE_ANIMA)
        {
            if (Input.anyKey)
            {
                OnClick("anykey");
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.UpArrow) == true)
            {
                OnClick("up");
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow) == true)
            {
                OnClick("down");
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow) == true)
            {
                OnClick("right");
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow) == true)
            {
                OnClick("left");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1) == true)
            {
                OnClick("alpha1");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) == true)
            {
                OnClick("alpha2");
            }
            else if (Input.GetKeyDown(KeyCode.Space) == true)
            {
                OnClick("space");
            }
            else if (Input.GetKeyDown(KeyCode.Return) == true)
            {
                OnClick("return");
            }
            else if (Input.GetKeyDown(KeyCode.Backspace) == true)
            {
                OnClick("backspace");
            }
            else if (Input.inputString != String.Empty)
            {
                OnClick("k" + Input.inputString);
            }
        }
    }

    #region Click Button

    /// <summary>
    /// "Yes" is not scored yet; the explain stage shows the meaning and asks for right or wrong.
    /// </summary>
    void OnYesClick()
    {
        OnClick("y");

        StateExplain();
    }

    /// <summary>
    /// "No" is scored as a failure right away and leads to the pass screen with the memorise
    /// message.
    /// </summary>
    void OnNoClick()
    {
        OnClick("n");

        WordSort.SetResult(AppData.CurrentWord.WordId, false);

        tPass.text = "请仔细记忆这个单词";
        StatePass();
    }


    #region memory
    /// <summary>
    /// Plays the raise or lower animation of the mnemonic panel and switches its label between the
    /// choose and hide texts.
    /// </summary>
    void OnMemClick()
    {
        OnClick("mem");

        if (isMemUp == 1)
        {
            aMem.Play("study_pmem_down");
            isMemUp = 0;
            tMem.text = "选择助记法";
        }
        else
        {
            aMem.Play("study_pmem_up");
            isMemUp = 1;
            tMem.text = "隐藏助记法";
        }
    }

    #endregion

    /// <summary>
    /// Plays the raise or lower animation of the on-screen keyboard and switches its label between
    /// the show and hide texts.
    /// </summary>
    void OnBoardClick()
    {
        OnClick("board");

        if (isBoardUp == 1)
        {
            aBoard.Play("study_pboard_down");
            isBoardUp = 0;
            tBoard.text = "虚拟键盘";
        }
        else
        {
            aBoard.Play("study_pboard_up");
            isBoardUp = 1;
            tBoard.text = "隐藏键盘";
        }
    }

    void OnKeySoundClick()
    {
        if (keySound == false)
        {
            keySound = true;
            bKeySound.GetComponentInChildren<Text>().text = "按键音：开";
        }
        else
        {
            keySound = false;
            bKeySound.GetComponentInChildren<Text>().text = "按键音：关";
        }
    }


    /// <summary>
    /// Leaving mid-lesson: StopAllCoroutines stops every coroutine of this component, including the
    /// letter animation, scoring and pending mnemonic requests, before SaveLesson saves without
    /// completing and then ends a finished book or returns to the main scene.
    /// </summary>
    void OnBackClick()
    {
        // show modal for backing
        modalWaitting.Show("正在保存数据，请稍候...");
        StopAllCoroutines();
        StartCoroutine(SaveLesson(0, 1));
    }

    /// <summary>
    /// Does nothing when mnemonics are disabled. A raised panel is put back at its lowered position
    /// directly rather than through the animation, so a new stage starts with it down.
    /// </summary>
    void ShowpMem(bool show)
    {
        if (Global.User.EnableMem == 0)
            return;
        pMemShow.SetActive(show);
        if (show)
        {
            pMem.gameObject.SetActive(true);
            if (isMemUp == 1)
            {
                pMem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 27);
                isMemUp = 0;
                tMem.text = "选择助记法";
            }
        }
        else
        {
            pMem.gameObject.SetActive(false);
            if (isMemUp == 1)
            {
                pMem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 27);
                isMemUp = 0;
                tMem.text = "选择助记法";
            }
        }
    }

    void OnInfoClick()
    {
        OnClick("info");
        pInfo.SetActive(true);
    }

    /// <summary>
    /// Leaves for the main scene once the end-book request has finished and the button is visible
    /// again.
    /// </summary>
    void OnReviewClick()
    {
        pReview.SetActive(false);
        SceneManager.LoadScene("main");
    }

    void OnInfoBackClick()
    {
        OnClick("infoback");
        pInfo.SetActive(false);
    }

    /// <summary>
    /// From the statistics screen: saves the lesson as complete, so SetLessonComplete moves its
    /// box, and then leaves.
    /// </summary>
    void OnEndBackClick()
    {
        // show modal for backing
        modalWaitting.Show("正在保存数据，请稍候...");

        StopAllCoroutines();
        StartCoroutine(SaveLesson(1, 1));
    }

    /// <summary>
    /// Continues in the yellow box that SaveLesson prepared for the same lesson.
    /// </summary>
    void OnContinueClick()
    {
        StatePoint();
    }

    #endregion

    /// <summary>
    /// Starts each word. A mnemonic chosen for the previous word is reported first, then the next
    /// word is fetched, or the end screen shown. In the white box the word is laid out in pWord,
    /// split into segments only when dividing is enabled, a divide entry exists, the word has no
    /// space, the entry differs from the lowercase word and GenDivide succeeds; every other case
    /// uses one object per character.
    /// </summary>
    void StatePoint()
    {
        Global.Log("Func StatePoint");
        MicTimes = 0;
        StudyState = STATE_POINT;
        if (UserClickMemType != 0)
        {
            StartCoroutine(AddMem());
        }

        UserClickMemType = 0;

        int ret = GetNextWord();
        if (ret == 0)
        {
            StateEnd();
        }
        else
        {
            HideAll();

            if (Global.User.CurrentLesson.IsWordFocus(AppData.CurrentWord.WordId))
            {
                bFocus.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("study/focused");
            }
            else
            {
                bFocus.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("study/focus");
            }

            SetMem();

            tExplain.text = String.Empty;

            string word = AppData.CurrentWord.Word;

            UseDivide = 0;
            
            if (Global.User.CurrentBoxId == Global.WHITEBOX)
            {
                if (Global.User.EnableDivide == 0)
                {
                    AddWord(word);
                }
                else
                {
                    AppData.WordIdInfo wordidItem = AppData.FindDivideInWordIdList(word);
                    if (wordidItem != null)
                    {
                        if (wordidItem.Word.IndexOf(" ") != -1)
                        {
                            AddWord(word);
                        }
                        else
                        {
                            if (wordidItem.Divide == word.ToLower())
                            {
                                AddWord(word);
                            }
                            else
                            {
                                if (GenDivide(wordidItem.Divide) == 0)
                                {
                                    UseDivide = 1;
                                    AddWord(word);
                                }
                                else
                                {
                                    AddWord(word);
                                }
                            }
                        }
                    }
                    else
                    {
                        AddWord(word);
                    }
                }
            }

            // Started by name so the state methods can stop it with StopCoroutine("AddWordAnima").
            StartCoroutine("AddWordAnima");
        }
    }

    /// <summary>
    /// Chooses the mnemonic shown for the word: UseMemId 0 uses the default order in SetMemByType,
    /// -1 means the user's own, and any other value selects the type of the mnemonic with that id.
    /// The four type texts then show the first mnemonic of each type, or stay empty.
    /// </summary>
    void SetMem()
    {
        if (Global.User.EnableMem == 0)
            return;

        Global.Log("SetMem  useMemId - " + AppData.CurrentWord.UseMemId);
        if (AppData.CurrentWord.UseMemId == 0)
        {
            SetMemByType(0);
        }
        else if (AppData.CurrentWord.UseMemId == -1)
        {
            SetMemByType(Global.MEM_USER);
            ClickMemButton(Global.MEM_USER);
        }
        else
        {
            foreach (AppData.Mnemonic mem in AppData.CurrentWord.MemList)
            {
                if (mem.Id == AppData.CurrentWord.UseMemId)
                {
                    SetMemByType(mem.MemType);
                    ClickMemButton(mem.MemType);
                }
            }
        }
        AppData.Mnemonic tmpMem;
        tmpMem = GetMemByType(Global.MEM_MORPHEME);
        if (tmpMem != null && tmpMem.Context != String.Empty)
        {
            tMemM.text = tmpMem.Context;
        }
        else
        {
            tMemM.text = String.Empty;
        }
        tmpMem = GetMemByType(Global.MEM_HOMOPHONIC);
        if (tmpMem != null && tmpMem.Context != String.Empty)
        {
            tMemH.text = tmpMem.Context;
        }
        else
        {
            tMemH.text = String.Empty;
        }
        tmpMem = GetMemByType(Global.MEM_CODING);
        if (tmpMem != null && tmpMem.Context != String.Empty)
        {
            tMemC.text = tmpMem.Context;
        }
        else
        {
            tMemC.text = String.Empty;
        }
        tmpMem = GetMemByType(Global.MEM_ANALOGY);
        if (tmpMem != null && tmpMem.Context != String.Empty)
        {
            tMemA.text = tmpMem.Context;
        }
        else
        {
            tMemA.text = String.Empty;
        }
    }

    // show the mnemonic of the given type, or "none" when there is none
    void SetMemByType(int memType)
    {
        // For the four fixed types the first mnemonic of that type becomes the word's UseMemId.
        // MEM_NET shows the mnemonic already selected through UseMemId, and MEM_USER the first one
        // written by this user. Type 0 tries morpheme, analogy, coding and homophonic in that
        // order and also marks the button. A type with nothing found falls through to the "none"
        // texts at the end.
        Global.Log("Mem nums :" + AppData.CurrentWord.MemList.Count);
        if (memType == Global.MEM_MORPHEME)
        {
            AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_MORPHEME);
            if (tmpMem != null)
            {
                AppData.CurrentWord.UseMemId = tmpMem.Id;
                tMemTitle.text = "词素法:";
                tMemTip.text = tmpMem.Context;
                return;
            }
        }
        else if (memType == Global.MEM_HOMOPHONIC)
        {
            AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_HOMOPHONIC);
            if (tmpMem != null)
            {
                AppData.CurrentWord.UseMemId = tmpMem.Id;
                tMemTitle.text = "谐音法:";
                tMemTip.text = tmpMem.Context;
                return;
            }
        }
        else if (memType == Global.MEM_CODING)
        {
            AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_CODING);
            if (tmpMem != null)
            {
                AppData.CurrentWord.UseMemId = tmpMem.Id;
                tMemTitle.text = "联想法:";
                tMemTip.text = tmpMem.Context;
                return;
            }
        }
        else if (memType == Global.MEM_ANALOGY)
        {
            AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_ANALOGY);
            if (tmpMem != null)
            {
                AppData.CurrentWord.UseMemId = tmpMem.Id;
                tMemTitle.text = "类比法:";
                tMemTip.text = tmpMem.Context;
                return;
            }
        }
        else if (memType == Global.MEM_NET)
        {
            if (AppData.CurrentWord.UseMemId != 0)
            {
                foreach (AppData.Mnemonic tmpMem in AppData.CurrentWord.MemList)
                {
                    if (AppData.CurrentWord.UseMemId == tmpMem.Id)
                    {
                        tMemTitle.text = "网友记忆法:";
                        tMemTip.text = tmpMem.Context;
                        return;
                    }
                }
            }
        }
        else if (memType == Global.MEM_USER)
        {
            foreach (AppData.Mnemonic tmpMem in AppData.CurrentWord.MemList)
            {
                if (Global.User.UserId == tmpMem.UserId)
                {
                    tMemTitle.text = "我的记忆法:";
                    tMemTip.text = tmpMem.Context;
                    return;
                }
            }
        }
        else if (memType == 0)
        {
            AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_MORPHEME);
            if (tmpMem != null)
            {
                AppData.CurrentWord.UseMemId = tmpMem.Id;
                tMemTitle.text = "词素法:";
                tMemTip.text = tmpMem.Context;
                ClickMemButton(Global.MEM_MORPHEME);
                return;
            }
            else
            {
                tmpMem = GetMemByType(Global.MEM_ANALOGY);
                if (tmpMem != null)
                {
                    AppData.CurrentWord.UseMemId = tmpMem.Id;
                    tMemTitle.text = "类比法:";
                    tMemTip.text = tmpMem.Context;
                    ClickMemButton(Global.MEM_ANALOGY);
                    return;
                }
                else
                {
                    tmpMem = GetMemByType(Global.MEM_CODING);
                    if (tmpMem != null)
                    {
                        AppData.CurrentWord.UseMemId = tmpMem.Id;
                        tMemTitle.text = "联想法:";
                        tMemTip.text = tmpMem.Context;
                        ClickMemButton(Global.MEM_CODING);
                        return;
                    }
                    else
                    {
                        tmpMem = GetMemByType(Global.MEM_HOMOPHONIC);
                        if (tmpMem != null)
                        {
                            AppData.CurrentWord.UseMemId = tmpMem.Id;
                            tMemTitle.text = "谐音法:";
                            tMemTip.text = tmpMem.Context;
                            ClickMemButton(Global.MEM_HOMOPHONIC);
                            return;
                        }
                    }
                }
            }
        }
        tMemTitle.text = "暂无:";
        tMemTip.text = "暂无";
    }


    /// <summary>
    /// Type whose button is currently marked as selected; the initial 0 matches no case in
    /// NoClickMemButton.
    /// </summary>
    int CurrentMemButtonId = 0;

    /// <summary>
    /// Makes the previously marked button clickable again and disables the new type's button; the
    /// net and user buttons are never disabled here, but they are re-enabled when another type is
    /// chosen.
    /// </summary>
    void ClickMemButton(int memType)
    {
        NoClickMemButton(CurrentMemButtonId);
        CurrentMemButtonId = memType;
        switch (memType)
        {
            case Global.MEM_ANALOGY:
                bMemA.interactable = false;
                break;
            case Global.MEM_CODING:
                bMemC.interactable = false;
                break;
            case Global.MEM_HOMOPHONIC:
                bMemH.interactable = false;
                break;
            case Global.MEM_MORPHEME:
                bMemM.interactable = false;
                break;
            case Global.MEM_NET:
                break;
            case Global.MEM_USER:
                break;
        }
    }

    /// <summary>
    /// The four type buttons work alike: mark the first use, select the first mnemonic of the type,
    /// raise its local use count, keep its id for AddMem, mark the button, show the text and set
    /// UserClickMemType so StatePoint reports the choice. With no mnemonic of the type the "none"
    /// text appears and SelectMemId keeps its earlier value.
    /// </summary>
    void OnMemAClick()
    {
        OnClick("mema");
        Global.Log("OnMemAClick");

        if (Global.FirstMem == 0)
        {
            Global.FirstMem = 1;
        }

        AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_ANALOGY);
        if (tmpMem != null)
        {
            AppData.CurrentWord.UseMemId = tmpMem.Id;
            tmpMem.Used++;
            SelectMemId = tmpMem.Id;
        }
        ClickMemButton(Global.MEM_ANALOGY);
        SetMemByType(Global.MEM_ANALOGY);
        UserClickMemType = Global.MEM_ANALOGY;
    }

    void OnMemCClick()
    {
        OnClick("memc");
        Global.Log("OnMemCClick");

        if (Global.FirstMem == 0)
        {
            Global.FirstMem = 1;
        }

        AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_CODING);
        if (tmpMem != null)
        {
            AppData.CurrentWord.UseMemId = tmpMem.Id;
            tmpMem.Used++;
            SelectMemId = tmpMem.Id;
        }
        ClickMemButton(Global.MEM_CODING);
        SetMemByType(Global.MEM_CODING);
        UserClickMemType = Global.MEM_CODING;
    }

    void OnMemHClick()
    {
        OnClick("memh");
        Global.Log("OnMemHClick");

        if (Global.FirstMem == 0)
        {
            Global.FirstMem = 1;
        }

        AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_HOMOPHONIC);
        if (tmpMem != null)
        {
            AppData.CurrentWord.UseMemId = tmpMem.Id;
            tmpMem.Used++;
            SelectMemId = tmpMem.Id;
        }
        ClickMemButton(Global.MEM_HOMOPHONIC);
        SetMemByType(Global.MEM_HOMOPHONIC);
        UserClickMemType = Global.MEM_HOMOPHONIC;
    }

    void OnMemMClick()
    {
        OnClick("memm");
        Global.Log("OnMemMClick");

        if (Global.FirstMem == 0)
        {
            Global.FirstMem = 1;
        }

        AppData.Mnemonic tmpMem = GetMemByType(Global.MEM_MORPHEME);
        if (tmpMem != null)
        {
            AppData.CurrentWord.UseMemId = tmpMem.Id;
            tmpMem.Used++;
            SelectMemId = tmpMem.Id;
        }
        ClickMemButton(Global.MEM_MORPHEME);
        SetMemByType(Global.MEM_MORPHEME);
        UserClickMemType = Global.MEM_MORPHEME;
    }

    /// <summary>
    /// ShowMemWin is 1 while the net or own mnemonic window is open, which makes Update ignore
    /// keys. SelectMemId is the id AddMem reports, 0 after a report. SelectMemIndexInList indexes
    /// MemNList.
    /// </summary>
    int ShowMemWin;
    int SelectMemId;
    int SelectMemIndexInList;

    /// <summary>
    /// Opens the net mnemonic window and rebuilds its list from scratch: old items are destroyed by
    /// tag, then every net-type mnemonic that is shared or written by this user is added. With none
    /// the use button is disabled; otherwise the first entry is selected.
    /// </summary>
    void OnMemNClick()
    {
        OnClick("memn");

        ShowMemWin = 1;
        pMemShowN.SetActive(true);

        Global.Log("OnMemNClick - " + AppData.CurrentWord.WordId + " - " + AppData.CurrentWord.Word);

        MemNList.Clear();
        GameObject[] items = GameObject.FindGameObjectsWithTag("MemItem");
        Global.Log("OnMemNClick destroy : " + items.Length);
        foreach (GameObject item in items)
        {
            Destroy(item);
        }
        // j counts only the items actually listed, so positions and toggle indexes have no gaps.
        int j = 0;
        for (int i = 0; i < AppData.CurrentWord.MemList.Count; i++)
        {
            if ((AppData.CurrentWord.MemList[i].IsShared) || (AppData.CurrentWord.MemList[i].UserId == Global.User.UserId))
            {
                if (AppData.CurrentWord.MemList[i].MemType == Global.MEM_NET)
                {
                    MemNList.Add(AppData.CurrentWord.MemList[i]);
                    AddItemToMemN(j, AppData.CurrentWord.MemList[i]);
                    j++;
                }
            }
        }
        Global.Log("MemNList.Count" + MemNList.Count);
        if (MemNList.Count == 0)
        {
            bNUse.interactable = false;
        }
        else
        {
            bNUse.interactable = true;
            OnMemItemClick(0);
            SelectMemIndexInList = 0;
        }
    }

    /// <summary>
    /// Creates one list item from the MemItem prefab; its first three Text children are taken as
    /// contributor, adoption count and content, in that order. Items are stacked 90 units apart,
    /// and the first is switched on.
    /// </summary>
    void AddItemToMemN(int index, AppData.Mnemonic mem)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("MemItem"));

        Text[] texts = go.GetComponentsInChildren<Text>();
        texts[0].text = "贡献者: " + mem.UserName;
        texts[1].text = "采纳数: " + mem.Used;
        texts[2].text = mem.Context;

        go.GetComponent<RectTransform>().position = new Vector3(0, index*-90, 0f);
        go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        go.GetComponent<RectTransform>().SetParent(vMem.transform.GetComponent<RectTransform>(), false);
        Toggle toItem = go.GetComponent<Toggle>();

        if (index == 0)
        {
            toItem.isOn = true;
        }
        else
        {
            toItem.isOn = false;
        }

        // isOn is set before the listener is attached, so building the list selects nothing; the
        // listener captures index and reacts only when its toggle turns on, and the toggle group
        // keeps a single item on.
        toItem.onValueChanged.AddListener(isOn => { if (toItem.isOn) OnMemItemClick(index); });
        toItem.group = tgMem;
    }

    /// <summary>
    /// Selecting an item already sets the word's UseMemId, before the use button is pressed.
    /// </summary>
    void OnMemItemClick(int index)
    {
        OnClick("memn");

        AppData.CurrentWord.UseMemId = MemNList[index].Id;
        SelectMemIndexInList = index;
    }

    /// <summary>
    /// Adopts the selected net mnemonic: raises its local count, shows it, closes the window and
    /// keeps its id for AddMem.
    /// </summary>
    void OnNUseClick()
    {
        OnClick("memn");

        MemNList[SelectMemIndexInList].Used++;
        ClickMemButton(Global.MEM_NET);
        if (Global.FirstNetMem == 0)
        {
            Global.FirstNetMem = 1;
        }
        SetMemByType(Global.MEM_NET);
        ShowMemWin = 0;
        pMemShowN.SetActive(false);
        UserClickMemType = Global.MEM_NET;
        SelectMemId = MemNList[SelectMemIndexInList].Id;
    }

    /// <summary>
    /// Closes without adopting; a selection made in the list has already changed UseMemId.
    /// </summary>
    void OnNCloseClick()
    {
        OnClick("memn");
        ShowMemWin = 0;
        pMemShowN.SetActive(false);
    }

    /// <summary>
    /// Opens the editor filled from the user's own mnemonic; if several match, the last one wins.
    /// With none the text is empty and sharing defaults to on.
    /// </summary>
    void OnMemUClick()
    {
        OnClick("memu");

        int flag = 0;
        foreach (AppData.Mnemonic item in AppData.CurrentWord.MemList)
        {
            if (item.UserId == Global.User.UserId)
            {
                if (item.IsShared)
                {
                    toMemU.isOn = true;
                }
                else
                {
                    toMemU.isOn = false;
                }
                iMemU.text = item.Context;
                flag = 1;
            }
        }
        if (flag == 0)
        {
            iMemU.text = String.Empty;
            toMemU.isOn = true;
        }
        ShowMemWin = 1;
        Global.Log("pMemShowU SetActive");
        pMemShowU.SetActive(true);
    }

    /// <summary>
    /// Blank or whitespace-only text is not posted.
    /// </summary>
    void OnUPostClick()
    {
        if (iMemU.text.Trim() == String.Empty)
        {
            return;
        }
        StartCoroutine(PostMem());
    }

    /// <summary>
    /// Shows the user's own mnemonic without posting it; SelectMemId comes from AppData's lookup of
    /// the current user's mnemonic when one exists.
    /// </summary>
    void OnUUseClick()
    {
        OnClick("memu");

        if (iMemU.text.Trim() == String.Empty)
        {
            return;
        }
        ClickMemButton(Global.MEM_USER);
        if (Global.FirstUserMem == 0)
        {
            Global.FirstUserMem = 1;
        }
        SetMemByType(Global.MEM_USER);
        ShowMemWin = 0;
        pMemShowU.SetActive(false);
        UserClickMemType = Global.MEM_NET;
        AppData.Mnemonic tmpMem = AppData.FindMemPostByCurrentUser();
        if (tmpMem != null)
        {
            SelectMemId = tmpMem.Id;
        }
    }

    /// <summary>
    /// Creates the user's mnemonic locally when none exists, or updates the existing one. An
    /// unchanged text and share flag only raise the local count with no request; otherwise it is
    /// posted with URL-escaped word and text and a 0/1 share flag. A network error closes the
    /// editor; success stores the returned log_id as the mnemonic's id; an error reply leaves the
    /// id unchanged.
    /// </summary>
    IEnumerator PostMem()
    {
        AppData.Mnemonic tmpMem = AppData.FindMemPostByCurrentUser();
        int needPost = 0;
        if (tmpMem == null) //New
        {
            tmpMem = new AppData.Mnemonic();
            tmpMem.Word = AppData.CurrentWord.Word;
            tmpMem.Context = iMemU.text;
            tmpMem.IsShared = toMemU.isOn;
            tmpMem.UserId = Global.User.UserId;
            tmpMem.Used = 1;
            tmpMem.OldUsed = 1;
            tmpMem.MemType = Global.MEM_NET;
            tmpMem.UserName = Global.User.UserName;
            tmpMem.NickName = Global.User.NickName;
            AppData.CurrentWord.MemList.Add(tmpMem);
            needPost = 1;
        }
        else
        {
            if ((iMemU.text == tmpMem.Context) && (toMemU.isOn == tmpMem.IsShared))
            {
                tmpMem.Used++;
            }
            else
            {
                tmpMem.Context = iMemU.text;
                tmpMem.IsShared = toMemU.isOn;
                tmpMem.Used++;
                needPost = 1;
            }
        }
        if (needPost == 1)
        {
            int shared = 0;
            if (tmpMem.IsShared)
            {
                shared = 1;
            }
            string url = Global.Server + "wordmem.php";
            SimpleJSON.JSONStr jsonStr = new SimpleJSON.JSONStr();
            jsonStr.Add("act", "post");
            jsonStr.Add("id", Global.User.UserId.ToString());
            jsonStr.Add("pwd", Global.User.PassWord);
            jsonStr.Add("word", WWW.EscapeURL(tmpMem.Word));
            jsonStr.Add("context", WWW.EscapeURL(tmpMem.Context));
            jsonStr.Add("is_shared", shared.ToString());

            Global.Log("PostMem :" + url);
            WWW www = AppData.POST(url, jsonStr);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                ShowMemWin = 0;
                pMemShowU.SetActive(false);
                yield break;
            }

            Global.Log("PostMem return: " + www.text.Trim());
            if (www.text.Trim() != string.Empty && www.text != null)
            {
                SimpleJSON.JSONNode PostMemJson = SimpleJSON.JSON.Parse(www.text.Trim());
                int error = PostMemJson["error"].AsInt;

                if (error == 0)
                {
                    tmpMem.Id = PostMemJson["log_id"].AsInt;
                }
                else
                {
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Closes the own-mnemonic editor without changing the word's mnemonic.
    /// </summary>
    void OnUCloseClick()
    {
        OnClick("memu");
        ShowMemWin = 0;
        pMemShowU.SetActive(false);
    }

    /// <summary>
    /// Makes the given type's button clickable again; 0 or an unknown type does nothing.
    /// </summary>
    void NoClickMemButton(int memType)
    {
        switch (memType)
        {
            case Global.MEM_ANALOGY:
                bMemA.interactable = true;
                break;
            case Global.MEM_CODING:
                bMemC.interactable = true;
                break;
            case Global.MEM_HOMOPHONIC:
                bMemH.interactable = true;
                break;
            case Global.MEM_MORPHEME:
                bMemM.interactable = true;
                break;
            case Global.MEM_NET:
                bMemN.interactable = true;
                break;
            case Global.MEM_USER:
                bMemU.interactable = true;
                break;
        }
    }

    /// <summary>
    /// First mnemonic of the type in list order, or null when the word has none.
    /// </summary>
    AppData.Mnemonic GetMemByType(int memType)
    {
        foreach (AppData.Mnemonic tmpMem in AppData.CurrentWord.MemList)
        {
            if (tmpMem.MemType == memType)
            {
                return tmpMem;
            }
        }
        return null;
    }

/********************Divide**************/

    int GenDivide(string divide)
    {
        // Parses a divide string into DivideList and returns 0, or -1 on any exception, which
        // makes StatePoint fall back to the per-character layout.
        try
        {
            Global.Warn("GenDivide : " + divide);
            // '+' is treated as '-'. Text inside square brackets becomes a raised segment, text
            // outside a flat one. Example: "[re]mem-ber" gives "re" raised and "mem-ber" flat.
            divide = divide.Replace("+", "-");
            DivideList.Clear();
            string tmpDivide = String.Empty;
            int isUp = 0;
            for (int i = 0; i < divide.Length; i++)
            {
                if (divide[i].ToString() == "[")
                {
                    if (tmpDivide == String.Empty)
                    {
                        isUp = 1;
                    }
                    else
                    {
                        DivideInfo di = new DivideInfo();
                        di.Divide = tmpDivide;
                        di.IsUp = isUp;
                        DivideList.Add(di);
                        tmpDivide = String.Empty;
                        isUp = 1;
                    }
                }
                else if (divide[i].ToString() == "]")
                {
                    DivideInfo di = new DivideInfo();
                    di.Divide = tmpDivide;
                    di.IsUp = isUp;
                    DivideList.Add(di);
                    tmpDivide = String.Empty;
                    isUp = 0;
                }
                else
                {
                    tmpDivide += divide[i];
                }
            }
            if (tmpDivide != String.Empty)
            {
                DivideInfo di = new DivideInfo();
                di.Divide = tmpDivide;
                di.IsUp = isUp;
                DivideList.Add(di);
            }
            foreach (DivideInfo di in DivideList)
            {
                // Each segment may hold no slash or exactly 3; other counts throw. With 3, the
                // parts are prefix, letters under the IPA, the IPA text and suffix; the IPA covers
                // indexes from the prefix length to prefix length plus covered length minus one,
                // counted without commas. Example: "ab/cd/xy/ef" gives IPA "xy" over indexes 2 to
                // 3 and text "abcdef".
                int slash = Regex.Matches(di.Divide, "/").Count;
                String cleanDivide = di.Divide;
                if (slash == 0)
                {
                }
                else if (slash == 3)
                {
                    string clean = di.Divide.Replace(",", String.Empty);
                    string[] parts = clean.Split('/');
                    di.Ipa = parts[2];
                    di.IpaStart = parts[0].Length;
                    di.IpaEnd = parts[0].Length + parts[1].Length - 1;
                }
                else
                {
                    throw new Exception("Slash num error!");
                }
                if (slash == 3)
                {
                    string[] parts = di.Divide.Split('/');
                    cleanDivide = parts[0] + parts[1] + parts[3];
                }
                // Commas mark lines under characters. Position counts non-comma characters, so a
                // comma refers to the character before it: one comma adds that index to
                // SingleLine, two add it to DoubleLine, and a comma at the very end adds it to
                // SingleLine. Example: "ab,c,,d" gives SingleLine 1, DoubleLine 2 and text "abcd".
                int position = -1;
                for (int i = 0; i < cleanDivide.Length; i++)
                {
                    if (cleanDivide[i] != ',')
                    {
                        position++;
                    }
                    else if (i + 1 < cleanDivide.Length)
                    {
                        if (cleanDivide[i + 1] == ',')
                        {
                            Global.Log("Add doubleline " + position);
                            di.DoubleLine.Add(position);
                            i++;
                        }
                        else
                        {
                            Global.Log("Add SingleLine " + position);
                            di.SingleLine.Add(position);
                        }
                    }
                    else
                    {
                        Global.Log("Add doubleline " + position);
                        di.SingleLine.Add(position);
                    }
                }
                // The stored text has no commas, so its indexes line up with the line and IPA
                // positions.
                di.Divide = cleanDivide.Replace(",", String.Empty);
            }
            string l = DivideList.Count + ": ";
            foreach (DivideInfo di in DivideList)
            {
                l += di.Divide;
                l += " - " + di.IsUp + ";";
            }
            Global.Warn(l);
            return 0;
        }
        catch (Exception e)
        {
            Global.Error("GenDivide Error" + e);
            return -1;
        }
    }

    /// <summary>
    /// Rebuilds the static word display in pWord and fills WList. pWord is switched on while
    /// searching because FindGameObjectsWithTag only finds active objects, so the old character
    /// objects under it can be found and destroyed. Then one object per character, or per segment
    /// when UseDivide is 1, is created, with spaces taking BLANK_WIDTH. Exceptions are logged.
    /// </summary>
    void AddWord(string word)
    {
        try
        {
            WList.Clear();
            List<GameObject> ObjectList = new List<GameObject>();
            pWord.SetActive(true);
            GameObject[] items = GameObject.FindGameObjectsWithTag("Char");
            Global.Log("Char items before destroy:" + items.Length);

            foreach (GameObject item in items)
            {
                Destroy(item);
            }

            pWord.SetActive(false);
            float totalWidth = 0;

            if (UseDivide == 0)
            {
                for (int i = 0; i < word.Length; i++)
                {
                    DivideInfo div = new DivideInfo();
                    div.Divide = word[i].ToString();
                    div.IsUp = 0;
                    ObjectList.Add(AddCharacter(i, "Word" + i, div));
                    float w1 = BLANK_WIDTH;
                    if (word[i].ToString() != " ")
                    {
                        w1 = ObjectList[i].GetComponent<RectTransform>().sizeDelta.x;
                    }
                    totalWidth += w1;
                    WList.Add(w1);
                }
            }
            else if (UseDivide == 1)
            {
                for (int i = 0; i < DivideList.Count; i++)
                {
                    ObjectList.Add(AddCharacter(i, "Word" + i, DivideList[i]));
                    float w1 = 0;
                    w1 += ObjectList[i].GetComponent<RectTransform>().sizeDelta.x;
                    totalWidth += w1;
                    WList.Add(w1);
                }
            }
            Global.Log("word.Length:" + word.Length);
            Global.Log("w:" + totalWidth);
            // Pieces are centred as a row: the start is minus half the total width and each piece
            // is centred half its width past the previous one's right edge. Example: widths 20, 30
            // and 50 give centres -40, -15 and 25. Raised segments sit 60 units higher.
            float pos = -(totalWidth/2);
            for (int i = 0; i < ObjectList.Count; i++)
            {
                if (word[i].ToString() == " ")
                {
                    pos += BLANK_WIDTH;
                }
                else
                {
                    pos += WList[i]/2;
                    if (UseDivide == 0)
                    {
                        ObjectList[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(pos, 0, 0);
                    }
                    else
                    {
                        if (DivideList[i].IsUp == 0)
                        {
                            ObjectList[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(pos, 0, 0);
                        }
                        else
                        {
                            ObjectList[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(pos, 60, 0);
                        }
                    }
                    ObjectList[i].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    ObjectList[i].GetComponent<RectTransform>().sizeDelta = new Vector2(WList[i], 100);
                    ObjectList[i].GetComponent<RectTransform>().SetParent(pWord.transform.GetComponent<RectTransform>(),
                        false);
                    pos += WList[i]/2;
                }
            }
        }
        catch (Exception e)
        {
            Global.Error(e);
        }
    }

    /// <summary>
    /// Builds one piece from the Char prefab with a Text per character, the style chosen by whether
    /// the character lies in the IPA range and carries a single or double line; each gets its
    /// preferred width plus 2, laid left to right. The IPA label, wrapped in slashes, starts at the
    /// x of the first covered character and sits BLANK_WIDTH higher. The container's width is the
    /// summed width.
    /// </summary>
    GameObject AddCharacter(int index, string name, DivideInfo di)
    {
        GameObject CObject = Instantiate(Resources.Load<GameObject>("Char"));
        CObject.name = name;
        float pos = 0;
        float pos2 = 0;

        for (int i = 0; i < di.Divide.Length; i++)
        {
            int isSingleLine = 0;
            int isDoubleLine = 0;
            Text charText = null;
            foreach (int j in di.SingleLine)
            {
                if (j == i)
                {
                    isSingleLine = 1;
                }
            }
            foreach (int j in di.DoubleLine)
            {
                if (j == i)
                {
                    isDoubleLine = 1;
                }
            }
            if (i >= di.IpaStart && i <= di.IpaEnd)
            {
                if (isSingleLine == 1)
                {
                    charText = Instantiate(Resources.Load<Text>("StudyIpaCharSingleLine"));
                }
                else if (isDoubleLine == 1)
                {
                    charText = Instantiate(Resources.Load<Text>("StudyIpaCharDoubleLine"));
                }
                else
                {
                    charText = Instantiate(Resources.Load<Text>("StudyIpaChar"));
                }
            }
            else if (isSingleLine == 1)
            {
                charText = Instantiate(Resources.Load<Text>("StudyCharSingleLine"));
            }
            else if (isDoubleLine == 1)
            {
                charText = Instantiate(Resources.Load<Text>("StudyCharDoubleLine"));
            }
            else
            {
                charText = Instantiate(Resources.Load<Text>("StudyChar"));
            }

            charText.text = di.Divide[i].ToString();
            float w = charText.preferredWidth + 2;
            charText.GetComponent<RectTransform>().sizeDelta = new Vector2(w, 100);
            charText.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos, 0);
            charText.GetComponent<RectTransform>().SetParent(CObject.transform.GetComponent<RectTransform>(), false);
            if (i == di.IpaStart)
            {
                pos2 = pos;
            }
            pos += w;
        }

        if (di.Ipa != String.Empty)
        {
            Text ipa = Instantiate(Resources.Load<Text>("StudyIpa"));

            ipa.text = "/" + di.Ipa + "/";
            float w = ipa.preferredWidth + 2;
            ipa.GetComponent<RectTransform>().sizeDelta = new Vector2(w, 100);
            ipa.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos2, BLANK_WIDTH);
            ipa.GetComponent<RectTransform>().SetParent(CObject.transform.GetComponent<RectTransform>(), false);
        }
        CObject.GetComponent<RectTransform>().sizeDelta = new Vector2(pos, 0);

        return CObject;
    }

/********************Divide****Over**********/
    void PlaySound(int sid)
    {
        // All three sources are stopped first so at most one plays; 0 plays the word, 1 and 2 the
        // sentences, and any other value, such as -1, only stops.
        Sound.Stop(WordSource);
        Sound.Stop(Sen1Source);
        Sound.Stop(Sen2Source);
        if (sid == 0)
        {
            Sound.Play(WordSource);
        }
        else if (sid == 1)
        {
            Sound.Play(Sen1Source);
        }
        else if (sid == 2)
        {
            Sound.Play(Sen2Source);
        }
    }

    /// <summary>
    /// Intro for each word: shows the point panel for 1.1 s, assigns the word and sentence clips,
    /// then routes by box: yellow to spell, green to guess, blue to fill, and white to the show
    /// stage unless animation is enabled and the word is divided. Otherwise, with pieces in WList,
    /// it places one animated piece every 0.6 s and ends in the show stage.
    /// </summary>
    IEnumerator AddWordAnima()
    {
        string word = AppData.CurrentWord.Word;

        pPoint.SetActive(true);

        yield return new WaitForSeconds(1.1f);
        pPoint.SetActive(false);

        // Clips are assigned here, after the point panel, so every later stage plays the current
        // word's audio.
        WordSource.clip = AppData.CurrentWord.WordAudio;
        if (AppData.CurrentWord.SenList.Count > 0)
        {
            Sen1Source.clip = AppData.CurrentWord.SenList[0].SenAudio;
        }
        if (AppData.CurrentWord.SenList.Count > 1)
        {
            Sen2Source.clip = AppData.CurrentWord.SenList[1].SenAudio;
        }

        if (Global.User.CurrentBoxId == Global.WHITEBOX)
        {
            if (Global.User.EnableAnima == 0)
            {
                StateShow();
                yield break;
            }
            else
            {
                if (UseDivide == 0)
                {
                    StateShow();
                    yield break;
                }
            }
        }
        else
        {
            if (Global.User.CurrentBoxId == Global.YELLOWBOX)
            {
                StateSpell();
                yield break;
            }
            else if (Global.User.CurrentBoxId == Global.GREENBOX)
            {
                StateGuess();
                yield break;
            }
            else if (Global.User.CurrentBoxId == Global.BLUEBOX)
            {
                StateFill();
                yield break;
            }
        }

        if (WList.Count == 0)
        {
            yield break;
        }
        pAnima.SetActive(true);
        // STATE_ANIMA makes Update treat any key as a request to skip to the show stage.
        StudyState = STATE_ANIMA;

        // Pieces from the previous word are removed by tag before new ones are placed.
        GameObject[] items = GameObject.FindGameObjectsWithTag("CAnima");
        Global.Log("CAnima items before destroy:" + items.Length);
        foreach (GameObject item in items)
        {
            Destroy(item);
        }

        float pos = 0;
        foreach (float width in WList)
        {
            pos += width;
        }
        pos = -(pos/2);

        if (UseDivide == 0)
        {
            for (int i = 0; i < word.Length; i++)
            {
                if (word[i].ToString() == " ")
                {
                    pos += BLANK_WIDTH;
                }
                else
                {
                    pos += WList[i]/2;
                    DivideInfo div = new DivideInfo();
                    div.Divide = word[i].ToString();
                    div.IsUp = 0;
                    AddCharacterAnima(i, "Anima" + i, div, pos, WList[i]);
                    try
                    {
                        // In letter mode each letter is also spoken; a load or play failure is
                        // logged and the animation goes on.
                        Sound.LoadChar(CharacterSource, word[i].ToString().ToLower());
                        Sound.Play(CharacterSource);
                    }
                    catch (Exception e)
                    {
                        Global.Error("AddWordAnima Audio " + e);
                    }
                    pos += WList[i]/2;
                    yield return new WaitForSeconds(0.6f);
                }
            }
        }
        else if (UseDivide == 1)
        {
            // Segment mode places the segments without any sound.
            for (int i = 0; i < DivideList.Count; i++)
            {
                pos += WList[i]/2;
                AddCharacterAnima(i, "Anima" + i, DivideList[i], pos, WList[i]);
                pos += WList[i]/2;
                yield return new WaitForSeconds(0.6f);
            }
        }
        pAnima.SetActive(false);
        StateShow();
    }

    /// <summary>
    /// Like AddCharacter, but places the piece itself at pos (60 higher when raised), draws no IPA
    /// label, widens it by 5 and parents it to pAnima.
    /// </summary>
    GameObject AddCharacterAnima(int index, string name, DivideInfo di, float pos, float width)
    {
        GameObject CObject = null;

        if (di.IsUp == 0)
        {
            CObject = Instantiate(Resources.Load<GameObject>("CAnima"));
            CObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(pos, 0, 0);
        }
        else if (di.IsUp == 1)
        {
            CObject = Instantiate(Resources.Load<GameObject>("CAnimaUp"));
            CObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(pos, 60, 0);
        }
        CObject.name = name;
        float pos1 = 0;

        for (int i = 0; i < di.Divide.Length; i++)
        {
            int isSingleLine = 0;
            int isDoubleLine = 0;
            Text charText = null;
            foreach (int j in di.SingleLine)
            {
                if (j == i)
                {
                    isSingleLine = 1;
                }
            }
            foreach (int j in di.DoubleLine)
            {
                if (j == i)
                {
                    isDoubleLine = 1;
                }
            }
            //Ipa
            if (i >= di.IpaStart && i <= di.IpaEnd)
            {
                if (isSingleLine == 1)
                {
                    charText = Instantiate(Resources.Load<Text>("StudyIpaCharSingleLine"));
                }
                else if (isDoubleLine == 1)
                {
                    charText = Instantiate(Resources.Load<Text>("StudyIpaCharDoubleLine"));
                }
                else
                {
                    charText = Instantiate(Resources.Load<Text>("StudyIpaChar"));
                }
            }
            else if (isSingleLine == 1)
            {
                charText = Instantiate(Resources.Load<Text>("StudyCharSingleLine"));
            }
            else if (isDoubleLine == 1)
            {
                charText = Instantiate(Resources.Load<Text>("StudyCharDoubleLine"));
            }
            else
            {
                charText = Instantiate(Resources.Load<Text>("StudyChar"));
            }
            charText.text = di.Divide[i].ToString();
            float w = charText.preferredWidth + 2;
            charText.GetComponent<RectTransform>().sizeDelta = new Vector2(w, 100);
            charText.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos1, 0);
            charText.GetComponent<RectTransform>().SetParent(CObject.transform.GetComponent<RectTransform>(), false);
            pos1 += w;
        }

        CObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        CObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width + 5, 100);
        CObject.GetComponent<RectTransform>().SetParent(pAnima.transform.GetComponent<RectTransform>(), false);
        return CObject;
    }

    /// <summary>
    /// Returns 0 when brackets alternate open and close without nesting, -1 for an open bracket
    /// inside another, -2 for a close with none open, and -3 when one stays open. Examples: "a [b]
    /// [c]" gives 0, "a [b [c]]" gives -1, "a]" gives -2.
    /// </summary>
    int CheckSenBracket(string sen)
    {
        int count = 0;
        for (int index = 0; index < sen.Length; index++)
        {
            char temp = sen[index];
            if (temp == '[')
            {
                if (count == 0)
                    count = 1;
                else
                {
                    return -1;
                }
            }
            if (temp == ']')
            {
                if (count == 1)
                    count = 0;
                else
                {
                    return -2;
                }
            }
        }
        if (count == 1)
        {
            return -3;
        }
        return 0;
    }

    /// <summary>
    /// True only when the whole string is ASCII letters; callers pass single characters, so
    /// accented letters, digits and marks stay visible in the templates.
    /// </summary>
    bool IsLetter(string input)
    {
        string pattern = @"^[A-Za-z]+$";
        Regex regex = new Regex(pattern);
        return regex.IsMatch(input);
    }

    /// <summary>
    /// Appends every index of the bracket character; the list is not cleared here, so SetWord
    /// clears both lists before the sentence loop.
    /// </summary>
    void GetIndexOfSen(List<int> indexes, string strSen, char bracket)
    {
        for (int i = 0; i < strSen.Length; i++)
        {
            if (strSen[i] == bracket)
            {
                indexes.Add(i);
            }
        }
    }
}
