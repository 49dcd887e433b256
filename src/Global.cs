/// <summary>
/// Holds the app's shared constants and its static, process-wide state: the signed-in user's
/// profile, settings and study counters, assistant timers, server analysis results and ranking
/// lists. Server replies come in as strings to the parsing helpers, which read them with SimpleJSON
/// and write the results into AppData's lesson tables and the User lists, returning 0 on success
/// and a negative code on failure. The save helpers do the reverse: they read User and the current
/// lesson, build a SimpleJSON.JSONStr and return whatever AppData.POST gives for it. The lesson
/// save and load use the same text formats for complete_word, word_array, word_mem and word_status,
/// so a lesson saved here can be read back by LoadBookRecord. Logging goes through Log, Warn and
/// Error, which print only in debug mode.
/// </summary>
public class Global
{
	public const int TIME_SCALE = 20;

	// 用户词汇分类
	public const int INITBOX = 0;
	public const int ALLBOX = 1;
	/// <summary>
	/// Box ids rise from INITBOX 0 to PURPLEBOX 6; GetStudyDays returns 0 for every id up to
	/// YELLOWBOX and gives GREENBOX, BLUEBOX and PURPLEBOX growing day offsets, so the numeric
	/// order matters.
	/// </summary>
	public const int WHITEBOX = 2;
	public const int YELLOWBOX = 3;
	public const int GREENBOX = 4;
	public const int BLUEBOX = 5;
	public const int PURPLEBOX = 6;

	public static int FirstWhite = 0;
	public static int FirstYellow = 0;
	public static int FirstGreen = 0;
	public static int FirstBlue = 0;
	public static int FirstPurple = 0;
	public static int FirstNetMem = 0;
	public static int FirstUserMem = 0;
	public static int FirstMem = 0;
	
	public static int FirstChangeAssistant = 0;

	/// <summary>
	/// Default for User.CurrentBookId, paired with LEXICON_FREE as the default
	/// User.CurrentLexiconId.
	/// </summary>
	public const int FREE_BOOK_ID = 30001;

	// 词库类型
	public const int LEXICON_FREE = 3;
	/// <summary>
	/// The ids are not in declaration order; each equals the index of its name in LEXICON_LIST,
	/// e.g. LEXICON_FREE = 3 gives LEXICON_LIST[3] "free" and LEXICON_CET6 = 6 gives "cet6", while
	/// index 0 "null" has no lexicon, so a new id needs its name at the matching position.
	/// </summary>
	public const int LEXICON_PRIMARY = 5;
	public const int LEXICON_JUNIOR = 1;
	public const int LEXICON_SENIOR = 2;
	public const int LEXICON_CET4 = 4;
	public const int LEXICON_CET6 = 6;
	public const int LEXICON_POST = 7;
	public const int LEXICON_IELTS = 8;
	public const int LEXICON_TOEFL = 9;

	// 客户端平台
	public const string PLATFORM_WIN = "win";
	public const string PLATFORM_ANDROID = "android";
	public const string PLATFORM_IPHONE = "iphone";
	public const string PLATFORM_IPAD = "ipad";
	public const string PLATFORM_EDITOR = "editor";

	/// <summary>
	/// Numeric client codes that sit beside the PLATFORM_* strings; ClientType starts at 0, which
	/// matches none of them until it is set.
	/// </summary>
	public const int CLIENT_TYPE_WIN = 1;
	public const int CLIENT_TYPE_ANDROID = 2;
	public const int CLIENT_TYPE_IPHONE = 3;
	public const int CLIENT_TYPE_IPAD = 4;
	public const int CLIENT_TYPE_EDITOR = 99;

	public const string ASSISTANT_WANZI = "AssistantWanzi";
	public const string ASSISTANT_FUZI = "AssistantFuzi";
	public const string ASSISTANT_LILY = "AssistantLily";
	public const string ASSISTANT_BOBO = "AssistantBobo";



	/// <summary>
	/// Engine ids run from 0 to 20 without gaps so they can index ENGINE_LIST directly.
	/// </summary>
	public const int ENGINE_NORMAL = 0;
	public const int ENGINE_ONE_1 = 1;
	public const int ENGINE_ONE_2 = 2;
	public const int ENGINE_ONE_3 = 3;
	public const int ENGINE_ONE_4 = 4;
	public const int ENGINE_ONE_5 = 5;
	public const int ENGINE_TWO_1 = 6;
	public const int ENGINE_TWO_2 = 7;
	public const int ENGINE_TWO_3 = 8;
	public const int ENGINE_TWO_4 = 9;
	public const int ENGINE_TWO_5 = 10;
	public const int ENGINE_THREE_1 = 11;
	public const int ENGINE_THREE_2 = 12;
	public const int ENGINE_THREE_3 = 13;
	public const int ENGINE_THREE_4 = 14;
	public const int ENGINE_THREE_5 = 15;
	public const int ENGINE_FOUR_1 = 16;
	public const int ENGINE_FOUR_2 = 17;
	public const int ENGINE_FOUR_3 = 18;
	public const int ENGINE_FOUR_4 = 19;
	public const int ENGINE_FOUR_5 = 20;

	/// <summary>
	/// Indexed by the ENGINE_* ids: 21 entries for ids 0 to 20, so ENGINE_NORMAL = 0 reads
	/// "NORMAL"; adding an engine id means adding a name at the same position here.
	/// </summary>
	public static string [] ENGINE_LIST = {"NORMAL","A01","B03","C04","D05","EV06","F12","GT6","HU05","I98","JK8","LM","MK800","N21","OE9","PIK3","Q18","R12","SK2","TO6","U911"};
	// 记忆工具分类
	public const int MEM_HOMOPHONIC = 1;
	public const int MEM_CODING = 2;
	public const int MEM_MORPHEME = 3;
	public const int MEM_ANALOGY = 4;
	public const int MEM_NET = 5;
	public const int MEM_USER = 6;


	// 课本类型
	public const int BOOKTYPE_FOLLOW = 0;
	/// <summary>
	/// GetStudyDays branches on these two values; a lesson whose BookType is neither gets 0 from
	/// it.
	/// </summary>
	public const int BOOKTYPE_QUICK = 1;

	// 词库名称
	public static readonly string [] LEXICON_LIST = {"null","junior","senior","free","cet4","primary","cet6","post","ielts","toefl"};

	// button state
	public const string BUTTON_WRONG = "w";
	/// <summary>
	/// Single-letter codes, one per answer kind; each letter is distinct, so a code maps back to
	/// exactly one button state.
	/// </summary>
	public const string BUTTON_RIGHT = "r";
	public const string BUTTON_YES = "y";
	public const string BUTTON_NO = "n";
	public const string BUTTON_PASS = "p";
	public const string BUTTON_CANT = "c";
	public const string BUTTON_OUTTIME = "o";
	public const string BUTTON_SPELLRIGHT = "s";
	public const string BUTTON_SPELLWRONG = "e";



	public const int TIME_TO_SHOW = 5;
	public const int TIME_TO_FILL = 30;
	public const int TIME_TO_SPELL = 30;
	public const int TIME_TO_GUESS = 30;

