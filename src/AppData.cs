using System.Collections.Generic;
using System.Text;
using UnityEngine;

// The lexicon (books, lessons, words) and the study state shared by the screens.
public class AppData
{
	public class BookInfo
	{
		public int BookId;
		public string BookName = string.Empty;
		public int LexiconId;
		public int BookType;

		// Books of the free lexicon are open to everyone; any other book needs the user's purchase.
		public bool UserPermission
		{
			get { return LexiconId == Global.LEXICON_FREE || Global.UserPermission(BookId); }
		}
	}

	public class LessonInfo
	{
		public class TinyWordInfo
		{
			public int WordId;
			public int RightTimes;
			public int WrongTimes;
			public int MemId;
		}

		public int BookId;
		public int LessonId;
		public string LessonName = string.Empty;
		public string BookPosition = string.Empty;
		public int LessonNumber;
		public int BookType;
		public int BoxId;
		public int StudyLoop;
		public System.DateTime StudyTime;
		public int LessonTimer;
		// Set by SetLessonAbleStudy: the lesson is due for study today.
		public bool IsAbleStudy;
		public List<TinyWordInfo> WordList = new List<TinyWordInfo>();
		public List<int> CompleteWordList = new List<int>();
		public List<int> DifficultVocabulary = new List<int>();
		public List<int> FocusList = new List<int>();

		public bool IsWordComplete(int wordId)
		{
			return CompleteWordList.Contains(wordId);
		}

		public bool IsWordFocus(int wordId)
		{
			return FocusList.Contains(wordId);
		}

		// 1 when the word was already marked, 0 when it has been added.
		public int WordFocus(int wordId)
		{
			if (FocusList.Contains(wordId)) {
				return 1;
			}
			FocusList.Add(wordId);
			return 0;
		}

		// 0 when the mark has been removed, -1 when the word was not marked.
		public int WordDelFocus(int wordId)
		{
			return FocusList.Remove(wordId) ? 0 : -1;
		}
	}

	public class TinyLessonInfo
	{
		public int box_id;
		public System.DateTime study_time;
		public int book_id;
		public int lesson_id;
	}

	public class SentenceInfo
	{
		public int SenId;
		public string Eng = string.Empty;
		public string Chn = string.Empty;
		public AudioClip SenAudio;
	}

	public class WordInfo
	{
		public int WordId;
		public string Word = string.Empty;
		public string Ipauk = string.Empty;
		public string Ipaus = string.Empty;
		public string Explain = string.Empty;
		public List<SentenceInfo> SenList = new List<SentenceInfo>();
		public List<Mnemonic> MemList = new List<Mnemonic>();
		// 0 no aid chosen yet, -1 the learner's own aid, otherwise the chosen aid's id.
		public int UseMemId;
		public AudioClip WordAudio;
	}

	public class Mnemonic
	{
		public int Id;
		public string Word = string.Empty;
		// Global.MEM_HOMOPHONIC .. Global.MEM_NET
		public int MemType;
		public string Context = string.Empty;
		public int UserId;
		public string UserName = string.Empty;
		public string NickName = string.Empty;
		public bool IsShared;
		public int Used;
		public int OldUsed;
	}

	public class WordIdInfo
	{
		// lower case
		public string Word = string.Empty;
		public int WordId;
		public string Divide = string.Empty;
	}

	public static List<BookInfo> BookList = new List<BookInfo>();
	public static List<LessonInfo> LessonList = new List<LessonInfo>();
	public static List<TinyLessonInfo> LessonInBox = new List<TinyLessonInfo>();
	public static List<WordInfo> WordList = new List<WordInfo>();
	public static List<WordIdInfo> WordIdList = new List<WordIdInfo>();
	// Word ids of the round being studied.
	public static List<int> StudyWordList = new List<int>();
	public static WordInfo CurrentWord = null;

	public static System.DateTime BelvotoNow
	{
		get { return System.DateTime.Now; }
	}

