/*
 * Drives the book scene through World, a test host whose Run takes command strings such as "scene
 * book", "click bJunior" or "toggle item1" and returns the log they produced. The tests check
 * which books are listed and chosen, the lesson record this leaves, and the dialog shown when
 * loading fails. Each World sits in a using block, so its state ends with the test, and each test
 * ends by asserting that Host.Exceptions is empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BookTests
{
	/// <summary>
	/// Reads a list row's label, the first Text found under the named object.
	/// </summary>
	static string Item(string name)
	{
		return World.Obj(name).GetComponentInChildren<Text>().text;
	}

	[Fact]
	public void ListsPermittedBooksOfEnabledLexiconsAndOkLoadsTheChosenBook()
	{
		using (World w = new World()) {
			// Saving lesson 3 of book 30002 first gives that book a record, which choosing it must
			// then load as RecordLesson.
			Global.User.CurrentLesson = AppData.GetLessonById(3, 30002);
			Global.SaveLessonRecord(0);
			// While EnableJunior is off, the junior button does nothing and only logs this; its
			// disabled sprite is checked next.
			Assert.Contains("button bJunior does not respond", w.Run("scene book", "click bJunior"));
			Assert.Equal("book/bookdisable", World.Obj("bJunior").GetComponent<Image>().overrideSprite.name);
			Assert.Equal(("免费体验词汇", "免费快速记忆"), (Item("item0"), Item("item1")));
			w.Run("toggle item1", "click bOk");
			Assert.Equal("main", Scenes.Current);
			Assert.Equal((30002, Global.LEXICON_FREE), (Global.User.CurrentBookId, Global.User.CurrentLexiconId));
			Assert.Equal((30002, 3), (Global.User.RecordLesson.BookId, Global.User.RecordLesson.LessonId));

			// With junior enabled but no permitted junior book the list is empty; after 10001 is
			// permitted, leaving the tab and coming back lists it.
			Global.User.EnableJunior = 1;
			w.Run("scene book", "click bJunior");
			Assert.DoesNotContain(Host.AllObjects(true), go => go.name == "item0");
			Global.User.BookPermissionList.Add(10001);
			w.Run("click bFree", "click bJunior");
			Assert.Equal("初中英语七年级上册", Item("item0"));
			// Cancel returns to main and keeps the book chosen earlier.
			w.Run("click bCancel");
			Assert.Equal(("main", 30002), (Scenes.Current, Global.User.CurrentBookId));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Theory]
	[InlineData(false, "")]
	[InlineData(true, "PASSWORD=000000")]
	public void AFailedLoadShowsTheDialogWhoseButtonClosesBothPanels(bool serverUp, string config)
	{
		// Both rows fail to load: the server down with an empty config, and the server up with
		// only a password set.
		using (World w = new World(config, null, serverUp)) {
			w.Run("scene book", "click bOk");
			GameObject dialog = ModalPanel.Instance().modalPanelObject, waiting = ModalWaitting.Instance().modalPanelObject;
			Assert.True(dialog.activeSelf && waiting.activeSelf);
			Assert.Equal(("加载数据失败，请检查网络后重试", "确定"), (World.Text("Message"), World.Text("yesButtonText")));
			w.Run("click yesButton");
			Assert.False(dialog.activeSelf || waiting.activeSelf);
			Assert.Equal("book", Scenes.Current);
			Assert.Empty(Host.Exceptions);
		}
	}
}
