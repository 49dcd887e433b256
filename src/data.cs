/*
 * Shows today's study report. A coroutine fills Global.UserData once, then sets the texts, streak
 * stars and focus pie from it. While DownLoad is 0, it uploads the day's totals, posts a get
 * request to data.php and copies the reply's fields and lists into Global.UserData, then sets
 * DownLoad to 1. Later visits skip the network and use the stored values. A failed download closes
 * the waiting panel and ends the coroutine before any text is set. The buttons switch to the main,
 * overall and apple scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ChartAndGraph;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using SimpleJSON;
using System.Web;

public class data : MonoBehaviour
{
    public Text tSchoolName;
    public Text tUserName;
    public Text tLearnWord;
    public Text tSpeed;
    public Text tTotalTime;
    public Text tStudyTime;
    public Text tValidTime;
    public Text tExamTime;
    public Text tFocus;
    public Text tDate;
    public Text tMon;
    public PieChart Pie;
    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;
    public GameObject Star4;
    public GameObject Star5;
    public Button bBack;
    public Button bTotal;
    public Button bApple;
    private ModalWaitting modalWaitting;
    // Use this for initialization
    void Start()
    {
        modalWaitting = ModalWaitting.Instance();
        // The panel is shown before the coroutine starts. LoadUserData closes it on an error,
        // after the download, or at once when the data are already stored.
        modalWaitting.Show(string.Empty);
        bBack.onClick.AddListener(OnBackClick);
        bTotal.onClick.AddListener(OnTotalClick);
        bApple.onClick.AddListener(OnAppleClick);
        // Started by name, so this string must match the coroutine method's name exactly.
        StartCoroutine("LoadUserData");
    }
    IEnumerator LoadUserData()
    {

        // DownLoad acts as a cache flag: 0 means Global.UserData has not been filled yet, and it
        // turns 1 only after every field and list below has been read.
        if (Global.UserData.DownLoad == 0)
        {
            #region 保存今日学习单词数据 保持跟服务器同步
            // The upload is awaited here, so the get request below starts only after it has
            // finished.
            WWW www = Global.SaveUserTotalStatistic();
            yield return www;
            //保存学习进度
            // A failed save is only logged; the report still loads whatever the server has.
            if (!string.IsNullOrEmpty(www.error)) {
                Global.Log(www.error);
            }
            else {
                JSONNode SaveJson = JSON.Parse(www.text.Trim());
                if (SaveJson["error"].AsInt != 0) {
                    Global.Log("SaveUserTotalStatistic error - " + www.text.Trim());
                }
            }
            #endregion


            #region 从服务器上获取今日学习统计
            JSONStr postJson = new JSONStr();
            postJson.Add("act", "get");
            postJson.Add("id", Global.User.UserId.ToString());
            postJson.Add("pwd", Global.User.PassWord);
            string url = Global.Server + "data.php";
            Global.Log("Load Today UserData:" + url);
            www = AppData.POST(url, postJson);
            yield return www;

            // From here on, each failure closes the panel and ends the coroutine before the texts
            // are set. DownLoad stays 0, so the next visit tries again.
            if (!string.IsNullOrEmpty(www.error)) {
                modalWaitting.ClosePanel();
                yield break;
            }


            Global.Log("Load Today UserData return : " + www.text.Trim());
            if (www.text.Trim() == string.Empty || www.text == null) {
                modalWaitting.ClosePanel();
                yield break;
            }
            JSONNode DataJson = JSON.Parse(www.text.Trim());

            int error = DataJson["error"].AsInt;
            if (error != 0) {
                modalWaitting.ClosePanel();
                yield break;
            }

            // Only the log line is guarded: an exception while turning the node into a string is
            // reported, and parsing carries on.
            try {
                Global.Log("DataJson : " + (string)DataJson);
            }
            catch (Exception e) {
                Global.Error("Load Today UserData exception:" + e);
            }

            // The fields below copy the reply one to one into the shared Global.UserData, which
            // data_apple also reads.
            Global.UserData.UserName = DataJson["username"].Value;
            Global.UserData.RealName = DataJson["realname"].Value;
            Global.UserData.SchoolId = DataJson["school_id"].AsInt;
            Global.UserData.SchoolName = DataJson["school_name"].Value;
            Global.UserData.ClassId = DataJson["class_id"].AsInt;
            Global.UserData.Assistant = DataJson["assistant"].Value;

            Global.UserData.IsToday = DataJson["istoday"].AsInt;
            Global.UserData.Date = DataJson["date"].Value;
            Global.UserData.TodayCompleteWord = DataJson["today_complete_word"].AsInt;
            Global.UserData.TodayLearnWord = DataJson["today_learn_word"].AsInt;
            Global.UserData.TodayValidSec = DataJson["today_valid_sec"].AsInt;
            Global.UserData.TodayExamSec = DataJson["today_exam_sec"].AsInt;
            Global.UserData.TodayStudySec = DataJson["today_study_sec"].AsInt;
            Global.UserData.TodayWord = DataJson["today_word"].AsInt;
            Global.UserData.TodayLesson = DataJson["today_lesson"].AsInt;


            Global.UserData.ContinuousLoginDays = DataJson["continuous_logindays"].AsInt;
            Global.UserData.LoginPoint = DataJson["login_point"].AsInt;

            Global.UserData.ScoreAssist = DataJson["score_assist"].AsInt;
            Global.UserData.ScoreMem = DataJson["score_mem"].AsInt;


            Global.UserData.WordNum = DataJson["word_num"].AsInt;
            Global.UserData.StudyingWord = DataJson["studying_word"].AsInt;
            Global.UserData.CompleteWord = DataJson["complete_word"].AsInt;

            Global.UserData.LessonNum = DataJson["lesson_num"].AsInt;
            Global.UserData.StudyingLesson = DataJson["studying_lesson"].AsInt;
            Global.UserData.CompleteLesson = DataJson["complete_lesson"].AsInt;

            Global.UserData.PerWord = DataJson["per_word"].AsInt;
            Global.UserData.PerLesson = DataJson["per_lesson"].AsInt;

            Global.UserData.LevelWord = DataJson["level_word"].Value;
            Global.UserData.CommentWord = DataJson["comment_word"].Value;

            Global.UserData.LevelFocus = DataJson["level_focus"].AsInt;
            Global.UserData.CommentFocus = DataJson["comment_focus"].Value;

            Global.UserData.RankSpeed = DataJson["rank_speed"].AsInt;
            Global.UserData.CommentSpeed = DataJson["comment_speed"].Value;

            Global.UserData.LevelEffortTotal = DataJson["level_effort_total"].AsInt;
            Global.UserData.CommentEffortTotal = DataJson["comment_effort_total"].Value;

            Global.UserData.LevelEffort = DataJson["level_effort"].AsInt;
            Global.UserData.CommentEffort = DataJson["comment_effort"].Value;

            Global.UserData.LevelStudy = DataJson["level_study"].AsInt;
            Global.UserData.CommentStudy = DataJson["comment_study"].Value;

            Global.UserData.LevelTired = DataJson["level_tired"].AsInt;
            Global.UserData.CommentTired = DataJson["comment_tired"].Value;

            Global.UserData.LevelMemory = DataJson["level_memory"].AsInt;
            Global.UserData.CommentMemory = DataJson["comment_memory"].Value;

            Global.UserData.LevelBase = DataJson["level_base"].AsInt;
            Global.UserData.CommentBase = DataJson["comment_base"].Value;

            Global.UserData.ShowMemory = DataJson["showMemory"].AsInt;
            Global.UserData.ShowBase = DataJson["showBase"].AsInt;

            Global.UserData.Comment = DataJson["comment"].Value;
            Global.UserData.Motto = DataJson["motto"].Value;
            Global.UserData.DayTitle = DataJson["day_title"].Value;

            // dayutime is taken as seconds since the Unix epoch. The epoch DateTime has
            // unspecified kind, which ToLocalTime treats as UTC; a value of 86400 thus lands one
            // day past the epoch before the shift to local time.
            Global.UserData.StudyDate = new DateTime(1970, 1, 1).AddSeconds(DataJson["dayutime"].AsDouble).ToLocalTime();

            //时间、考试答题记录 
            for (int i = 0; i < DataJson["exam_list"].Count; i++) {
                Global.ExamItem exam = new Global.ExamItem();
                exam.BookName = DataJson["exam_list"][i]["book_name"].Value;
                exam.LessonName = DataJson["exam_list"][i]["lesson_name"].Value;
                exam.ExamTime = DataJson["exam_list"][i]["exam_time"].Value;
                exam.Score = DataJson["exam_list"][i]["score"].AsInt;
                exam.Time = DataJson["exam_list"][i]["time"].Value;
                Global.UserData.ExamList.Add(exam);
            }
            //完成的课程
            for (int i = 0; i < DataJson["lesson_list"].Count; i++) {
                Global.LessonItem lesson = new Global.LessonItem();
                lesson.BookName = DataJson["lesson_list"][i]["book_name"].Value;
                lesson.LessonName = DataJson["lesson_list"][i]["lesson_name"].Value;
                lesson.WordNum = DataJson["lesson_list"][i]["word_num"].AsInt;
                lesson.Box = DataJson["lesson_list"][i]["box"].Value;
                lesson.Status = DataJson["lesson_list"][i]["status"].Value;
                Global.UserData.LessonList.Add(lesson);
            }
            //近期难点词汇
            for (int i = 0; i < DataJson["hard_word"].Count; i++) {
                Global.WordItem word = new Global.WordItem();
                word.Word = DataJson["hard_word"][i]["word"].Value;
                word.IpaUk = DataJson["hard_word"][i]["ipauk"].Value;
                word.IpaUs = DataJson["hard_word"][i]["ipaus"].Value;
                word.Interpret = DataJson["hard_word"][i]["interpret"].Value;
                word.Eng1 = DataJson["hard_word"][i]["eng1"].Value;
                word.Chn1 = DataJson["hard_word"][i]["chn1"].Value;
                word.Eng2 = DataJson["hard_word"][i]["eng2"].Value;
                word.Chn2 = DataJson["hard_word"][i]["chn2"].Value;
                word.TodayWrong = DataJson["hard_word"][i]["today_wrong"].AsInt;
                word.WrongTimes = DataJson["hard_word"][i]["wrong_times"].AsInt;
                Global.UserData.HardWord.Add(word);
            }
            //每天学习记录
            for (int i = 0; i < DataJson["user_record"].Count; i++) {
                Global.UserRecord record = new Global.UserRecord();
                record.RecordDate = DataJson["user_record"][i]["record_date"].Value;
                record.CompleteWord = DataJson["user_record"][i]["complete_word"].AsInt;
                record.ValidSec = DataJson["user_record"][i]["valid_sec"].AsInt;
                record.ExamSec = DataJson["user_record"][i]["exam_sec"].AsInt;
                record.LearnWord = DataJson["user_record"][i]["learn_word"].AsInt;
                record.StudySec = DataJson["user_record"][i]["study_sec"].AsInt;
                record.ClickTimes = DataJson["user_record"][i]["click_times"].AsInt;
                record.Base = DataJson["user_record"][i]["base"].AsInt;
                record.BaseRank = DataJson["user_record"][i]["base_rank"].AsInt;
                record.Memory = DataJson["user_record"][i]["memory"].AsInt;
                record.MemoryRank = DataJson["user_record"][i]["memory_rank"].AsInt;
                record.AllCount = DataJson["user_record"][i]["all_count"].AsInt;
                record.AllCompleteWord = DataJson["user_record"][i]["all_complete_word"].AsInt;
                record.AllLearnWord = DataJson["user_record"][i]["all_learn_word"].AsInt;
                record.AllValidSec = DataJson["user_record"][i]["all_valid_sec"].AsInt;
                record.AllExamSec = DataJson["user_record"][i]["all_exam_sec"].AsInt;
                record.AllStudySec = DataJson["user_record"][i]["all_study_sec"].AsInt;
                record.AllFocus = DataJson["user_record"][i]["all_focus"].AsInt;
                record.AllMemory = DataJson["user_record"][i]["all_memory"].AsInt;
                record.AllBase = DataJson["user_record"][i]["all_base"].AsInt;
                Global.UserData.UserRecordList.Add(record);
            }
            // Set only after all lists are filled, so a coroutine that ends early leaves the flag
            // at 0.
            Global.UserData.DownLoad = 1;
            modalWaitting.ClosePanel();
            #endregion
        }
        else {
            // Stored data path: there is no request, so the panel closes at once and the display
            // below reads the saved values.
            modalWaitting.ClosePanel();
        }

        tUserName.text = Global.UserData.UserName + " 同学";
        tSchoolName.text = Global.UserData.SchoolName + "学习报告";

        // Stars light from the middle outward. One day shows Star3, 2 adds Star4, 3 adds Star2, 4
        // adds Star1, and 5 or more shows all five; 0 or less hides them all.
        if (Global.UserData.ContinuousLoginDays <= 0) {
            Star1.SetActive(false);
            Star2.SetActive(false);
            Star3.SetActive(false);
            Star4.SetActive(false);
            Star5.SetActive(false);
        }
        else if (Global.UserData.ContinuousLoginDays == 1) {
            Star1.SetActive(false);
            Star2.SetActive(false);
            Star3.SetActive(true);
            Star4.SetActive(false);
            Star5.SetActive(false);
        }
        else if (Global.UserData.ContinuousLoginDays == 2) {
            Star1.SetActive(false);
            Star2.SetActive(false);
            Star3.SetActive(true);
            Star4.SetActive(true);
            Star5.SetActive(false);
        }
        else if (Global.UserData.ContinuousLoginDays == 3) {
            Star1.SetActive(false);
            Star2.SetActive(true);
            Star3.SetActive(true);
            Star4.SetActive(true);
            Star5.SetActive(false);
        }
        else if (Global.UserData.ContinuousLoginDays == 4) {
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(true);
            Star4.SetActive(true);
            Star5.SetActive(false);
        }
        else if (Global.UserData.ContinuousLoginDays >= 5) {
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(true);
            Star4.SetActive(true);
            Star5.SetActive(true);
        }
        // The month is shown as a capitalised English abbreviation, March giving "MAR", with the
        // day number beside it. Fixing en-GB keeps the text independent of the device's language.
        tMon.text = Global.UserData.StudyDate.ToString("MMM", CultureInfo.CreateSpecificCulture("en-GB")).ToUpper();
        tDate.text = Global.UserData.StudyDate.Day.ToString();
        tLearnWord.text = Global.UserData.TodayLearnWord.ToString();
        // Speed is words per hour of valid time: 30 words in 1800 valid seconds give 30 / 1800 *
        // 3600 = 60. Zero valid time is caught first, because float division by zero would print
        // Infinity or NaN.
        if (Global.UserData.TodayValidSec == 0) {
            tSpeed.text = "0";
        }
        else {
            tSpeed.text = System.Math.Round(Global.UserData.TodayLearnWord / (float)Global.UserData.TodayValidSec * 60 * 60, 1).ToString();
        }

        // Times arrive in seconds and are shown in minutes to one decimal, 125 s giving 2.1. Study
        // time counts exam and valid seconds together.
        tTotalTime.text = System.Math.Round(Global.UserData.TodayStudySec / 60f, 1).ToString();
        tStudyTime.text = System.Math.Round((Global.UserData.TodayExamSec + Global.UserData.TodayValidSec) / 60f, 1).ToString();
        tValidTime.text = System.Math.Round(Global.UserData.TodayValidSec / 60f, 1).ToString();
        tExamTime.text = System.Math.Round(Global.UserData.TodayExamSec / 60f, 1).ToString();
        int iFocus = 12;
        // Focus is the share of total study time that was valid or exam time. With no study time
        // the text reads 0%, and only Category 1 is set, to 100. Otherwise, for example, 300 exam
        // and 900 valid seconds out of 1500 give 80%, with Category 1 at 20 and Category 2 at 80.
        if (Global.UserData.TodayStudySec == 0) {

            tFocus.text = "0%";
            Pie.DataSource.SetValue("Category 1", 100);
        }
        else {
            iFocus = (int)System.Math.Round((Global.UserData.TodayExamSec + Global.UserData.TodayValidSec) / (float)Global.UserData.TodayStudySec * 100, 0);

            tFocus.text = iFocus.ToString() + "%";
            Pie.DataSource.SetValue("Category 1", 100 - iFocus);
            Pie.DataSource.SetValue("Category 2", iFocus);
        }

    }
    /// <summary>
    /// The buttons only change scenes. Global.UserData keeps its values and DownLoad stays 1, so
    /// coming back redraws without downloading.
    /// </summary>
    void OnBackClick()
    {
        Application.LoadLevel("main");
    }
    void OnTotalClick()
    {
        Application.LoadLevel("data_total");
    }
    void OnAppleClick()
    {
        Application.LoadLevel("data_apple");
    }
}