	// Fills the books, lessons and words from the lexicon text asset.
	public static void Load()
	{
		SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(Resources.Load<TextAsset>("lexicon").text);
		BookList.Clear();
		LessonList.Clear();
		WordList.Clear();
		WordIdList.Clear();

		SimpleJSON.JSONNode books = root["books"];
		for (int i = 0; i < books.Count; i ++) {
			BookInfo book = new BookInfo();
			book.BookId = books[i]["book_id"].AsInt;
			book.BookName = books[i]["book_name"].Value;
			book.LexiconId = books[i]["lexicon_id"].AsInt;
			book.BookType = books[i]["book_type"].AsInt;
			BookList.Add(book);
		}

		SimpleJSON.JSONNode words = root["words"];
		for (int i = 0; i < words.Count; i ++) {
			WordInfo word = new WordInfo();
			word.WordId = words[i]["word_id"].AsInt;
			word.Word = words[i]["word"].Value;
			word.Ipauk = words[i]["ipauk"].Value;
			word.Ipaus = words[i]["ipaus"].Value;
			word.Explain = words[i]["explain"].Value;
			SimpleJSON.JSONNode sens = words[i]["sentences"];
			for (int j = 0; j < sens.Count; j ++) {
				SentenceInfo sen = new SentenceInfo();
				sen.SenId = sens[j]["sen_id"].AsInt;
				sen.Eng = sens[j]["eng"].Value;
				sen.Chn = sens[j]["chn"].Value;
				word.SenList.Add(sen);
			}
			SimpleJSON.JSONNode mems = words[i]["mems"];
			for (int j = 0; j < mems.Count; j ++) {
				Mnemonic mem = new Mnemonic();
				mem.Id = mems[j]["mem_id"].AsInt;
				mem.Word = word.Word;
				mem.MemType = mems[j]["mem_type"].AsInt;
				mem.Context = mems[j]["context"].Value;
				mem.UserId = mems[j]["user_id"].AsInt;
				mem.UserName = mems[j]["user_name"].Value;
				mem.NickName = mems[j]["nick_name"].Value;
				mem.IsShared = mems[j]["is_shared"].AsInt == 1;
				mem.Used = mems[j]["used"].AsInt;
				mem.OldUsed = mem.Used;
				word.MemList.Add(mem);
			}
			WordList.Add(word);

			WordIdInfo wordId = new WordIdInfo();
			wordId.Word = word.Word.ToLower();
			wordId.WordId = word.WordId;
			wordId.Divide = words[i]["divide"].Value;
			WordIdList.Add(wordId);
		}

		SimpleJSON.JSONNode lessons = root["lessons"];
		for (int i = 0; i < lessons.Count; i ++) {
			LessonInfo lesson = new LessonInfo();
			lesson.BookId = lessons[i]["book_id"].AsInt;
			lesson.LessonId = lessons[i]["lesson_id"].AsInt;
			lesson.LessonName = lessons[i]["lesson_name"].Value;
			lesson.BookPosition = lessons[i]["book_position"].Value;
			lesson.LessonNumber = lessons[i]["lesson_number"].AsInt;
			lesson.BookType = GetBookById(lesson.BookId).BookType;
			for (int j = 0; j < lessons[i]["words"].Count; j ++) {
				LessonInfo.TinyWordInfo twi = new LessonInfo.TinyWordInfo();
				twi.WordId = lessons[i]["words"][j].AsInt;
				lesson.WordList.Add(twi);
			}
			LessonList.Add(lesson);
		}
	}

	public static WordInfo GetWordById(int wordId)
	{
		foreach (WordInfo word in WordList) {
			if (word.WordId == wordId) {
				return word;
			}
		}
		return null;
	}

	public static BookInfo GetBookById(int bookId)
	{
		foreach (BookInfo book in BookList) {
			if (book.BookId == bookId) {
				return book;
			}
		}
		return null;
	}

	// A bookId of 0 means the user's current book.
	public static LessonInfo GetLessonById(int lessonId, int bookId)
	{
		if (bookId == 0) {
			bookId = Global.User.CurrentBookId;
		}
		foreach (LessonInfo lesson in LessonList) {
			if (lesson.LessonId == lessonId && lesson.BookId == bookId) {
				return lesson;
			}
		}
		return null;
	}

	// The word's entry when it has a syllable split, otherwise null.
	public static WordIdInfo FindDivideInWordIdList(string word)
	{
		word = word.ToLower();
		foreach (WordIdInfo wi in WordIdList) {
			if (wi.Word == word && wi.Divide != string.Empty) {
				return wi;
			}
		}
		return null;
	}

	// The current word's aid written by the logged-in user, or null.
	public static Mnemonic FindMemPostByCurrentUser()
	{
		foreach (Mnemonic mem in CurrentWord.MemList) {
			if (mem.UserId == Global.User.UserId) {
				return mem;
			}
		}
		return null;
	}

	// Orders the recorded lessons by box, then by study time.
	public static void SortLessonInBox()
	{
		LessonInBox.Sort((a, b) => a.box_id != b.box_id ? a.box_id.CompareTo(b.box_id) : a.study_time.CompareTo(b.study_time));
	}

	// A lesson can be studied when its review day has come.
	public static void SetLessonAbleStudy()
	{
		foreach (LessonInfo lesson in LessonList) {
			lesson.IsAbleStudy = Global.GetStudyDays(lesson) <= 0;
		}
	}

	// Posts the JSON text as the request body.
	public static WWW POST(string url, SimpleJSON.JSONStr json)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		return new WWW(url, Encoding.UTF8.GetBytes(json.ToString()), headers);
	}
}
