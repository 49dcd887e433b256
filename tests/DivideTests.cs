/*
 * Checks how the study scene splits a word by its divide string into parts, each built from prefab
 * letter objects, and how the animation panel rebuilds those parts one by one. Parts lists a
 * part's children as prefab:letter pairs with "(Clone)" removed. Words counts the parts under
 * pWord. The theory shows that splitting needs EnableDivide on and a divide string that GenDivide
 * accepts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DivideTests
{
	// Each part's children as prefab:letter, e.g. "StudyChar:t".
	static string Parts(string parent, string part)
	{
		Transform t = World.Obj(parent).transform.Find(part);
		return string.Join(" ", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject)
			.Select(go => go.name.Replace("(Clone)", "") + ":" + go.GetComponent<Text>().text));
	}

	static int Words()
	{
		Transform t = World.Obj("pWord").transform;
		// Only children whose names start with "Word" count, so pWord's other children are left
		// out.
		return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).name.StartsWith("Word"));
	}

	[Fact]
	public void SplitsTeacherIntoRaisedUnderlinedAndIpaPartsAndAnimatesThem()
	{
		// ENABLEANIMA=1 in the config turns on the animation that the waits below step through.
		using (World w = new World("ENABLEANIMA=1\n")) {
			// Marking 1201 complete makes the lesson open on 1202, teacher, whose divide string
			// the rows below test.
			StudyTests.Lesson(1, 2, 0, 1201);
			w.Run("study 1");
			Assert.Equal(2, Words());
			// The first part holds plain, phonetic-marked and double-lined letters and ends with
			// its phonetic; the second holds single-lined e and plain r and sits raised at y 60.
			Assert.Equal("StudyChar:t StudyIpaChar:e StudyIpaChar:a StudyCharDoubleLine:c StudyCharDoubleLine:h StudyIpa:/iː/", Parts("pWord", "Word0"));
			Assert.Equal("StudyCharSingleLine:e StudyChar:r", Parts("pWord", "Word1"));
			Assert.Equal(60, ((RectTransform)World.Obj("pWord").transform.Find("Word1")).anchoredPosition.y);
			// At 1.2 s only the first part is animated, without its phonetic; 0.6 s later the
			// second appears at the same height as in pWord.
			w.Run("wait 1.2");
			Assert.True(World.Shown("pAnima"));
			Assert.Equal("StudyChar:t StudyIpaChar:e StudyIpaChar:a StudyCharDoubleLine:c StudyCharDoubleLine:h", Parts("pAnima", "Anima0"));
			Assert.Null(World.Obj("pAnima").transform.Find("Anima1"));
			w.Run("wait 0.6");
			Assert.Equal(60, ((RectTransform)World.Obj("pAnima").transform.Find("Anima1")).anchoredPosition.y);
			w.Run("key Space");
			Assert.False(World.Shown("pAnima"));
			StudyTests.Until(w, "pShow");
			// Letter sounds: the study flow itself never reaches its per-letter branch.
			AudioSource letter = World.Obj("CharacterSource").GetComponent<AudioSource>();
			// LoadChar picks the clip for the letter from the kate voice's char folder.
			Sound.LoadChar(letter, "x");
			Assert.Equal("audio/kate/char/x", letter.clip.name);
			Assert.Empty(Host.Exceptions);
		}
	}

	/// <summary>
	/// A well-formed string splits teacher into 2 parts and GenDivide returns 0. A malformed one
	/// returns -1 and leaves the 7 letters as separate parts. With EnableDivide 0 the word also
	/// stays 7 letters, though GenDivide still returns 0 for the string.
	/// </summary>
	[Theory]
	[InlineData(1, "t/ea/iː/c,,h,,[e,r]", 0, 2)]
	[InlineData(1, "t/ea/ch,[er]", -1, 7)]
	[InlineData(0, "t/ea/iː/c,,h,,[e,r]", 0, 7)]
	public void TeacherIsSplitOnlyWhenDivideIsEnabledAndWellFormed(int enable, string divide, int result, int parts)
	{
		using (World w = new World()) {
			Global.User.EnableDivide = enable;
			AppData.WordIdList.Find(x => x.WordId == 1202).Divide = divide;
			StudyTests.Lesson(1, 2, 0, 1201);
			w.Run("study 1");
			Assert.Equal(parts, Words());
			// GenDivide runs on a new study component, so its result depends on the string alone.
			Assert.Equal(result, StudyTests.Call("GenDivide", divide));
			Assert.Empty(Host.Exceptions);
		}
	}
}