	// 软件相关
	public static int MajorVer = 0;
	public static int MinorVer = 0;
	public static int RevisionVer = 0;
	public static int Intro = 0;
	public static string SoftName = "word";
	/// <summary>
	/// Log, Warn and Error print only when this is exactly 1; any other value silences all three.
	/// </summary>
	public static int DebugMode = 0;
	public static readonly string DebugFile = "config.txt";
	public static int DebugDayNum = 0;
	public static UnityEngine.Texture2D Welcome = null;
	public static string WebServer = "http://www.wordapp.example/api/";
	/// <summary>
	/// The save helpers append page names such as "userstatistic.php" straight onto this base, so
	/// it must keep its trailing slash.
	/// </summary>
	public static string Server = "https://203.0.113.10/api/word/";
	public static string DataServer = "http://www.wordapp.example/api/word/";
	public static string VoiceServer = "http://voice.wordapp.example/";
	public static string ScoreServer = "http://203.0.113.10/api/tencent/wordscore.php";
	/// <summary>
	/// Starts as the Android platform string and stays so until other code sets it.
	/// </summary>
	public static string Platform = Global.PLATFORM_ANDROID;
	public static int ClientType = 0;
	public static int IsFirstLogin = 0;
	public static int StartIn = 0;

	// 音频风格
	public static System.Collections.Generic.List<Global.VoiceInfo> VoiceList = new System.Collections.Generic.List<Global.VoiceInfo>();

	//用户变量
	public static class User
	{
		/// <summary>
		/// Profile fields of the signed-in user; every field is static, so one user's data is held
		/// per process.
		/// </summary>
		public static bool HasLogin = false;
		public static int UserId = 0;
		public static string UserName = string.Empty;
		public static string NickName = string.Empty;
		public static string Company = string.Empty;
		public static string Intro = string.Empty;
		public static int AvatarStatus = 0;
		/// <summary>
		/// Sent as "pwd" with every save request built in this class; it has no initial value, so
		/// it is null until set.
		/// </summary>
		public static string PassWord;
		public static string Phone = string.Empty;
		public static int Sex;
		public static System.DateTime Birthday;
		public static int UserGroup;
		public static string DiscuzSalt = string.Empty;
		/// <summary>
		/// Year 1, January 1, midnight, the same moment as DateTime.MinValue.
		/// </summary>
		public static System.DateTime ActiveTime = new System.DateTime(1, 1, 1, 0, 0, 0);
		public static int MemoryEngine;
		public static int TrueMemoryEngine;
		public static System.DateTime MemoryTestTime;
		public static System.DateTime FirstLogin;
		public static string RealName = string.Empty;
		public static int SchoolId = 0;
		public static int ClassId = 0;
		public static int Exp;
		public static string Title;
		public static string Level;
		
		public static int ExpMin;
		public static int ExpMax;
		public static int Grains;
		
		public static int ContinuousLoginDays = 0;
		public static int LoginPoint = 0;
		public static bool IsFirstLogin = false;

		public static int LogLevel = 4;
		public static bool BuySomething = false;
		public static string Remark = string.Empty;
		/// <summary>
		/// UserPermission searches this list linearly, so a book is allowed only if its id is
		/// present; duplicates do no harm.
		/// </summary>
		public static System.Collections.Generic.List<int> BookPermissionList = new System.Collections.Generic.List<int>();
		public static int EnablePrimary = 0;
		public static int EnableJunior = 0;
		public static int EnableSenior = 0;
		/// <summary>
		/// Only the free lexicon starts enabled, matching the defaults CurrentLexiconId =
		/// LEXICON_FREE and CurrentBookId = FREE_BOOK_ID below.
		/// </summary>
		public static int EnableFree = 1;
		public static int EnableCet4 = 0;
		public static int EnableCet6 = 0;
		public static int EnableToefl = 0;
		public static int EnableIelts = 0;
		public static int EnablePost = 0;
		/// <summary>
		/// Both defaults point at the free content so a new session has a valid lexicon and book
		/// before any choice is made.
		/// </summary>
		public static int CurrentLexiconId = Global.LEXICON_FREE;
		public static int CurrentBookId = Global.FREE_BOOK_ID;

		// 当前用户课本课程
		public static AppData.LessonInfo CurrentLesson = null;
		// 记录中的用户课本课程
		public static AppData.LessonInfo RecordLesson = null;
		// 当前用户词汇课程Box
		public static int CurrentBoxId = 0;

		// 统计
		public static int CurrentStatus = 0;
		public static int LoginTimes = 0;
		public static System.DateTime LastLogin;
		public static System.DateTime LastLogout;
		// 今日学习统计所得 begin
		public static System.Collections.Generic.List<int> LearnWordList = new System.Collections.Generic.List<int>();
		/// <summary>
		/// AddConvertWord uses this list to count each word id at most once; UserStatisticReset
		/// does not clear it, so a word counted before a reset is not counted again after it.
		/// </summary>
		public static System.Collections.Generic.List<int> ConvertWordList = new System.Collections.Generic.List<int>();

		/// <summary>
		/// Raised by AddConvertWord and sent as "convert_word" by SaveUserDayStatistic.
		/// </summary>
		public static int TodayConvertWord = 0;
		public static int TodayControlWord = 0;
		/// <summary>
		/// The Today* counters below are zeroed together by UserStatisticReset and sent under
		/// snake_case keys by SaveUserDayStatistic, except TodayStudyDays, which is reset but not
		/// sent.
		/// </summary>
		public static int TodayLearnWord = 0;
		public static int TodayShowWord = 0;
		public static int TodayWrongWord = 0;
		public static int TodayCompleteWord = 0;
		public static int TodayValidSec = 0;
		public static int TodayStudySec = 0;
		public static int TodayExamSec = 0;
		
		public static int TodayWhiteValidSec = 0;
		public static int TodayYellowValidSec = 0;
		public static int TodayGreenValidSec = 0;
		public static int TodayBlueValidSec = 0;
		
		public static int TodayClickTimes = 0;
		public static int TodayRightClick = 0;
		public static int TodayWrongClick = 0;
		public static int TodayYesClick = 0;
		public static int TodayNoClick = 0;
		public static int TodayPassClick = 0;
		public static int TodayCantSpellClick = 0;
		
		public static int TodayStudyDays = 0;

		// 今日学习统计所得 end
		
		// 累计学习统计所得 begin
		public static int TotalConvertWord = 0;			// 完成单词
		/// <summary>
		/// These totals are not included in any request built here; SaveUserTotalStatistic sends
		/// only the action and credentials.
		/// </summary>
		public static int TotalLearnWord = 0;			// 认识单词
		public static int TotalShowWord = 0;			// 默念次数
		public static int TotalWrongWord = 0;			// 错了多少次
		public static int TotalCompleteWord = 0;		// 掌握单词
		public static int TotalValidSec = 0;			// 背诵时间, 单位 秒
		public static int TotalExamSec = 0;				// 考试时间
		public static int TotalStudySec = 0;			// 识记时间
		
		public static int ThisLoginLearnWord = 0;		// 本次登录背诵量
		
		// 累计学习统计所得 end
		
		public static int EnableSound;					// 是否开启声音
		public static int EnableAssistant;				// 是否开启助手
		public static int EnableAnima;					// 是否开启卡通
		public static int EnableMem = 1;				// 是否开启记忆工具
		public static int Ipa = 0;						// 发音类型：国际音标，TTS发音(美式，英式)
		public static int EnableDivide = 1;				// 是否显示音节分割线

