// Stands in for the word server's study pages: userstudy.php (lesson records), userstatistic.php (day figures), data.php (study report) and wordmem.php (memory aids).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WordServer
{
    public class UserState
    {
        public int Id;
        public string UserName;
        public string RealName;
        public string NickName;
        public string School;
        public string PasswordMd5;
        public readonly List<LessonRecord> Records = new List<LessonRecord>();
        public readonly SortedDictionary<DateTime, DayRecord> Days = new SortedDictionary<DateTime, DayRecord>();
        public readonly HashSet<DateTime> LoginDays = new HashSet<DateTime>();
    }

    public class LessonRecord
    {
        public int BookId;
        public int LessonId;
        public int BoxId;
        public int StudyLoop;
        public DateTime StudyTime;
        public int LessonTimer;
        public string CompleteWord = string.Empty;
        public string WordArray = string.Empty;
        public string WordMem = string.Empty;
        public string WordStatus = string.Empty;
        public string BookName = string.Empty;
        public string LessonName = string.Empty;
        public int WordNum;
        public long Seq;

        // word_status "id,right,wrong,mem;..." as (id, right, wrong, mem) entries.
        public List<int[]> StatusEntries()
        {
            List<int[]> list = new List<int[]>();
            foreach (string item in WordStatus.Split(';')) {
                string[] f = item.Split(',');
                int[] e = new int[4];
                bool ok = f.Length >= 4;
                for (int i = 0; ok && i < 4; i++) {
                    ok = int.TryParse(f[i], out e[i]);
                }
                if (ok) {
                    list.Add(e);
                }
            }
            return list;
        }
    }

    public class DayRecord
    {
        // The client sends its running figures of the day; a save with any figure lower than the
        // last one comes from a new run, so the last run's figures are kept in Base.
        public readonly Dictionary<string, long> Base = new Dictionary<string, long>();
        public readonly Dictionary<string, long> Last = new Dictionary<string, long>();
        // Totals up to and including this day, set by save_total.
        public readonly Dictionary<string, long> All = new Dictionary<string, long>();

        public long Get(string key)
        {
            long b, l;
            Base.TryGetValue(key, out b);
            Last.TryGetValue(key, out l);
            return b + l;
        }
    }

    public class Aid
    {
        public int Id;
        public int UserId;
        public string Word;
        public string Context;
        public int IsShared;
        public int Used;
    }

    public partial class Server
    {
        private static readonly string[] DayFields = {
            "convert_word", "control_word", "learn_word", "show_word", "wrong_word", "complete_word",
            "study_sec", "valid_sec", "exam_sec", "white_valid_sec", "yellow_valid_sec", "green_valid_sec", "blue_valid_sec",
            "click_times", "right_click", "wrong_click", "yes_click", "no_click", "pass_click", "cantspell_click"
        };
        private static readonly string[] TotalFields = { "complete_word", "learn_word", "valid_sec", "exam_sec", "study_sec" };
        private static readonly string[] CommentFields = {
            "level_word", "comment_word", "comment_focus", "comment_speed", "comment_effort_total", "comment_effort",
            "comment_study", "comment_tired", "comment_memory", "comment_base", "comment", "motto", "day_title"
        };
        private static readonly string[] LevelFields = {
            "level_focus", "rank_speed", "level_effort_total", "level_effort", "level_study", "level_tired", "level_memory", "level_base", "showMemory", "showBase"
        };

        private readonly List<Aid> aids = new List<Aid>();
        private int nextMemId;
        private long nextSeq = 1;

        // userstudy.php act load: the user's records of the book, in the order they were saved.
        private object LoadRecords(UserState user, Dictionary<string, string> req)
        {
            int book = IntField(req, "book");
            if (!lexicon.Books.ContainsKey(book)) {
                return null;
            }
            List<object> list = new List<object>();
            foreach (LessonRecord r in user.Records.Where(x => x.BookId == book).OrderBy(x => x.Seq)) {
                list.Add(new Dictionary<string, object> {
                    { "book_id", r.BookId },
                    { "lesson_id", r.LessonId },
                    { "box_id", r.BoxId },
                    { "study_loop", r.StudyLoop },
                    { "study_time", r.StudyTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) },
                    { "lesson_timer", r.LessonTimer },
                    { "complete_word", r.CompleteWord },
                    { "word_array", r.WordArray },
                    { "word_mem", r.WordMem },
                    { "word_status", r.WordStatus }
                });
            }
            return new Dictionary<string, object> { { "error", 0 }, { "lesson_list", list } };
        }

        // userstudy.php act save: stores or replaces the record of (user, book, lesson).
        private object SaveRecord(UserState user, Dictionary<string, string> req)
        {
            int book, lesson;
            if (!int.TryParse(Field(req, "book_id"), out book) || !int.TryParse(Field(req, "lesson_id"), out lesson) || !lexicon.Books.ContainsKey(book)) {
                return null;
            }
            LessonRecord r = FindRecord(user, book, lesson);
            if (r == null) {
                r = new LessonRecord { BookId = book, LessonId = lesson };
                user.Records.Add(r);
            }
            r.BoxId = IntField(req, "box_id");
            r.StudyLoop = IntField(req, "study_loop");
            r.LessonTimer = IntField(req, "lesson_timer");
            r.CompleteWord = Field(req, "complete_word");
            r.WordArray = Field(req, "word_array");
            r.WordMem = Field(req, "word_mem");
            r.WordStatus = Field(req, "word_status");
            r.BookName = Field(req, "book_name");
            r.LessonName = Field(req, "lesson_name");
            r.WordNum = IntField(req, "word_num");
            r.StudyTime = Now();
            r.Seq = nextSeq++;
            return Error(0);
        }

        // userstudy.php act end: lesson 0 of the book, made of the words answered wrong in its
        // lessons. An existing lesson 0 keeps its progress and gains the newly wrong words.
        private object EndBook(UserState user, Dictionary<string, string> req)
        {
            int book = IntField(req, "book");
            if (!lexicon.Books.ContainsKey(book)) {
                return null;
            }
            LessonRecord end = FindRecord(user, book, 0);
            if (end == null) {
                end = new LessonRecord { BookId = book, LessonId = 0, BoxId = 2, StudyLoop = 0, BookName = lexicon.Books[book].BookName, LessonName = lexicon.Books[book].BookName + "难点单词汇总" };
                user.Records.Add(end);
            }
            List<int[]> entries = end.StatusEntries();
            foreach (LessonRecord r in user.Records.Where(x => x.BookId == book && x.LessonId != 0).OrderBy(x => x.LessonId)) {
                foreach (int[] e in r.StatusEntries()) {
                    if (e[2] > 0 && !entries.Any(x => x[0] == e[0])) {
                        entries.Add(new int[] { e[0], 0, 0, 0 });
                    }
                }
            }
            end.WordStatus = string.Concat(entries.Select(e => e[0] + "," + e[1] + "," + e[2] + "," + e[3] + ";"));
            end.WordNum = entries.Count;
            end.StudyTime = Now();
            end.Seq = nextSeq++;
            return new Dictionary<string, object> {
                { "error", 0 },
                { "book_id", end.BookId },
                { "lesson_id", 0 },
                { "box_id", end.BoxId },
                { "study_loop", end.StudyLoop },
                { "lesson_name", end.LessonName },
                { "word_status", end.WordStatus }
            };
        }

        private static LessonRecord FindRecord(UserState user, int book, int lesson)
        {
            return user.Records.FirstOrDefault(x => x.BookId == book && x.LessonId == lesson);
        }

        // userstatistic.php act save: the day's figures, today's or (oldday) the day before's.
        private object SaveDay(UserState user, Dictionary<string, string> req)
        {
            string day = Field(req, "day");
            if (day != "today" && day != "oldday") {
                return null;
            }
            DateTime date = day == "today" ? Now().Date : Now().Date.AddDays(-1);
            DayRecord rec;
            if (!user.Days.TryGetValue(date, out rec)) {
                rec = new DayRecord();
                user.Days[date] = rec;
            }
            Dictionary<string, long> figures = new Dictionary<string, long>();
            bool newRun = false;
            foreach (string key in DayFields) {
                long v, last;
                long.TryParse(Field(req, key), out v);
                figures[key] = v;
                if (rec.Last.TryGetValue(key, out last) && v < last) {
                    newRun = true;
                }
            }
            foreach (string key in DayFields) {
                long last;
                if (newRun && rec.Last.TryGetValue(key, out last)) {
                    long b;
                    rec.Base.TryGetValue(key, out b);
                    rec.Base[key] = b + last;
                }
                rec.Last[key] = figures[key];
            }
            return Error(0);
        }

        // userstatistic.php act save_total: running totals over the saved days.
        private object SaveTotal(UserState user)
        {
            Dictionary<string, long> sum = TotalFields.ToDictionary(k => k, k => 0L);
            long count = 0;
            foreach (DayRecord rec in user.Days.Values) {
                count++;
                foreach (string key in TotalFields) {
                    sum[key] += rec.Get(key);
                }
                rec.All.Clear();
                rec.All["count"] = count;
                foreach (string key in TotalFields) {
                    rec.All[key] = sum[key];
                }
                rec.All["focus"] = sum["study_sec"] == 0 ? 0 : (long)Math.Round((sum["valid_sec"] + sum["exam_sec"]) * 100.0 / sum["study_sec"]);
            }
            return Error(0);
        }

        // data.php act get: the report, computed from what was saved.
        private object GetData(UserState user)
        {
            DateTime today = Now().Date;
            DayRecord todayRec;
            user.Days.TryGetValue(today, out todayRec);
            todayRec = todayRec ?? new DayRecord();

            HashSet<int> studying = new HashSet<int>();
            HashSet<int> complete = new HashSet<int>();
            HashSet<int> todayWords = new HashSet<int>();
            Dictionary<int, int> wrong = new Dictionary<int, int>();
            Dictionary<int, int> todayWrong = new Dictionary<int, int>();
            int completeLessons = 0, todayLessons = 0;
            List<object> lessonList = new List<object>();
            foreach (LessonRecord r in user.Records.OrderBy(x => x.Seq)) {
                bool isToday = r.StudyTime.Date == today;
                bool done = r.CompleteWord == "all";
                List<int[]> entries = r.StatusEntries();
                foreach (int[] e in entries) {
                    studying.Add(e[0]);
                    if (done) {
                        complete.Add(e[0]);
                    }
                    if (isToday) {
                        todayWords.Add(e[0]);
                    }
                    if (e[2] > 0) {
                        wrong[e[0]] = (wrong.ContainsKey(e[0]) ? wrong[e[0]] : 0) + e[2];
                        if (isToday) {
                            todayWrong[e[0]] = (todayWrong.ContainsKey(e[0]) ? todayWrong[e[0]] : 0) + e[2];
                        }
                    }
                }
                if (!done) {
                    foreach (string s in r.CompleteWord.Split(',')) {
                        int id;
                        if (int.TryParse(s, out id) && id != 0) {
                            complete.Add(id);
                        }
                    }
                }
                if (done) {
                    completeLessons++;
                }
                if (isToday) {
                    todayLessons++;
                }
                Lexicon.Book book;
                Lexicon.Lesson lesson = lexicon.FindLesson(r.BookId, r.LessonId);
                lessonList.Add(new Dictionary<string, object> {
                    { "book_name", r.BookName != string.Empty ? r.BookName : lexicon.Books.TryGetValue(r.BookId, out book) ? book.BookName : string.Empty },
                    { "lesson_name", r.LessonName != string.Empty ? r.LessonName : lesson != null ? lesson.LessonName : string.Empty },
                    { "word_num", r.WordNum != 0 ? r.WordNum : entries.Count },
                    { "box", r.BoxId.ToString() },
                    { "status", done ? "已完成" : "学习中" }
                });
            }

            List<object> hardWords = new List<object>();
            foreach (KeyValuePair<int, int> w in wrong.OrderByDescending(x => x.Value)) {
                Lexicon.Word word;
                if (!lexicon.Words.TryGetValue(w.Key, out word)) {
                    continue;
                }
                hardWords.Add(new Dictionary<string, object> {
                    { "word", word.Text },
                    { "ipauk", word.IpaUk },
                    { "ipaus", word.IpaUs },
                    { "interpret", word.Explain },
                    { "eng1", word.Sentences.Count > 0 ? word.Sentences[0].Eng : string.Empty },
                    { "chn1", word.Sentences.Count > 0 ? word.Sentences[0].Chn : string.Empty },
                    { "eng2", word.Sentences.Count > 1 ? word.Sentences[1].Eng : string.Empty },
                    { "chn2", word.Sentences.Count > 1 ? word.Sentences[1].Chn : string.Empty },
                    { "today_wrong", todayWrong.ContainsKey(w.Key) ? todayWrong[w.Key] : 0 },
                    { "wrong_times", w.Value }
                });
            }

            List<object> userRecord = new List<object>();
            foreach (KeyValuePair<DateTime, DayRecord> d in user.Days) {
                Dictionary<string, object> rec = new Dictionary<string, object> {
                    { "record_date", d.Key.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) },
                    { "complete_word", d.Value.Get("complete_word") },
                    { "valid_sec", d.Value.Get("valid_sec") },
                    { "exam_sec", d.Value.Get("exam_sec") },
                    { "learn_word", d.Value.Get("learn_word") },
                    { "study_sec", d.Value.Get("study_sec") },
                    { "click_times", d.Value.Get("click_times") },
                    { "base", 0 }, { "base_rank", 0 }, { "memory", 0 }, { "memory_rank", 0 }
                };
                foreach (string key in new[] { "count", "complete_word", "learn_word", "valid_sec", "exam_sec", "study_sec", "focus" }) {
                    long v;
                    d.Value.All.TryGetValue(key, out v);
                    rec["all_" + key] = v;
                }
                rec["all_memory"] = 0;
                rec["all_base"] = 0;
                userRecord.Add(rec);
            }

            // Days with a login, a day record or a lesson save; today counts as a login.
            HashSet<DateTime> active = new HashSet<DateTime>(user.LoginDays);
            active.UnionWith(user.Days.Keys);
            active.UnionWith(user.Records.Select(r => r.StudyTime.Date));
            active.Add(today);
            int continuous = 0;
            while (active.Contains(today.AddDays(-continuous))) {
                continuous++;
            }

            Dictionary<string, object> data = new Dictionary<string, object> {
                { "error", 0 },
                { "username", user.UserName },
                { "realname", user.RealName },
                { "school_id", 0 },
                { "school_name", user.School },
                { "class_id", 0 },
                { "assistant", string.Empty },
                { "istoday", 1 },
                { "date", today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) },
                // Unix seconds of today's local midnight: the client adds them to 1970-01-01 UTC and
                // turns the result to local time.
                { "dayutime", new DateTimeOffset(DateTime.SpecifyKind(today, DateTimeKind.Local)).ToUnixTimeSeconds() },
                { "today_complete_word", todayRec.Get("complete_word") },
                { "today_learn_word", todayRec.Get("learn_word") },
                { "today_valid_sec", todayRec.Get("valid_sec") },
                { "today_exam_sec", todayRec.Get("exam_sec") },
                { "today_study_sec", todayRec.Get("study_sec") },
                { "today_word", todayWords.Count },
                { "today_lesson", todayLessons },
                { "continuous_logindays", continuous },
                { "login_point", active.Count },
                { "score_assist", 0 },
                { "score_mem", aids.Count(a => a.UserId == user.Id) },
                { "word_num", studying.Count },
                { "studying_word", studying.Count },
                { "complete_word", complete.Count },
                { "lesson_num", user.Records.Count },
                { "studying_lesson", user.Records.Count },
                { "complete_lesson", completeLessons },
                { "per_word", studying.Count == 0 ? 0 : (int)Math.Round(complete.Count * 100.0 / studying.Count) },
                { "per_lesson", user.Records.Count == 0 ? 0 : (int)Math.Round(completeLessons * 100.0 / user.Records.Count) }
            };
            foreach (string key in CommentFields) {
                data[key] = string.Empty;
            }
            foreach (string key in LevelFields) {
                data[key] = 0;
            }
            data["exam_list"] = new List<object>();
            data["lesson_list"] = lessonList;
            data["hard_word"] = hardWords;
            data["user_record"] = userRecord;
            return data;
        }

        // wordmem.php act post: stores the user's aid for the word (replacing an earlier one) under a new log id.
        private object PostMem(UserState user, Dictionary<string, string> req)
        {
            string word = Unescape(Field(req, "word"));
            if (word == string.Empty) {
                return null;
            }
            aids.RemoveAll(a => a.UserId == user.Id && string.Equals(a.Word, word, StringComparison.OrdinalIgnoreCase));
            Aid aid = new Aid {
                Id = nextMemId++,
                UserId = user.Id,
                Word = word,
                Context = Unescape(Field(req, "context")),
                IsShared = IntField(req, "is_shared"),
                Used = 1
            };
            aids.Add(aid);
            return new Dictionary<string, object> { { "error", 0 }, { "log_id", aid.Id } };
        }

        // wordmem.php act add: counts one use of an aid, the lexicon's or a posted one.
        private object AddMem(Dictionary<string, string> req)
        {
            int memId = IntField(req, "mem_id");
            int used;
            if (lexicon.MemUsed.TryGetValue(memId, out used)) {
                lexicon.MemUsed[memId] = ++used;
                return new Dictionary<string, object> { { "error", 0 }, { "used", used } };
            }
            Aid aid = aids.FirstOrDefault(a => a.Id == memId);
            if (aid == null) {
                return null;
            }
            aid.Used++;
            return new Dictionary<string, object> { { "error", 0 }, { "used", aid.Used } };
        }
    }
}
