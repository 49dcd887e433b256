/*
 * Checks the ModalPanel and ModalWaitting singletons and the hover and drag handlers of report and
 * study objects, all driven through World commands.
 */
using UnityEngine;
using Xunit;

public class DialogTests
{
	[Fact]
	public void ADialogRunsOnlyItsOwnListenerAndTheWaitingPanelHasADefaultText()
	{
		using (World w = new World()) {
			w.Run("scene main");
			int first = 0, second = 0;
			ModalPanel panel = ModalPanel.Instance();
			// The second ChoiceOne replaces the first: its message and button text show, and a
			// click runs only its callback, so listeners must not build up on the yes button.
			panel.ChoiceOne("one", "A", () => first++);
			panel.ChoiceOne("two", "B", () => second++);
			Assert.True(panel.modalPanelObject.activeSelf);
			Assert.False(World.Shown("noButton") || World.Shown("cancelButton"));
			Assert.Equal("two B", World.Text("Message") + " " + World.Text("yesButtonText"));
			w.Run("click yesButton");
			Assert.Equal((0, 1), (first, second));
			Assert.False(panel.modalPanelObject.activeSelf);

			ModalWaitting waiting = ModalWaitting.Instance();
			// An empty message makes the waiting panel show its default loading text.
			waiting.Show("");
			Assert.True(waiting.modalPanelObject.activeSelf);
			Assert.Equal("正在加载数据，请稍候...", World.Text("tMsg"));
			waiting.ClosePanel();
			Assert.False(waiting.modalPanelObject.activeSelf);

			Assert.Contains("Log Click!", w.Run("click LogButton"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void HoverScalesReportButtonsAndTheAssistantWhichFollowsADrag()
	{
		using (World w = new World()) {
			// 1.3 is the hover scale for both the report back button and the sA object in the
			// study scene.
			Vector3 big = new Vector3(1.3f, 1.3f, 1.3f);
			w.Run("scene data", "mouse enter bBack");
			Assert.Equal(big, World.Obj("bBack").transform.localScale);
			w.Run("mouse exit bBack");
			Assert.Equal(Vector3.one, World.Obj("bBack").transform.localScale);

			w.Run("study 1", "mouse enter sA");
			RectTransform sA = (RectTransform)World.Obj("sA").transform;
			Assert.Equal(big, sA.localScale);
			w.Run("mouse exit sA");
			Assert.Equal(Vector3.one, sA.localScale);
			Vector2 start = sA.anchoredPosition;
			// The pointer moves from (100,100) to (150,130) while held, so sA moves by (50,30);
			// after the release, further moves leave it where it is.
			w.Run("mouse move 100 100", "mouse down sA", "mouse move 150 130");
			Assert.Equal(start + new Vector2(50, 30), sA.anchoredPosition);
			w.Run("mouse up sA", "mouse move 300 300");
			Assert.Equal(start + new Vector2(50, 30), sA.anchoredPosition);
			Assert.Empty(Host.Exceptions);
		}
	}
}