		public static string VoiceEngine;
		public static string Assistant;
		public static int EnableAutoPlan;
		public static int EnableVoiceSlow;
		
		// 下载的排行列表
		public static System.Collections.Generic.List<Global.User.SheetBar> SheetBarList = new System.Collections.Generic.List<Global.User.SheetBar>();
		/// <summary>
		/// Filled by LoadUserClassBar, while SheetBarList and SheetSchoolBarList are filled by
		/// LoadUserBar and LoadUserSchoolBar; each loader clears its list before parsing.
		/// </summary>
		public static System.Collections.Generic.List<Global.User.SheetBar> SheetClassBarList = new System.Collections.Generic.List<Global.User.SheetBar>();
		public static System.Collections.Generic.List<Global.User.SheetBar> SheetSchoolBarList = new System.Collections.Generic.List<Global.User.SheetBar>();
		
		/// <summary>
		/// One ranking row as read from a JSON object with keys name, value, rank and total; value
		/// is read as a float, the others as text and ints.
		/// </summary>
		public class SheetBar
		{
			public string name;
			public float value;
			public int rank;
			public int total;
		}
	}

	// 当前用户状态
	public static class UserStatus
	{
		public const int CHECK_ONLINE_LOOP = 20;

		public const int CHECK_SAVE_USERINFO_LOOP = 300;

		public const int ASSISTANT_BREAK_TIME = 60;

		public const int ASSISTANT_FIRST_REST = 1800;

		public const int ASSISTANT_SECOND_REST = 3600;

		public const int ASSISTANT_THIRD_REST = 7200;

		public const int ASSISTANT_TOTAL_ERROR = 500;

		public const int ASSISTANT_VALID_LOOP = 300;

		public const double ASSISTANT_LOOP_ERROR_PERCENT = 0.6;

		public const int ASSISTANT_LOOP_CLICK = 15;

		public const int ASSISTANT_ACTION_TIME = 20;

		// Back Timer 变量
		public static int BackTimerSec;

		/// <summary>
		/// BACK_TIMER_PAUSE is declared further down; a const can be used before its declaration in
		/// C#, so this starts the timer in the paused state.
		/// </summary>
		public static int BackTimerStatus = BACK_TIMER_PAUSE;

		public static int BackTimerValidSec;
		
		// 休息次数
		public static int AssistantBreakTimes = 0;

		public static int AssistantTiredTimes = 0;

		public static int AssistantTiredShortTimes = 0;

		public static int AssistantTotalErrorTimes = 0;

		// 有效相关
		public static int AssistantValidLoopSec = 0;

		public static int AssistantErrorTimesInLoop = 0;

		public static int AssistantYesNoTimesInLoop = 0;//变难单词数

		public static int AssistantTotalTimesInLoop = 0;
		
		// 难记变难
		public static int AssistantStudyHardMode = 0;

		public static int AssistantErrorToMany = 0;

		public static int UseShortKey = 0;

		/// <summary>
		/// BackTimerStatus holds one of these two values: 0 for paused, 1 for valid.
		/// </summary>
		public const int BACK_TIMER_PAUSE = 0;

		public const int BACK_TIMER_VALID = 1;
	}

	// 考试条目
	public class ExamItem
	{
		/// <summary>
		/// Plain holder for one exam row; all string fields start empty rather than null.
		/// </summary>
		public int Score = 0;
		public string BookName = string.Empty;
		public string LessonName = string.Empty;
		public string ExamTime = string.Empty;
		public string Time = string.Empty;
	}
	
	// 学习过的课程
	public class LessonItem
	{
		/// <summary>
		/// Plain holder for one studied lesson row; Box and Status are kept as strings, not as the
		/// int box ids above.
		/// </summary>
		public int WordNum = 0;
		public string BookName = string.Empty;
		public string LessonName = string.Empty;
		public string Box = string.Empty;
		public string Status = string.Empty;
	}
	// 易错词条目
	public class WordItem
	{
		/// <summary>
		/// Plain holder for one error-prone word; TodayWrong and WrongTimes start at 0.
		/// </summary>
		public int TodayWrong = 0;
		public int WrongTimes = 0;
		public string Word = string.Empty;
		public string IpaUk = string.Empty;
		public string IpaUs = string.Empty;
		public string Interpret = string.Empty;
		public string Eng1 = string.Empty;
		public string Chn1 = string.Empty;
		public string Eng2 = string.Empty;
		public string Chn2 = string.Empty;
	}

	public class UserRecord
	{
		/// <summary>
		/// Plain holder for one day's record; RecordDate is a string, not a DateTime.
		/// </summary>
		public string RecordDate = string.Empty;
		public int CompleteWord = 0;
		public int ValidSec = 0;
		public int ExamSec = 0;
		public int LearnWord = 0;
		public int StudySec = 0;
		public int ClickTimes = 0;
		public int Base = 0;
		public int BaseRank = 0;
		public int Memory = 0;
		public int MemoryRank = 0;
		public int AllCount = 0;
		public int AllCompleteWord = 0;
		public int AllLearnWord = 0;
		public int AllValidSec = 0;
		public int AllExamSec = 0;
		public int AllStudySec = 0;
		public int AllFocus = 0;
		public int AllMemory = 0;
		public int AllBase = 0;
	}


	// 服务器分析
	public static class UserData
	{
		/// <summary>
		/// Fields of UserData are static, so a new analysis result overwrites the previous one
		/// rather than adding to it.
		/// </summary>
		public static int DownLoad = 0;
		public static string UserName = string.Empty;
		public static string RealName = string.Empty;
		public static int SchoolId = 0;
		public static string SchoolName = string.Empty;
		public static int ClassId = 0;
		public static string Assistant = string.Empty;
		// 学习日期
		public static System.DateTime StudyDate;
		// 是否是今日
		public static int IsToday = 0;
		// 学习日期字符串
		public static string Date = string.Empty;
		// 今日学习
		public static int TodayCompleteWord = 0;
		public static int TodayLearnWord = 0;
		// 今日时间
		public static int TodayValidSec = 0;
		public static int TodayExamSec = 0;
		public static int TodayStudySec = 0;
		public static int TodayWord = 0;
		public static int TodayLesson = 0;
		
		public static int ContinuousLoginDays = 0;
		public static int LoginPoint = 0;
		
		public static int ScoreAssist = 0;
		public static int ScoreMem = 0;
		
		// 总体情况
		public static int WordNum = 0;
		public static int StudyingWord = 0;
		public static int CompleteWord = 0;
		public static int LessonNum = 0;
		public static int StudyingLesson = 0;
		public static int CompleteLesson = 0;
		public static int PerWord = 0;
		public static int PerLesson = 0;

