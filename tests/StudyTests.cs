/*
 * Checks the study scene's recognition mode and how a round ends. This covers answers by buttons,
 * keys and timeout, focus marks, the idle pause dialog, saving a lesson into its next box, the
 * return of a wrong word, the review lesson at book end, and SetLessonComplete's box rules. Until
 * steps frames until a panel shows. Lesson presets a lesson's box, loop and complete words. Call
 * runs a non-public study method on a new component.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StudyTests
{
	// Runs 20 ms frames until the object shows (at most 10 s).
	internal static void Until(World w, string name)
	{
		// 500 frames of 0.02 s is 10 s; if the object never shows, it returns anyway and the next
		// assertion fails.
		for (int i = 0; i < 500 && !World.Shown(name); i++) {
			w.Run("wait 0.02");
		}
	}

	// The lesson set to a box and loop, with the given words already complete.
	internal static AppData.LessonInfo Lesson(int id, int box, int loop, params int[] done)
	{
		AppData.LessonInfo l = AppData.GetLessonById(id, 0);
		l.BoxId = box;
		l.StudyLoop = loop;
		// AddRange adds to the words already complete instead of replacing them.
		l.CompleteWordList.AddRange(done);
		return l;
	}

	internal static object Call(string method, params object[] args)
	{
		// Each call makes a new GameObject named "s" with a study component, so the result depends
		// only on the arguments.
		return typeof(study).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new GameObject("s").AddComponent<study>(), args);
	}

	static ModalPanel Dialog()
	{
		return World.Obj("ModalPanel").GetComponent<ModalPanel>();
	}

	static bool Playing(string source)
	{
		return World.Obj(source).GetComponent<AudioSource>().isPlaying;
	}

	[Fact]
	public void RecognisesWordsByButtonsKeysAndTimeoutMarksFocusAndPausesWhenIdle()
	{
		using (World w = new World()) {
			AppData.LessonInfo l = AppData.GetLessonById(1, 0);
			w.Run("study 1");
			Until(w, "pShow");
			Assert.Equal("apple", string.Concat(World.Obj("pWord").GetComponentsInChildren<Text>().Select(t => t.text)));
			// The recognition countdown starts at 5 and drops by one each second.
			Assert.Equal("5", World.Text("tSec"));
			w.Run("wait 1");
			Assert.Equal("4", World.Text("tSec"));
			w.Run("click bFocus");
			Assert.Equal("study/focused", World.Obj("bFocus").GetComponent<Image>().overrideSprite.name);
			Assert.Contains(1201, l.FocusList);
			// UpArrow plays the word's sound again.
			w.Run("key UpArrow");
			Assert.True(Playing("WordSource"));

			w.Run("click bYes");
			Assert.True(World.Shown("pExplain"));
			Assert.Equal("n. 苹果\rn. 苹果树", World.Text("tExplain"));
			Assert.Equal("[ˈæpl]", World.Text("tIpa"));
			Assert.Equal("我每天吃一个苹果。\nI eat an apple every day.", World.Text("tSen1"));
			// Alpha1 and Alpha2 play the first and second example sentences.
			w.Run("key Alpha1");
			Assert.True(Playing("Sen1Source"));
			w.Run("key Alpha2");
			Assert.True(Playing("Sen2Source"));
			w.Run("click bRight");
			Assert.Contains(1201, l.CompleteWordList);

			Until(w, "pShow");
			Assert.Equal("teacher", AppData.CurrentWord.Word);
			Assert.Equal("study/focus", World.Obj("bFocus").GetComponent<Image>().overrideSprite.name);
			// RightArrow answers that the word is unknown, so a tip shows and the word goes into
			// the difficult list.
			w.Run("key RightArrow");
			Assert.True(World.Shown("pPass"));
			Assert.Equal("请仔细记忆这个单词", World.Text("tPass"));
			Assert.Contains(1202, l.DifficultVocabulary);
			w.Run("key Return");

			Until(w, "pShow");
			Assert.Equal("light", AppData.CurrentWord.Word);
			// Letting the 5 s run out shows the timeout tip; bPass closes it.
			w.Run("wait 5");
			Assert.Equal("0", World.Text("tSec"));
			Assert.True(World.Shown("pPass"));
			Assert.Equal("超时!", World.Text("tPass"));
			w.Run("click bPass");

			Until(w, "pShow");
			// LeftArrow opens the explanation, and bWrong then counts a wrong time.
			w.Run("key LeftArrow");
			Assert.True(World.Shown("pExplain"));
			w.Run("click bWrong");
			Assert.True(World.Shown("pPass"));
			Assert.Equal(1, l.WordList.Find(t => t.WordId == 1204).WrongTimes);
			w.Run("key Space");
			Assert.Equal("ambulance", AppData.CurrentWord.Word);

			// No dialog at 59 s and the pause dialog after 60.2 s. The pause sets BackTimerStatus
			// to 0 and confirming sets it back to 1.
			w.Run("wait 59");
			Assert.False(Dialog().modalPanelObject.activeSelf);
			w.Run("wait 1.2");
			Assert.True(Dialog().modalPanelObject.activeSelf);
			Assert.Equal("您长时间没有操作，计时暂停", Dialog().Message.text);
			Assert.Equal(0, Global.UserStatus.BackTimerStatus);
			w.Run("click yesButton");
			Assert.False(Dialog().modalPanelObject.activeSelf);
			Assert.Equal(1, Global.UserStatus.BackTimerStatus);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void FirstBoxTwoPassIsSavedAndContinuesAsBoxThreeAndBackReturnsToMain()
	{
		using (World w = new World()) {
			// Lesson 2 in box 2 with three words complete leaves only 1209, so two LeftArrows
			// finish the round. The round is saved and moves to box 3 with all four words queued
			// again.
			AppData.LessonInfo l = Lesson(2, 2, 0, 1206, 1207, 1208);
			w.Run("study 2");
			Until(w, "pShow");
			w.Run("key LeftArrow", "key LeftArrow");
			Until(w, "pEnd");
			Assert.Contains("您今日掌握单词为", World.Text("tEndTip"));
			Assert.False(World.Shown("bEndBack"));
			Assert.False(World.Obj("ModalWaitting").GetComponent<ModalWaitting>().modalPanelObject.activeSelf);
			Assert.Equal(3, l.BoxId);
			Assert.Equal(3, Global.User.CurrentBoxId);
			Assert.Contains(AppData.LessonInBox, t => t.lesson_id == 2 && t.box_id == 3);
			Assert.Equal(new[] { 1206, 1207, 1208, 1209 }, AppData.StudyWordList);

			// Continue starts box 3 as spelling with back hidden; after Return, back leads to main
			// with this lesson as the record in box 3.
			w.Run("click bContinue");
			Until(w, "pSpell");
			Assert.Equal("请正确拼写单词", World.Text("tSpell"));
			Assert.False(World.Shown("bBack"));
			w.Run("key Return", "click bBack", "wait 0.5");
			Assert.Equal("main", Scenes.Current);
			Assert.Same(l, Global.User.RecordLesson);
			Assert.Equal(3, l.BoxId);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AnAnswerGivenWhileTheWordPlaysIsNotAskedAgain()
	{
		using (World w = new World()) {
			// RightArrow at 1.2 s, while the word still plays, answers it, and 2 s later the word
			// isn't shown again.
			w.Run("study 1", "wait 1.2", "key RightArrow");
			Assert.True(World.Shown("pPass"));
			w.Run("wait 2");
			Assert.False(World.Shown("pShow"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void ARoundEndsWithItsSummaryWhenTheServerAnswersNotFound()
	{
		using (World w = new World()) {
			Lesson(2, 2, 0, 1206, 1207, 1208);
			w.Run("study 2");
			Until(w, "pShow");
			// The server is changed after the lesson loads, so only the end-of-round save meets
			// the not-found path.
			Global.Server = "http://127.0.0.1:" + w.Port + "/none?";
			w.Run("key LeftArrow", "key LeftArrow");
			Until(w, "pEnd");
			Assert.True(World.Shown("bContinue"));
			Assert.False(World.Obj("ModalWaitting").GetComponent<ModalWaitting>().modalPanelObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AWrongWordComesBackAfterTheOthersAndTheRoundEndsWithAllComplete()
	{
		using (World w = new World()) {
			// Loop 1 with 1209 complete. RightArrow on book makes it wrong, so it comes back after
			// happy and Monday.
			AppData.LessonInfo l = Lesson(2, 2, 1, 1209);
			w.Run("study 2");
			string seen = string.Empty;
			foreach (string answer in new[] { "key RightArrow", "key LeftArrow", "key LeftArrow", "key LeftArrow" }) {
				Until(w, "pShow");
				seen += AppData.CurrentWord.Word + " ";
				// A RightArrow is followed by Return to close its tip; after a LeftArrow, a second
				// LeftArrow confirms the word.
				w.Run(answer, answer == "key RightArrow" ? "key Return" : "key LeftArrow");
			}
			Assert.Equal("book happy Monday book ", seen);
			Assert.True(World.Shown("pEnd"));
			Assert.StartsWith("您今日使用时间为", World.Text("tEndTip"));
			Assert.Equal(new[] { 1206, 1207, 1208, 1209 }, l.CompleteWordList.OrderBy(x => x));
			Assert.Equal(1, l.WordList.Find(t => t.WordId == 1206).WrongTimes);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void BackFromTheSummaryOfTheBooksLastLessonGetsTheReviewLesson()
	{
		using (World w = new World()) {
			// Lesson 1 is in loop 1 with nothing complete, and lesson 2 leaves 1209. The
			// RightArrow on 1209 makes it the review lesson's only word, so no continue is
			// offered.
			Lesson(1, 2, 1);
			Lesson(2, 2, 1, 1206, 1207, 1208);
			w.Run("study 2");
			Until(w, "pShow");
			w.Run("key RightArrow", "key Return");
			Until(w, "pShow");
			w.Run("key LeftArrow", "key LeftArrow");
			Assert.True(World.Shown("pEnd"));
			Assert.False(World.Shown("bContinue"));
			w.Run("click bEndBack", "wait 0.5");
			Assert.True(World.Shown("pReview"));
			Assert.False(World.Shown("pEnd"));
			AppData.LessonInfo review = AppData.GetLessonById(0, 0);
			Assert.Equal(new[] { 1209 }, review.WordList.Select(t => t.WordId));
			Assert.Equal(2, review.BoxId);
			Assert.Equal("免费体验词汇难点单词汇总", review.LessonName);
			w.Run("click bReview", "wait 0.1");
			Assert.Equal("main", Scenes.Current);
			Assert.Empty(Host.Exceptions);
		}
	}

	/// <summary>
	/// Rows read book type, loop, box, hard, next box. For type 0, loop 0 the boxes go 2→3, 4→5,
	/// 5→6 and 6→3. Type 1, loop 0 goes from 4 to 6, but to 5 when the word is hard. Loop 1 goes
	/// from 2 to 4, or to 3 when hard.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 2, false, 3)]
	[InlineData(0, 0, 4, false, 5)]
	[InlineData(0, 0, 5, false, 6)]
	[InlineData(0, 0, 6, false, 3)]
	[InlineData(1, 0, 2, false, 4)]
	[InlineData(1, 0, 4, false, 6)]
	[InlineData(1, 0, 4, true, 5)]
	[InlineData(0, 1, 2, false, 4)]
	[InlineData(0, 1, 2, true, 3)]
	[InlineData(0, 1, 4, false, 6)]
	[InlineData(0, 1, 4, true, 5)]
	[InlineData(1, 1, 3, false, 4)]
	[InlineData(1, 1, 4, false, 6)]
	public void SetLessonCompleteMovesTheLessonOn(int bookType, int loop, int box, bool hard, int next)
	{
		AppData.LessonInfo l = new AppData.LessonInfo { BookType = bookType, StudyLoop = loop, BoxId = box };
		l.CompleteWordList.Add(1);
		// A hard word is in the difficult list in loop 0 and in the focus list in loop 1.
		if (hard) {
			(loop == 0 ? l.DifficultVocabulary : l.FocusList).Add(1);
		}
		Call("SetLessonComplete", l);
		Assert.Equal(next, l.BoxId);
		// The complete list is always emptied, whatever box comes next.
		Assert.Empty(l.CompleteWordList);
	}
}
