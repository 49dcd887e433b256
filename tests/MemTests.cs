/*
 * Checks the study scene's memory-aid panel: aids shown by type, posting and using the user's own
 * aid, choosing one from the shared list, the order of the automatic pick, and reporting the
 * choice to the server once the word is left. AddUse posts an "add" act to wordmem.php and reads
 * the used count from the reply. SetMem, a non-public study method, is reached by reflection.
 */
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MemTests
{
	// Counts one more use of the aid on the server; returns its count so far.
	static int AddUse(int memId)
	{
		JSONStr json = new JSONStr();
		json.Add("act", "add");
		json.Add("id", "1");
		json.Add("pwd", Global.User.PassWord);
		json.Add("mem_id", memId.ToString());
		// The reply's used field is the aid's count after this add.
		return JSON.Parse(AppData.POST(Global.Server + "wordmem.php", json).text)["used"].AsInt;
	}

	static bool Usable(string button)
	{
		return World.Obj(button).GetComponent<Button>().interactable;
	}

	[Fact]
	public void AidsAreChosenPostedAndTheChoiceIsReportedOnTheNextWord()
	{
		using (World w = new World()) {
			// 2.5 s after the lesson opens, apple shows with its type 3 aid picked automatically.
			w.Run("study 1", "wait 2.5");
			Assert.Equal("词素法:", World.Text("tMemTitle"));
			Assert.Equal("词根 appl- 表示果实：苹果", World.Text("tMemTip"));
			// The button of the aid on show is disabled, so choosing the type 1 aid with bMemH
			// disables bMemH and enables bMemM again.
			Assert.False(Usable("bMemM"));

			w.Run("click bMemH");
			Assert.Equal("谐音法:", World.Text("tMemTitle"));
			Assert.Equal("阿婆（apple）最爱吃苹果", World.Text("tMemTip"));
			Assert.False(Usable("bMemH"));
			Assert.True(Usable("bMemM"));

			w.Run("click bMemU");
			Assert.True(World.Shown("pMemShowU"));
			// With the share toggle off, the aid is posted unshared, yet its poster still sees it
			// in the shared list.
			World.Obj("toMemU").GetComponent<Toggle>().isOn = false;
			w.Run("set iMemU 阿婆的苹果", "click bUPost", "click bUUse");
			AppData.Mnemonic own = AppData.FindMemPostByCurrentUser();
			Assert.Equal("我的记忆法:", World.Text("tMemTitle"));
			Assert.Equal("阿婆的苹果", World.Text("tMemTip"));
			Assert.False(World.Shown("pMemShowU"));

			// Shared type-5 aids and the user's own unshared one, not another user's unshared one.
			w.Run("click bMemN");
			Assert.Equal(new[] { "每天一个苹果，医生远离我", "阿婆的苹果" },
				Host.AllObjects(false).Where(go => go.name == "MemItem(Clone)").Select(go => go.GetComponentsInChildren<Text>().Last().text));
			// Toggles the second list item, the user's own aid, and uses it as the shared pick.
			w.Run("toggle MemItem(Clone) 2", "click bNUse");
			Assert.Equal("网友记忆法:", World.Text("tMemTitle"));
			Assert.Equal("阿婆的苹果", World.Text("tMemTip"));
			Assert.False(World.Shown("pMemShowN"));

			// Two LeftArrows move on to teacher, which reports apple's aid. The own aid's count is
			// then 3, with this call's add included, and aid 1 counts only this add.
			w.Run("key LeftArrow", "key LeftArrow", "wait 0.1");
			Assert.Equal("teacher", AppData.CurrentWord.Word);
			Assert.Equal(3, AddUse(own.Id));
			Assert.Equal(1, AddUse(1));
			// teacher has no type-1 aid.
			w.Run("click bMemH");
			Assert.Equal("暂无:", World.Text("tMemTitle"));
			// Using an own aid that was never posted shows none.
			w.Run("click bMemU", "set iMemU 老师", "click bUUse");
			Assert.Equal("暂无", World.Text("tMemTip"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AutomaticChoiceTakesTypes3421ThenNoneAndAKeptChoiceIsShownByItsType()
	{
		using (World w = new World()) {
			w.Run("study 1", "wait 2.5");
			study s = World.Obj("study").GetComponent<study>();
			MethodInfo setMem = typeof(study).GetMethod("SetMem", BindingFlags.NonPublic | BindingFlags.Instance);
			AppData.WordInfo word = AppData.CurrentWord;
			// Each pass clears UseMemId, lets SetMem pick, then removes the aid it picked. This
			// shows the order types 3, 4, 2, 1, then the none title once no aid is left.
			foreach ((int type, string title) in new[] { (3, "词素法:"), (4, "类比法:"), (2, "联想法:"), (1, "谐音法:"), (0, "暂无:") }) {
				word.UseMemId = 0;
				setMem.Invoke(s, null);
				Assert.Equal(title, World.Text("tMemTitle"));
				AppData.Mnemonic chosen = word.MemList.FirstOrDefault(m => m.Id == word.UseMemId);
				Assert.Equal(type, chosen == null ? 0 : chosen.MemType);
				word.MemList.Remove(chosen);
			}

			// A kept UseMemId of 5 shows that shared aid under the shared title.
			word.UseMemId = 5;
			setMem.Invoke(s, null);
			Assert.Equal("网友记忆法:", World.Text("tMemTitle"));
			Assert.Equal("每天一个苹果，医生远离我", World.Text("tMemTip"));

			word.MemList.Add(new AppData.Mnemonic { Id = 40, MemType = 5, UserId = 1, Context = "自己的" });
			// UseMemId -1 picks the aid whose UserId is the user's, shown under the own title.
			word.UseMemId = -1;
			setMem.Invoke(s, null);
			Assert.Equal("我的记忆法:", World.Text("tMemTitle"));
			Assert.Equal("自己的", World.Text("tMemTip"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