		// 评述信息结果
		public static string LevelWord = string.Empty;
		public static string CommentWord = string.Empty;
		public static int LevelFocus = 0;
		public static string CommentFocus = string.Empty;
		public static int RankSpeed = 0;
		public static string CommentSpeed = string.Empty;
		public static int LevelEffortTotal = 0;
		public static string CommentEffortTotal = string.Empty;
		public static int LevelEffort = 0;
		public static string CommentEffort = string.Empty;
		public static int LevelStudy = 0;
		public static string CommentStudy = string.Empty;
		public static int LevelTired = 0;
		public static string CommentTired = string.Empty;
		public static int LevelMemory = 0;
		public static string CommentMemory = string.Empty;
		public static int LevelBase = 0;
		public static string CommentBase = string.Empty;
		public static int ShowMemory = 0;
		public static int ShowBase = 0;
		public static string Comment = string.Empty;
		public static string Motto = string.Empty;
		public static string DayTitle = string.Empty;

		// 考试列表
		public static System.Collections.Generic.List<Global.ExamItem> ExamList = new System.Collections.Generic.List<Global.ExamItem>();
		// 课程列表
		public static System.Collections.Generic.List<Global.LessonItem> LessonList = new System.Collections.Generic.List<Global.LessonItem>();
		// 易错单词列表
		public static System.Collections.Generic.List<Global.WordItem> HardWord = new System.Collections.Generic.List<Global.WordItem>();
		// 详细记录表
		public static System.Collections.Generic.List<Global.UserRecord> UserRecordList = new System.Collections.Generic.List<Global.UserRecord>();
	}

	// 音频风格
	public class VoiceInfo
	{
		/// <summary>
		/// VoiceName is the key for a voice and VoiceIntro the label shown with it, as filled by
		/// CreateVoiceList.
		/// </summary>
		public string VoiceName;
		public string VoiceIntro;
	}

	// 重置今日学习统计
	public static void UserStatisticReset()
	{
		// Clears every Today* counter in User, TodayStudyDays included; LearnWordList,
		// ConvertWordList and all Total* fields are left as they are.
		Global.User.TodayConvertWord = 0;
		Global.User.TodayControlWord = 0;
		Global.User.TodayLearnWord = 0;
		Global.User.TodayShowWord = 0;
		Global.User.TodayWrongWord = 0;
		Global.User.TodayCompleteWord = 0;
		Global.User.TodayValidSec = 0;
		Global.User.TodayStudySec = 0;
		Global.User.TodayExamSec = 0;

		Global.User.TodayWhiteValidSec = 0;
		Global.User.TodayYellowValidSec = 0;
		Global.User.TodayGreenValidSec = 0;
		Global.User.TodayBlueValidSec = 0;

		Global.User.TodayClickTimes = 0;
		Global.User.TodayRightClick = 0;
		Global.User.TodayWrongClick = 0;
		Global.User.TodayYesClick = 0;
		Global.User.TodayNoClick = 0;
		Global.User.TodayPassClick = 0;
		Global.User.TodayCantSpellClick = 0;

		Global.User.TodayStudyDays = 0;
	}

	// 创建音频风格列表
	public static void CreateVoiceList()
	{
		// Appends three entries without clearing VoiceList first, so calling this twice lists each
		// voice twice.
		Global.VoiceInfo voiceInfo = new Global.VoiceInfo();
		voiceInfo.VoiceName = "bridget";
		voiceInfo.VoiceIntro = "Bridget(英式女音)";
		VoiceList.Add(voiceInfo);

		voiceInfo = new Global.VoiceInfo();
		voiceInfo.VoiceName = "kate";
		voiceInfo.VoiceIntro = "Kate(美式女音)";
		VoiceList.Add(voiceInfo);

		voiceInfo = new Global.VoiceInfo();
		voiceInfo.VoiceName = "paul";
		voiceInfo.VoiceIntro = "Paul(美式男音)";
		VoiceList.Add(voiceInfo);
	}

	// 东西增加 counter
	public static void AddConvertWord(int wordId)
	{
		// 大于白匣子积累，则计数
		if (WordSort.IsWordRemember(wordId) == true) {
			// 计数前确保没有添加过
			bool isExist = false;
			// Linear scan of ConvertWordList; the cost grows with the number of words already
			// counted today.
			foreach (int wordIdLoop in Global.User.ConvertWordList) {
				if (wordIdLoop == wordId) {
					isExist = true;
					break;
				}
			}
			// 增加单词
			if (isExist == false) {
				// List and counter change together, so TodayConvertWord equals the number of new
				// ids added; calling twice with id 42 adds it once and raises the counter by 1.
				Global.User.ConvertWordList.Add(wordId);
				Global.User.TodayConvertWord ++;
			}
		}
	}

