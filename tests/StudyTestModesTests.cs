/*
 * Checks the spelling, guessing and fill-in modes of the study scene, reached by putting lesson 1
 * in boxes 3, 4 and 5, and the private CheckSenBracket. Passed asserts that the pass panel shows
 * the given tip.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StudyTestModesTests
{
	static void Passed(string tip)
	{
		Assert.True(World.Shown("pPass"));
		Assert.Equal(tip, World.Text("tPass"));
	}

	[Fact]
	public void SpellsWithBlanksByKeysAndBackspaceAndFailsOnTimeoutThreeErrorsOrGivingUp()
	{
		using (World w = new World()) {
			Global.DebugMode = 0;
			AppData.LessonInfo l = StudyTests.Lesson(1, 3, 0);
			w.Run("study 1");
			StudyTests.Until(w, "pSpell");
			string blanks = World.Text("tWord");
			// Box 3 hides three letters of apple with a 30 s limit; typing z fills one blank and
			// Backspace clears it again.
			Assert.Equal(3, blanks.Count(c => c == '_'));
			Assert.Equal("30", World.Text("tSec"));
			Assert.Equal("请正确拼写单词", World.Text("tSpell"));
			w.Run("type z");
			Assert.Equal(2, World.Text("tWord").Count(c => c == '_'));
			w.Run("key Backspace");
			Assert.Equal(blanks, World.Text("tWord"));
			// Fills each blank with its letter of apple through the on-screen letter buttons.
			for (int i = 0; i < blanks.Length; i++) {
				if (blanks[i] == '_') {
					w.Run("click b" + char.ToUpper("apple"[i]));
				}
			}
			Passed("拼写正确");
			Assert.Contains(1201, l.CompleteWordList);

			w.Run("key Return");
			StudyTests.Until(w, "pSpell");
			// Waiting out the 30 s fails the word and adds 1202 to the difficult list.
			w.Run("wait 30");
			Assert.Equal("0", World.Text("tSec"));
			Passed("超时！");
			Assert.Contains(1202, l.DifficultVocabulary);

			w.Run("key Return");
			StudyTests.Until(w, "pSpell");
			blanks = World.Text("tWord");
			// Each three-letter wrong try counts an error and resets the blanks; the third shows
			// the whole word, light, and counts one wrong time.
			w.Run("type zzz");
			Assert.Equal("错误一次,请正确拼写", World.Text("tSpell"));
			Assert.Equal(blanks, World.Text("tWord"));
			w.Run("type zzz");
			Assert.Equal("错误两次,请正确拼写", World.Text("tSpell"));
			w.Run("type zzz");
			Assert.Equal("light", World.Text("tWord"));
			Passed("三次拼写错误");
			Assert.Equal(1, l.WordList.Find(t => t.WordId == 1203).WrongTimes);

			w.Run("key Return");
			StudyTests.Until(w, "pSpell");
			// DownArrow gives up: the word is shown and added to the difficult list.
			w.Run("key DownArrow");
			Assert.Equal("look after", World.Text("tWord"));
			Passed("请仔细记忆这个单词");
			Assert.Contains(1204, l.DifficultVocabulary);
			Assert.Empty(Host.Exceptions);
		}
	}

	/// <summary>
	/// Box 4 blanks the whole word; box 5 blanks it inside its example sentence.
	/// </summary>
	[Theory]
	[InlineData(4, "_____")]
	[InlineData(5, "I eat an _____ every day.")]
	public void GuessAndFillBlankTheWholeWordOrItsBracketInTheSentence(int box, string blanks)
	{
		using (World w = new World()) {
			AppData.LessonInfo l = StudyTests.Lesson(1, box, 0);
			w.Run("study 1");
			StudyTests.Until(w, "pSpell");
			Assert.Equal(blanks, World.Text("tWord"));
			w.Run("type apple");
			Passed("拼写正确");
			Assert.Contains(1201, l.CompleteWordList);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void FillFindsTheWordInItsSentenceOrFallsBackToTheWordAndChecksBrackets()
	{
		using (World w = new World()) {
			StudyTests.Lesson(1, 5, 0, 1201);
			w.Run("study 1");
			StudyTests.Until(w, "pSpell");
			// teacher is found in its sentence and blanked there, with the translation shown and
			// the sentence audio playing.
			Assert.Equal("Our _______ is very kind.", World.Text("tWord"));
			Assert.Equal("我们的老师很和蔼。", World.Text("tExplain"));
			Assert.Equal("请正确补全句子里的空白.", World.Text("tSpell"));
			Assert.True(World.Obj("Sen1Source").GetComponent<AudioSource>().isPlaying);
			w.Run("type teacher");
			Passed("拼写正确");
			w.Run("key Return");

			StudyTests.Until(w, "pSpell");
			// light is shown as a word with its first letter and its word audio playing, and
			// "ight" completes it.
			Assert.Equal("l____", World.Text("tWord"));
			Assert.True(World.Obj("WordSource").GetComponent<AudioSource>().isPlaying);
			w.Run("type ight");
			Passed("拼写正确");
			w.Run("key Return");

			// A sentence shows no phonetics, not even the previous word's.
			StudyTests.Until(w, "pSpell");
			// A two-word blank in the sentence, with the phonetic text left empty.
			Assert.Equal(("Can you ____ _____ my dog?", ""), (World.Text("tWord"), World.Text("tIpa")));
			Assert.Empty(Host.Exceptions);
		}
		// CheckSenBracket returns 0 for flat, balanced brackets, -1 for nested ones, -2 for a
		// close with no open, and -3 for an open that never closes.
		Assert.Equal(0, StudyTests.Call("CheckSenBracket", "I [like] [it]"));
		Assert.Equal(-1, StudyTests.Call("CheckSenBracket", "[a [b]]"));
		Assert.Equal(-2, StudyTests.Call("CheckSenBracket", "a] b"));
		Assert.Equal(-3, StudyTests.Call("CheckSenBracket", "[a"));
	}
}
