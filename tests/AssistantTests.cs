/*
 * Checks that the Bobo assistant greets the user by name and later speaks on its own, by driving a
 * World built with the assistant enabled and reading the sA animator state and the tTalk text.
 * Global settings are static and outlive each World, so a test that changes them sets them back.
 */
using UnityEngine;
using Xunit;

public class AssistantTests
{
	static World Bobo(string config)
	{
		World w = new World("ENABLEASSISTANT=1\nASSISTANT=AssistantBobo\n" + config);
		// Set after the World is built, so these values replace anything its setup left there.
		Global.UserStatus.BackTimerValidSec = 0;
		Global.UserStatus.AssistantBreakTimes = 0;
		return w;
	}

	static void Said(string state, string line)
	{
		Assert.Equal(state, World.Obj("sA").GetComponent<Animator>().playingState);
		Assert.Equal(line, World.Text("tTalk"));
	}

	[Fact]
	public void WelcomesByNicknameAndSpeaksUpAfterTheIdlePause()
	{
		using (World w = Bobo("")) {
			w.Run("study 1", "wait 20.2");
			Assert.Equal("assistant/BoboAnima/bobo", World.Obj("sA").GetComponent<Animator>().runtimeAnimatorController.name);
			Said("Hello", "小明，你好！今天也一起加油背单词吧！");
			w.Run("wait 40");
			Assert.Equal("您长时间没有操作，计时暂停", World.Text("Message"));
			w.Run("click yesButton", "wait 20.2");
			// The Rest line comes only after the pause message is confirmed and another wait
			// passes.
			Said("Rest", "小明，你去哪儿啦？我在这里等你回来。");
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void WithoutNicknameTheUserNameIsUsedAndLaterEventsFollowInTurnWithTheTitle()
	{
		using (World w = Bobo("NICKNAME=")) {
			Global.User.Title = "学习之星";
			Global.User.TodayValidSec = 3600;
			Global.UserStatus.AssistantStudyHardMode = 1;
			w.Run("study 1", "wait 20.2");
			Said("Hello", "student，你好！今天也一起加油背单词吧！");
			w.Run("wait 20");
			Said("Cheer", "学习满一小时啦，不愧是学习之星！");
			Assert.Empty(Host.Exceptions);
			// Global is static, so the mode is cleared for the tests that follow.
			Global.UserStatus.AssistantStudyHardMode = 0;
		}
	}
}
