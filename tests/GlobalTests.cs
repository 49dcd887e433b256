/*
 * Checks the Global helpers that read server replies and keep user state. They cover loading a
 * book's lesson records, building the review lesson when a book ends, reading post, login and
 * ranking replies, the review schedule, and the daily counters. Most calls go to the World's local
 * server. The reply readers return 0 on success and a negative code on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using Xunit;

public class GlobalTests
{
	/// <summary>
	/// Builds one lesson record object for book 30001 with loop 0 and lesson timer 7; the complete,
	/// array, mem and status strings are copied in unchanged.
	/// </summary>
	static string Rec(int lesson, int box, string complete, string status = "", string array = "", string mem = "")
	{
		return "{\"book_id\":30001,\"lesson_id\":" + lesson + ",\"box_id\":" + box + ",\"study_loop\":0,\"study_time\":\"2024-03-05 10:00:00\",\"lesson_timer\":7,\"complete_word\":\""
			+ complete + "\",\"word_array\":\"" + array + "\",\"word_mem\":\"" + mem + "\",\"word_status\":\"" + status + "\"}";
	}

	[Fact]
	public void LoadBookRecordKeepsTheLatestRecordOfALessonAndSetsTheUnfinishedOne()
	{
		using (World w = new World()) {
			// With this password hash the server refuses the save with error 1. LoadBookRecord
			// gives -1 for that reply and for a blank one, and 0 for an empty lesson list.
			Global.User.PassWord = Global.Md5("000000");
			Global.User.CurrentLesson = AppData.GetLessonById(1, 0);
			string refused = Global.SaveLessonRecord(0).text;
			Assert.Equal(1, JSON.Parse(refused)["error"].AsInt);
			Assert.Equal(new[] { -1, -1, 0 }, new[] { refused, " ", "{\"error\":0,\"lesson_list\":[]}" }.Select(Global.LoadBookRecord));

			// RecordLesson is set first, so the next assert shows that loading moved it to the
			// unfinished lesson 1.
			Global.User.RecordLesson = Global.User.CurrentLesson;
			// Lesson 1 has three records, in boxes 3, 4 and 2, and the box 4 one wins, so its
			// complete, status, array and mem strings fill the lesson. Lesson 2 has a loop 0 and a
			// loop 1 record, and lesson 0 has one record per book.
			Assert.Equal(0, Global.LoadBookRecord("{\"error\":0,\"lesson_list\":[" + string.Join(",", Rec(0, 2, "none", "1205,0,2,0;"), Rec(0, 5, "all").Replace("30001", "30002"),
				Rec(1, 3, "1201,", "1201,2,1,5;"), Rec(1, 4, "1201,1202,", "1201,3,1,6;", "1203,", "1204,"), Rec(1, 2, "1203,"), Rec(2, 4, "all"),
				Rec(2, 3, "all").Replace("\"study_loop\":0", "\"study_loop\":1")) + "]}"));
			AppData.LessonInfo l1 = AppData.GetLessonById(1, 0), l0 = AppData.GetLessonById(0, 0);
			Assert.Same(l1, Global.User.RecordLesson);
			Assert.Equal((4, 7), (l1.BoxId, l1.LessonTimer));
			Assert.Equal(new[] { 1201, 1202 }, l1.CompleteWordList);
			Assert.Equal(new[] { 1203, 1204 }, l1.DifficultVocabulary.Concat(l1.FocusList));
			AppData.LessonInfo.TinyWordInfo t = l1.WordList.Single(x => x.WordId == 1201);
			// A status entry reads as id, right times, wrong times and mem id, so "1201,3,1,6;"
			// gives 3, 1 and 6, and mem id 6 also becomes the word's UseMemId.
			Assert.Equal((3, 1, 6, 6), (t.RightTimes, t.WrongTimes, t.MemId, AppData.GetWordById(1201).UseMemId));
			// A complete string of "all" leaves the complete list empty.
			Assert.Empty(AppData.GetLessonById(2, 0).CompleteWordList);
			// A later loop's record replaces the earlier loop's, whatever their boxes.
			Assert.Equal((3, 1), (AppData.GetLessonById(2, 0).BoxId, AppData.GetLessonById(2, 0).StudyLoop));
			Assert.Equal("免费体验词汇难点单词汇总", l0.LessonName);
			// The review lesson's status string "1205,0,2,0;" becomes its word list.
			Assert.Equal(new[] { 1205 }, l0.WordList.Select(x => x.WordId));
			// Each book's review lesson takes its own record.
			Assert.Equal((2, 5), (l0.BoxId, AppData.GetLessonById(0, 30002).BoxId));
			// There are four boxed entries: lesson 0 of each book, lesson 1 and lesson 2.
			Assert.Equal(4, AppData.LessonInBox.Count);
		}
	}

	[Fact]
	public void EndBookAddsTheReviewLessonOfTheWrongWords()
	{
		using (World w = new World()) {
			// Word index 1, 1202, gets two wrong answers, and the lesson is saved with argument 1.
			// EndBook then puts the wrong words into review lesson 0 in the white box.
			Global.User.CurrentLesson = AppData.GetLessonById(1, 0);
			Global.User.CurrentLesson.WordList[1].WrongTimes = 2;
			Global.SaveLessonRecord(1);
			JSONStr end = new JSONStr();
			end.Add("act", "end");
			end.Add("id", "1");
			end.Add("pwd", Global.User.PassWord);
			end.Add("book", "30001");
			// An error reply returns -1 before any lesson is changed.
			Assert.Equal(-1, Global.EndBook("{\"error\":1}"));
			Assert.Equal(0, Global.EndBook(AppData.POST(Global.Server + "userstudy.php", end).text));
			AppData.LessonInfo review = AppData.GetLessonById(0, 0);
			Assert.Equal(Global.WHITEBOX, review.BoxId);
			Assert.Equal(new[] { 1202 }, review.WordList.Select(x => x.WordId));

			// A second book end adds lesson 2's wrong word 1206 to the review lesson, which keeps
			// 1202; the order isn't fixed, hence the sort.
			Global.User.CurrentLesson = AppData.GetLessonById(2, 0);
			Global.User.CurrentLesson.WordList[0].WrongTimes = 1;
			Global.SaveLessonRecord(1);
			Global.EndBook(AppData.POST(Global.Server + "userstudy.php", end).text);
			Assert.Equal(new[] { 1202, 1206 }, AppData.GetLessonById(0, 0).WordList.Select(x => x.WordId).OrderBy(x => x));
		}
	}

	[Fact]
	public void RepliesOfPostMemLoginAndTheRankingsAreReadByTheirRules()
	{
		// Only the mnemonic whose UserId matches User.UserId (1) takes the number from a reply, so
		// the last numeric reply, 42, becomes its Id. The reply "-1" returns -1 and the non-number
		// "x" returns -2.
		AppData.Mnemonic own = new AppData.Mnemonic { UserId = 1 };
		AppData.CurrentWord = new AppData.WordInfo();
		AppData.CurrentWord.MemList.AddRange(new[] { new AppData.Mnemonic { UserId = 2, Id = 3 }, own });
		Global.User.UserId = 1;
		Assert.Equal(new[] { 0, 0, -1, -2 }, new[] { "0", "42", "-1", "x" }.Select(Global.PostMem));
		Assert.Equal(42, own.Id);
		// Login returns 0 for both "0" and "1" and -1 for a JSON object.
		Assert.Equal(new[] { 0, 0, -1 }, new[] { "0", "1", "{}" }.Select(Global.Login));
		Assert.Equal("e10adc3949ba59abbe56e057f20f883e", Global.Md5("123456"));

		// Each ranking loader returns -1 for the bare number "3" and accepts the array twice. Its
		// list still ends with one entry, so a load replaces the list instead of adding to it.
		string bar = "[{\"name\":\"a\",\"value\":1.5,\"rank\":2,\"total\":9}]";
		Func<string, int>[] loads = { Global.LoadUserBar, Global.LoadUserClassBar, Global.LoadUserSchoolBar };
		List<Global.User.SheetBar>[] lists = { Global.User.SheetBarList, Global.User.SheetClassBarList, Global.User.SheetSchoolBarList };
		for (int i = 0; i < 3; i++) {
			Assert.Equal(new[] { -1, 0, 0 }, new[] { "3", bar, bar }.Select(loads[i]));
			Global.User.SheetBar b = lists[i].Single();
			Assert.Equal(("a", 1.5f, 2, 9), (b.name, b.value, b.rank, b.total));
		}
	}

	/// <summary>
	/// Each row gives GetStudyDays' result for a lesson studied daysAgo days before today. For book
	/// type 0, loop 0: box 3 after 5 days gives 0, box 4 today gives 1, box 6 after 2 days gives 4.
	/// Book type 1, loop 1, box 6 after 7 days gives -1.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 3, 5, 0)]
	[InlineData(0, 0, 4, 0, 1)]
	[InlineData(0, 0, 5, 0, 2)]
	[InlineData(1, 1, 4, 1, 0)]
	[InlineData(0, 1, 5, 1, 1)]
	[InlineData(0, 0, 6, 2, 4)]
	[InlineData(1, 0, 5, 0, 1)]
	[InlineData(1, 1, 6, 7, -1)]
	public void ReviewIsDueByBoxAndBookType(int bookType, int loop, int box, int daysAgo, int due)
	{
		AppData.LessonInfo lesson = new AppData.LessonInfo { BookType = bookType, StudyLoop = loop, BoxId = box, StudyTime = DateTime.Today.AddDays(-daysAgo) };
		Assert.Equal(due, Global.GetStudyDays(lesson));
	}

	[Fact]
	public void ARememberedWordCountsOnceUntilTheDayIsResetAndVoicesAreListed()
	{
		// 1201 is marked remembered and 1202 not. Only 1201 is counted, once, though it is added
		// twice; 1202 and 1203, which is outside the study list, are not counted.
		AppData.StudyWordList.Clear();
		AppData.StudyWordList.AddRange(new[] { 1201, 1202 });
		WordSort.InitWord(new AppData.LessonInfo(), 0);
		WordSort.SetResult(1201, true);
		WordSort.SetResult(1202, false);
		Global.User.ConvertWordList.Clear();
		Global.UserStatisticReset();
		foreach (int id in new[] { 1201, 1202, 1201, 1203 }) {
			Global.AddConvertWord(id);
		}
		Assert.Equal((1, 1201), (Global.User.TodayConvertWord, Global.User.ConvertWordList.Single()));
		Global.User.TodayLearnWord = Global.User.TodayStudySec = 5;
		// A second reset clears today's convert, learn and study-second counters.
		Global.UserStatisticReset();
		Assert.Equal((0, 0, 0), (Global.User.TodayConvertWord, Global.User.TodayLearnWord, Global.User.TodayStudySec));

		// CreateVoiceList lists the three voices by name. LoadCorrectVoice keeps a known name and
		// gives the first listed voice for an unknown one.
		Global.VoiceList.Clear();
		Global.CreateVoiceList();
		Assert.Equal(new[] { "bridget", "kate", "paul" }, Global.VoiceList.Select(v => v.VoiceName));
		Assert.Equal(("paul", "bridget"), (Sound.LoadCorrectVoice("paul"), Sound.LoadCorrectVoice("nobody")));
	}
}