	// 计算MD5
	public static string Md5(string input)
	{
		// Turns the UTF-8 bytes of input into a lowercase hex MD5 digest: 16 hash bytes, each
		// written with "x2", give a 32-character string.
		try
		{
			// 创建MD5类的默认实例：MD5CryptoServiceProvider
			System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
			// 需要Hash计算的字节数组
			byte[] bsData = System.Text.Encoding.UTF8.GetBytes(input);
			// 计算指定输入字节数组的哈希值
			byte[] bsHash = md5.ComputeHash(bsData);
			// 创建字符串构造器，拼凑Hash字节成字符串
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < bsHash.Length; i++)
			{
				// 将字节数组里的字节转换为一个字符串
				sb.Append(bsHash[i].ToString("x2"));
			}
			return sb.ToString();
		}
		catch (System.Exception ex)
		{
			// Any failure, including a null input rejected by GetBytes, is rethrown as a plain
			// Exception carrying only the original message text.
			throw new System.Exception("Md5() fail,error:" + ex.Message);
		}
	}

	// 解析服务器返回值
	public static int EndBook(string result)
	{
		// A null or blank reply gives -1 before any parsing, and nothing in AppData is changed.
		if (result == null || result.Trim() == string.Empty) {
			return -1;
		}

		// 解析返回JSON
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(result.Trim());
		// A non-zero "error" field gives -1 and also leaves AppData untouched.
		int error = node["error"].AsInt;
		if (error != 0) {
			return -1;
		}

		// 解析课程结果
		AppData.LessonInfo lessonInfo = new AppData.LessonInfo();
		// BookPosition and LessonNumber are not in the reply, so they are set to empty and 0 here.
		lessonInfo.BookId = node["book_id"].AsInt;
		lessonInfo.LessonId = node["lesson_id"].AsInt;
		lessonInfo.BoxId = node["box_id"].AsInt;
		lessonInfo.StudyLoop = node["study_loop"].AsInt;
		lessonInfo.BookPosition = string.Empty;
		lessonInfo.LessonNumber = 0;
		lessonInfo.LessonName = node["lesson_name"].Value;

		// word_status is a list of "wordId,right,wrong,memId" entries ended by ';', the format
		// SaveLessonRecord writes; "12,3,1,0;45,0,2,7;" yields two TinyWordInfo entries.
		if (node["word_status"].Value != string.Empty && node["word_status"].Value != null) {
			string [] strList = node["word_status"].Value.Split(new char []{';'});
			foreach (string strLoop in strList) {
				// The trailing ';' leaves an empty last piece after Split, which is skipped here.
				if (strLoop == string.Empty) {
					continue;
				}
				// A bad entry (too few fields, non-numeric text, or a word id AppData.GetWordById
				// cannot resolve) is logged and skipped while the other entries are kept; UseMemId
				// is set before the entry is added, so a failure there drops that entry.
				try {
					string [] strLoop3 = strLoop.Split(new char []{','});
					int wordId = int.Parse(strLoop3[0]);
					AppData.LessonInfo.TinyWordInfo twiLoop = new AppData.LessonInfo.TinyWordInfo();
					twiLoop.WordId = wordId;
					twiLoop.RightTimes = int.Parse(strLoop3[1]);
					twiLoop.WrongTimes = int.Parse(strLoop3[2]);
					twiLoop.MemId = int.Parse(strLoop3[3]);
					AppData.GetWordById(twiLoop.WordId).UseMemId = twiLoop.MemId;
					lessonInfo.WordList.Add(twiLoop);
				}
				catch (System.Exception) {
					Global.Error("lesson id " + node["lesson_id"].AsInt.ToString() + " book_id " + node["book_id"].AsInt.ToString() + " box_id " + node["box_id"].AsInt.ToString()
					             + " word_status:" + node["word_status"].Value + "    GetError!!!!");
				}
			}
		}

		// The new review lesson takes the place of the book's earlier one.
		AppData.LessonList.Remove(AppData.GetLessonById(lessonInfo.LessonId, lessonInfo.BookId));
		// List.Remove with a null argument returns false, so when no earlier lesson with this id
		// pair exists the new lesson is simply appended.
		AppData.LessonList.Add(lessonInfo);



		// Returns 0 once the lesson is stored, even if some word_status entries were skipped.
		return 0;
	}
	public static int LoadBookRecord(string result)
	{
		// Same guards as EndBook: a null or blank reply or a non-zero "error" gives -1, and
		// RecordLesson keeps its old value in those cases.
		if (result == null || result.Trim() == string.Empty) {
			return -1;
		}

		// 解析返回JSON
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(result.Trim());
		int error = node["error"].AsInt;
		if (error != 0) {
			return -1;
		}

		// 清空记录
		Global.User.RecordLesson = null;
		// 无数据处理
		if (node["lesson_list"].Count == 0) {
			// An empty lesson_list returns success with RecordLesson already cleared, so no lesson
			// is restored.
			return 0;
		}

		// 解析lesson list 获得相关课程，去除已经更新的课程
		System.Collections.Generic.List<SimpleJSON.JSONNode> lessonListLoop = new System.Collections.Generic.List<SimpleJSON.JSONNode>();
		// Keeps one record per book/lesson pair: higher study_loop wins, then higher box_id; e.g.
		// records (loop 0, box 3) then (loop 0, box 5) keep box 5, and a later (loop 0, box 4) is
		// dropped, while a tie lets the later record replace the earlier one.
		for (int loop = 0; loop < node["lesson_list"].Count; loop ++) {
			int exist = 0;
			foreach (SimpleJSON.JSONNode lessonLoop in lessonListLoop) {
				if (lessonLoop["book_id"].AsInt == node["lesson_list"][loop]["book_id"].AsInt
				    && lessonLoop["lesson_id"].AsInt == node["lesson_list"][loop]["lesson_id"].AsInt) {
					if (lessonLoop["study_loop"].AsInt > node["lesson_list"][loop]["study_loop"].AsInt) {
						exist = 1;
						break;
					}
					else if (lessonLoop["study_loop"].AsInt == node["lesson_list"][loop]["study_loop"].AsInt
					         && lessonLoop["box_id"].AsInt > node["lesson_list"][loop]["box_id"].AsInt) {
						exist = 1;
						break;
					}
					else {
						// Removing from the list being enumerated works here because the break
						// follows at once, before the enumerator moves on; the replaced record is
						// re-added at the end of the list.
						lessonListLoop.Remove(lessonLoop);
						break;
					}
				}
			}
			if (exist == 0) {
				lessonListLoop.Add(node["lesson_list"][loop]);
				// A record with lesson id 0 and no matching lesson in AppData builds a new summary
				// lesson for that book; records with other lesson ids are expected to find their
				// lesson already in AppData.LessonList when they are applied below.
				if (node["lesson_list"][loop]["lesson_id"].AsInt == 0 && AppData.GetLessonById(node["lesson_list"][loop]["lesson_id"].AsInt,
				                                                                               node["lesson_list"][loop]["book_id"].AsInt) == null) {
					AppData.LessonInfo lessonInfo = new AppData.LessonInfo();
					lessonInfo.BookId = node["lesson_list"][loop]["book_id"].AsInt;
					lessonInfo.LessonId = node["lesson_list"][loop]["lesson_id"].AsInt;
					// The summary lesson's name is the book's name plus a fixed suffix, so
					// AppData.GetBookById must find the book.
					lessonInfo.LessonName = AppData.GetBookById(node["lesson_list"][loop]["book_id"].AsInt).BookName + "难点单词汇总";
					
					if (node["lesson_list"][loop]["word_status"].Value != string.Empty && node["lesson_list"][loop]["word_status"].Value != null) {
						string [] strList = node["lesson_list"][loop]["word_status"].Value.Split(new char []{';'});
						foreach (string strLoop in strList) {
							if (strLoop == string.Empty) {
								continue;
							}
							try {
								string [] strLoop3 = strLoop.Split(new char []{','});
								int wordId = int.Parse(strLoop3[0]);
								AppData.LessonInfo.TinyWordInfo twiLoop = new AppData.LessonInfo.TinyWordInfo();
								twiLoop.WordId = wordId;
								twiLoop.RightTimes = int.Parse(strLoop3[1]);
								twiLoop.WrongTimes = int.Parse(strLoop3[2]);
								twiLoop.MemId = int.Parse(strLoop3[3]);
								AppData.GetWordById(twiLoop.WordId).UseMemId = twiLoop.MemId;
								lessonInfo.WordList.Add(twiLoop);
							}
							catch (System.Exception) {
								Global.Error("lesson id " + node["lesson_list"][loop]["lesson_id"].AsInt.ToString() + " book_id " + node["lesson_list"][loop]["book_id"].AsInt.ToString() + " box_id " + node["lesson_list"][loop]["box_id"].AsInt.ToString()
								             + " word_status:" + node["lesson_list"][loop]["word_status"].Value + "    GetError!!!!");
							}
						}
					}

					// The new lesson is added before the update loop, so the GetLessonById lookup
					// there finds it; its word_status is parsed again there, updating these same
					// entries instead of adding duplicates.
					AppData.LessonList.Add(lessonInfo);
				}
			}
		}
		
		// 更新 AppData.LessonList，防止重复
		foreach (SimpleJSON.JSONNode node2 in lessonListLoop) {
			// The result is used without a null check, so each kept record must already have its
			// lesson in AppData.LessonList.
			AppData.LessonInfo lessonInfo = AppData.GetLessonById(node2["lesson_id"].AsInt, node2["book_id"].AsInt);
			lessonInfo.BoxId = node2["box_id"].AsInt;
			// DateTime.Parse throws on a missing or malformed study_time; that escapes this method
			// after earlier records have already been applied.
			lessonInfo.StudyTime = System.DateTime.Parse(node2["study_time"].Value);
			lessonInfo.StudyLoop = node2["study_loop"].AsInt;
			lessonInfo.LessonTimer = node2["lesson_timer"].AsInt;

			// "none" leaves CompleteWordList as it is, and so does "all", which the next branch
			// excludes; only an id list is merged.
			if (node2["complete_word"].Value == "none") {

			}
			else if (node2["complete_word"].Value != string.Empty && node2["complete_word"].Value != null && node2["complete_word"].Value != "all") {
				// Ids are merged without duplicates, and TryParse turns text that is not a number
				// into 0, which is dropped; "5,9,5," adds 5 and 9 once each.
				string [] strList = node2["complete_word"].Value.Split(new char []{','});
				foreach (string strLoop in strList) {
					if (strLoop == string.Empty) {
						continue;
					}
					int loop2 = 0;
					int.TryParse(strLoop, out loop2);
					if (loop2 != 0) {
						bool find = false;
						foreach (int loop3 in lessonInfo.CompleteWordList) {
							if (loop3 == loop2) {
								find = true;
							}
						}
						if (find == false) {
							lessonInfo.CompleteWordList.Add(loop2);
						}
					}
				}
			}
			// 难点词
			if (node2["word_array"].Value != string.Empty && node2["word_array"].Value != null) {
				string [] strList = node2["word_array"].Value.Split(new char []{','});
				foreach (string strLoop in strList) {
					if (strLoop == string.Empty) {
						continue;
					}
					int loop2 = 0;
					int.TryParse(strLoop, out loop2);
					if (loop2 != 0) {
						bool find = false;
						foreach (int loop3 in lessonInfo.DifficultVocabulary) {
							if (loop3 == loop2) {
								find = true;
							}
						}
						if (find == false) {
							lessonInfo.DifficultVocabulary.Add(loop2);
						}
					}
				}
			}
			// 特殊记忆
			if (node2["word_mem"].Value != string.Empty && node2["word_mem"].Value != null) {
				string [] strList = node2["word_mem"].Value.Split(new char []{','});
				foreach (string strLoop in strList) {
					if (strLoop == string.Empty) {
						continue;
					}
					int loop2 = 0;
					int.TryParse(strLoop, out loop2);
					if (loop2 != 0) {
						bool find = false;
						foreach (int loop3 in lessonInfo.FocusList) {
							if (loop3 == loop2) {
								find = true;
							}
						}
						if (find == false) {
							lessonInfo.FocusList.Add(loop2);
						}
					}
				}
			}
			// Unlike EndBook, existing TinyWordInfo entries with the same word id are updated in
			// place and only unknown ids are appended, so loading the same record twice does not
			// duplicate words.
			if (node2["word_status"].Value != string.Empty && node2["word_status"].Value != null) {
				string [] strList = node2["word_status"].Value.Split(new char []{';'});
				foreach (string strLoop in strList) {
					if (strLoop == string.Empty) {
						continue;
					}
					try {
						string [] strLoop3 = strLoop.Split(new char []{','});
						int wordId = int.Parse(strLoop3[0]);
						int bFind = 0;
						foreach (AppData.LessonInfo.TinyWordInfo twiLoop in lessonInfo.WordList) {
							if (twiLoop.WordId == wordId) {
								twiLoop.RightTimes = int.Parse(strLoop3[1]);
								twiLoop.WrongTimes = int.Parse(strLoop3[2]);
								twiLoop.MemId = int.Parse(strLoop3[3]);
								AppData.GetWordById(twiLoop.WordId).UseMemId = twiLoop.MemId;
								bFind = 1;
							}
						}
						if (bFind == 0) {
							AppData.LessonInfo.TinyWordInfo twiLoop = new AppData.LessonInfo.TinyWordInfo();
							twiLoop.WordId = wordId;
							twiLoop.RightTimes = int.Parse(strLoop3[1]);
							twiLoop.WrongTimes = int.Parse(strLoop3[2]);
							twiLoop.MemId = int.Parse(strLoop3[3]);
							AppData.GetWordById(twiLoop.WordId).UseMemId = twiLoop.MemId;
							lessonInfo.WordList.Add(twiLoop);
						}
					}
					catch (System.Exception) {
						Global.Error("lesson id " + node2["lesson_id"].AsInt.ToString() + " book_id " + node2["book_id"].AsInt.ToString()
						             + " box_id " + node2["box_id"].AsInt.ToString());
						Global.Error("word_status" + node2["word_status"].Value);
					}
				}
			}
			
			// 建立 TinyLessonInfo 实例
			AppData.TinyLessonInfo tli = new AppData.TinyLessonInfo();
			tli.box_id = lessonInfo.BoxId;
			tli.study_time = lessonInfo.StudyTime;
			tli.book_id = lessonInfo.BookId;
			tli.lesson_id = lessonInfo.LessonId;
			// One TinyLessonInfo is appended per kept record on every call; LessonInBox is not
			// cleared here, so repeated loads add the records again.
			AppData.LessonInBox.Add(tli);

			// 找到最后一个未完成的课程，将其设为当前课程
			if (node2["complete_word"].Value != "all" && node2["complete_word"].Value != string.Empty) {
				Global.Log("RecordLesson - book_id:" + lessonInfo.BookId + " lesson_id:" + lessonInfo.LessonId
				           + " box_id:" + lessonInfo.BoxId + "study_loop:" + lessonInfo.StudyLoop);
				Global.User.RecordLesson = AppData.GetLessonById(lessonInfo.LessonId, lessonInfo.BookId);
			}
		}

		return 0;
	}
	
	// 复习日期计算
	public static int GetStudyDays(AppData.LessonInfo lessonInfo)
	{
		// Both sides are cut to their dates, so the span is a whole number of calendar days
		// measured from AppData.BelvotoNow.
		System.TimeSpan span = AppData.BelvotoNow.Date - lessonInfo.StudyTime.Date;
		// The StudyLoop == 0 branch and the other branch return the same values for every box and
		// book type.
		if (lessonInfo.StudyLoop == 0)
		{
			if (lessonInfo.BookType == Global.BOOKTYPE_FOLLOW)
			{
				switch (lessonInfo.BoxId)
				{
					case Global.INITBOX:
					case Global.ALLBOX:
					case Global.WHITEBOX:
						{
							return 0;
						}

					case Global.YELLOWBOX:
						{
							return 0;
						}

					case Global.GREENBOX:
						{
							// Days left until the box's interval ends: a follow-type lesson in
							// GREENBOX studied yesterday gives 1 - 1 = 0, and one studied today
							// gives 1.
							return (1 - (int)span.TotalDays);
						}

					case Global.BLUEBOX:
						{
							// BLUEBOX uses 2 days for follow-type books; studied 5 days ago gives
							// 2 - 5 = -3, so the result goes negative once the interval has
							// passed.
							return (2 - (int)span.TotalDays);
						}
					case Global.PURPLEBOX:
						{
							// PURPLEBOX uses 6 days: studied 2 days ago gives 4.
							return (6 - (int)span.TotalDays);
						}
				}
			}
			else if (lessonInfo.BookType == Global.BOOKTYPE_QUICK)
			{
				switch (lessonInfo.BoxId)
				{
					case Global.INITBOX:
					case Global.ALLBOX:
					case Global.WHITEBOX:
						return 0;
					case Global.YELLOWBOX:
						return 0;
					case Global.GREENBOX:
						return (1 - (int)span.TotalDays);
					case Global.BLUEBOX:
						// Quick-type books give BLUEBOX a 1-day interval instead of the 2 days
						// used for follow-type books.
						return (1 - (int)span.TotalDays);
					case Global.PURPLEBOX:
						return (6 - (int)span.TotalDays);
				}
			}
		}
		else
		{
			if (lessonInfo.BookType == Global.BOOKTYPE_FOLLOW)
			{
				switch (lessonInfo.BoxId)
				{
					case Global.INITBOX:
					case Global.ALLBOX:
					case Global.WHITEBOX:
						{
							return 0;
						}

					case Global.YELLOWBOX:
						{
							return 0;
						}

					case Global.GREENBOX:
						{
							return (1 - (int)span.TotalDays);
						}

					case Global.BLUEBOX:
						{
							return (2 - (int)span.TotalDays);
						}
					case Global.PURPLEBOX:
						{
							return (6 - (int)span.TotalDays);
						}
				}
			}
			else if (lessonInfo.BookType == Global.BOOKTYPE_QUICK)
			{	
				switch (lessonInfo.BoxId)
				{
					case Global.INITBOX:
					case Global.ALLBOX:
					case Global.WHITEBOX:
						return 0;
					case Global.YELLOWBOX:
						return 0;
					case Global.GREENBOX:
						return (1 - (int)span.TotalDays);
					case Global.BLUEBOX:
						return (1 - (int)span.TotalDays);
					case Global.PURPLEBOX:
						return (6 - (int)span.TotalDays);
				}
			}
		}
		
		
		
		// Reached for a BookType other than follow or quick, or a BoxId outside 0 to 6, which are
		// treated like the early boxes.
		return 0;
	}
	
	// 保存用户学习日统计
	public static UnityEngine.WWW SaveUserDayStatistic(int isToday)
	{
		string today = string.Empty;
		// Only 1 selects "today"; any other value, 0 or otherwise, sends "oldday".
		if (isToday == 1) {
			today = "today";
		}
		else {
			today = "oldday";
		}
		
		// Sends the current Today* counters exactly as they stand, so call this before
		// UserStatisticReset if the day's values are to be kept.
		SimpleJSON.JSONStr jsonStr = new SimpleJSON.JSONStr();
		jsonStr.Add("act", "save");
		jsonStr.Add("day", today);
		jsonStr.Add("id", Global.User.UserId.ToString());
		jsonStr.Add("pwd", Global.User.PassWord);
		jsonStr.Add("convert_word", Global.User.TodayConvertWord.ToString());
		jsonStr.Add("control_word", Global.User.TodayControlWord.ToString());
		jsonStr.Add("learn_word", Global.User.TodayLearnWord.ToString());
		jsonStr.Add("show_word", Global.User.TodayShowWord.ToString());
		jsonStr.Add("wrong_word", Global.User.TodayWrongWord.ToString());
		jsonStr.Add("complete_word", Global.User.TodayCompleteWord.ToString());
		jsonStr.Add("study_sec", Global.User.TodayStudySec.ToString());
		jsonStr.Add("valid_sec", Global.User.TodayValidSec.ToString());
		jsonStr.Add("exam_sec", Global.User.TodayExamSec.ToString());
		jsonStr.Add("white_valid_sec", Global.User.TodayWhiteValidSec.ToString());
		jsonStr.Add("yellow_valid_sec", Global.User.TodayYellowValidSec.ToString());
		jsonStr.Add("green_valid_sec", Global.User.TodayGreenValidSec.ToString());
		jsonStr.Add("blue_valid_sec", Global.User.TodayBlueValidSec.ToString());
		jsonStr.Add("click_times", Global.User.TodayClickTimes.ToString());
		jsonStr.Add("right_click", Global.User.TodayRightClick.ToString());
		jsonStr.Add("wrong_click", Global.User.TodayWrongClick.ToString());
		jsonStr.Add("yes_click", Global.User.TodayYesClick.ToString());
		jsonStr.Add("no_click", Global.User.TodayNoClick.ToString());
		jsonStr.Add("pass_click", Global.User.TodayPassClick.ToString());
		jsonStr.Add("cantspell_click", Global.User.TodayCantSpellClick.ToString());

		string getUrl = Global.Server + "userstatistic.php";
		Global.Log("SaveUserDayStatistic:" + getUrl);
		// Returns whatever AppData.POST returns for the request; the reply is read by the caller.
		return AppData.POST(getUrl, jsonStr);
	}
	
	// 记录本次课程学习结果
	public static UnityEngine.WWW SaveLessonRecord(int isComplete, int OldBoxId = 0)
	{
		// With no current lesson nothing is sent and null is returned, so callers must check for
		// null.
		if (Global.User.CurrentLesson == null) {
			return null;
		}
		
		string word_complete = string.Empty;
		string word_status = string.Empty;
		string word_difficult = string.Empty;
		string word_focus = string.Empty;
		
		// 1 sends "all"; 0 sends "none" for an empty list or the ids with trailing commas, e.g.
		// [5, 9] gives "5,9,"; any other value sends an empty string, which LoadBookRecord treats
		// neither as finished nor as the lesson to restore.
		if (isComplete == 1) {
			word_complete = "all";
		}
		else if (isComplete == 0) {
			if (Global.User.CurrentLesson.CompleteWordList.Count == 0) {
				word_complete = "none";
			}
			else {
				for (int loop = 0; loop < Global.User.CurrentLesson.CompleteWordList.Count; loop ++) {
					word_complete += Global.User.CurrentLesson.CompleteWordList[loop].ToString() + ",";
				}
			}
		}

		// Each word becomes "id,right,wrong,memId;", the format EndBook and LoadBookRecord split
		// on ';' and ','.
		foreach (AppData.LessonInfo.TinyWordInfo twiLoop in Global.User.CurrentLesson.WordList) {
			word_status += twiLoop.WordId.ToString() + "," + twiLoop.RightTimes.ToString() + "," + twiLoop.WrongTimes.ToString()
				+ "," + twiLoop.MemId.ToString() + ";";
		}

		foreach (int wordId in Global.User.CurrentLesson.DifficultVocabulary) {
			word_difficult += wordId.ToString() + ",";
		}

		foreach (int wordId in Global.User.CurrentLesson.FocusList) {
			word_focus += wordId.ToString() + ",";
		}

		// For an unfinished save the old box is the current box; otherwise the OldBoxId argument,
		// 0 by default, is sent as given.
		if (isComplete == 0) {
			OldBoxId = Global.User.CurrentLesson.BoxId;
		}

		string target = string.Empty;
		// A lesson without a name is labelled by its BookPosition instead.
		if (Global.User.CurrentLesson.LessonName == string.Empty) {
			target = Global.User.CurrentLesson.BookPosition;
		}
		else {
			target = Global.User.CurrentLesson.LessonName;
		}
		SimpleJSON.JSONStr jsonStr = new SimpleJSON.JSONStr();
		jsonStr.Add("act", "save");
		jsonStr.Add("id", Global.User.UserId.ToString());
		jsonStr.Add("pwd", Global.User.PassWord);
		jsonStr.Add("book_id", Global.User.CurrentLesson.BookId.ToString());
		jsonStr.Add("lesson_id", Global.User.CurrentLesson.LessonId.ToString());
		jsonStr.Add("box_id", Global.User.CurrentLesson.BoxId.ToString());
		jsonStr.Add("old_box_id", OldBoxId.ToString());
		jsonStr.Add("complete_word", word_complete);
		jsonStr.Add("word_array", word_difficult);
		jsonStr.Add("study_loop", Global.User.CurrentLesson.StudyLoop.ToString());
		jsonStr.Add("word_mem", word_focus);
		jsonStr.Add("word_status", word_status);
		// word_queue is always sent empty.
		jsonStr.Add("word_queue", string.Empty);
		jsonStr.Add("lesson_timer", Global.User.CurrentLesson.LessonTimer.ToString());
		// GetBookById must find the current lesson's book, as BookName is read from the result
		// directly.
		jsonStr.Add("book_name", AppData.GetBookById(Global.User.CurrentLesson.BookId).BookName);
		jsonStr.Add("lesson_name", target);
		jsonStr.Add("word_num", Global.User.CurrentLesson.WordList.Count.ToString());
		string getUrl = Global.Server + "userstudy.php";
		Global.Log("SaveLessonRecord :" + getUrl);
		return AppData.POST(getUrl, jsonStr);
	}
	
	// 保存用户最终统计数值
	public static UnityEngine.WWW SaveUserTotalStatistic()
	{
		// Sends only the action and credentials; no counter values are in this request.
		SimpleJSON.JSONStr jsonStr = new SimpleJSON.JSONStr();
		jsonStr.Add("act", "save_total");
		jsonStr.Add("id", Global.User.UserId.ToString());
		jsonStr.Add("pwd", Global.User.PassWord);
		string getUrl = Global.Server + "userstatistic.php";
		Global.Log("SaveUserTotalStatistic:" + getUrl);
		return AppData.POST(getUrl, jsonStr);
	}
	
	// 提交记忆
	public static int PostMem(string result)
	{
		// The reply must be a bare integer: 0 gives 0; a positive value is stored as the Id of the
		// mnemonic found by AppData.FindMemPostByCurrentUser and gives 0; a negative value gives
		// -1.
		try {
			int fret = int.Parse(result);
			Global.Log("PostMem ret:" + fret);
			if (fret == 0) {
				return 0;
			}
			else if (fret > 0) {
				AppData.Mnemonic mmLoop = AppData.FindMemPostByCurrentUser();
				mmLoop.Id = fret;
				return 0;
			}
			else {
				return -1;
			}
		}
		catch (System.Exception) {
			
		}
		// Reached when anything in the try throws, such as a reply that is not a number or a
		// failing mnemonic lookup, and reported as -2.
		return -2;
	}

	// 用户是否有课本权限
	public static bool UserPermission(int bookId)
	{
		// Linear search; an empty permission list denies every book.
		foreach (int loopBookId in Global.User.BookPermissionList) {
			if (loopBookId == bookId) {
				return true;
			}
		}
		return false;
	}
	
	// 加载排行
	public static int LoadUserBar(string result)
	{
		// A reply that parses as a bare integer is a status code: it gives -1 and leaves
		// SheetBarList unchanged.
		try {
			int fret = int.Parse(result);
			Global.Log("LoadUserBar ret:" + fret);
			return -1;
		}
		catch (System.Exception) {
			try {
				// The list is cleared before parsing, so a reply that fails part way leaves it
				// empty or partly filled and returns -2.
				Global.User.SheetBarList.Clear();
				SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(result);
				// The reply is read as a JSON array; each element's fields fill one SheetBar in
				// array order.
				for(int loop = 0; loop < node.Count; loop ++) {
					Global.User.SheetBar sb = new Global.User.SheetBar();
					sb.name = node[loop]["name"].Value;
					sb.value = node[loop]["value"].AsFloat;
					sb.rank = node[loop]["rank"].AsInt;
					sb.total = node[loop]["total"].AsInt;
					
					Global.User.SheetBarList.Add(sb);
				}
			}
			catch (System.Exception ex) {
				Global.Log(ex);
				return -2;
			}
		}
		return 0;
	}
	
	// 加载班级排行
	public static int LoadUserClassBar(string result)
	{
		// Same flow as LoadUserBar, but fills SheetClassBarList; a bare integer reply gives -1 and
		// leaves the list unchanged.
		try {
			int fret = int.Parse(result);
			Global.Log("LoadUserClassBar ret:" + fret);
			return -1;
		}
		catch (System.Exception) {
			try {
				// Cleared first, so a parse failure leaves it empty or partly filled and returns
				// -2.
				Global.User.SheetClassBarList.Clear();
				SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(result);
				for(int loop = 0; loop < node.Count; loop ++) {
					Global.User.SheetBar sb = new Global.User.SheetBar();
					sb.name = node[loop]["name"].Value;
					sb.value = node[loop]["value"].AsFloat;
					sb.rank = node[loop]["rank"].AsInt;
					sb.total = node[loop]["total"].AsInt;
					
					Global.User.SheetClassBarList.Add(sb);
				}
			}
			catch (System.Exception ex) {
				Global.Log(ex);
				return -2;
			}
		}
		return 0;
	}
	
	// 加载学校排行
	public static int LoadUserSchoolBar(string result)
	{
		// Same flow as LoadUserBar, but fills SheetSchoolBarList; a bare integer reply gives -1
		// and leaves the list unchanged.
		try {
			int fret = int.Parse(result);
			Global.Log("LoadUserSchoolBar ret:" + fret);
			return -1;
		}
		catch (System.Exception) {
			try {
				// Cleared first, so a parse failure leaves it empty or partly filled and returns
				// -2.
				Global.User.SheetSchoolBarList.Clear();
				SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(result);
				for(int loop = 0; loop < node.Count; loop ++) {
					Global.User.SheetBar sb = new Global.User.SheetBar();
					sb.name = node[loop]["name"].Value;
					sb.value = node[loop]["value"].AsFloat;
					sb.rank = node[loop]["rank"].AsInt;
					sb.total = node[loop]["total"].AsInt;
					
					Global.User.SheetSchoolBarList.Add(sb);
				}
			}
			catch (System.Exception ex) {
				Global.Log(ex);
				return -2;
			}
		}
		return 0;
	}

	// 处理登录返回的结果
	public static int Login(string result)
	{
		// Both "0" and "1" count as success; any other reply, null included, gives -1, as string
		// == handles null without throwing.
		if (result == "0") {
			return 0;
		}
		if (result == "1") {
			return 0;
		}
		return -1;
	}

	// 调试输出在编辑器和PC端显示
	public static void Log(object log)
	{
		// DebugMode is read on every call, so changing it at run time turns output on or off at
		// once.
		if (DebugMode == 1) {
			UnityEngine.Debug.Log(log);
		}
	}
	/// <summary>
	/// Same gate as Log, but writes to Unity's warning channel.
	/// </summary>
	public static void Warn(object log)
	{
		if (DebugMode == 1) {
			UnityEngine.Debug.LogWarning(log);
		}
	}
	/// <summary>
	/// Same gate as Log, but writes to Unity's error channel; the parse helpers report skipped
	/// word_status entries through it.
	/// </summary>
	public static void Error(object log)
	{
		if (DebugMode == 1) {
			UnityEngine.Debug.LogError(log);
		}
	}
}
