/*
 * Creating a World runs the startup, which overwrites the version, client, debug and platform
 * fields set beforehand and points the three servers at the local port. Player.Boot then deletes
 * the saved prefs and loads the lesson record saved to the server, with its box and complete
 * words.
 */
using UnityEngine;
using Xunit;

public class StartupTests
{
	[Fact]
	public void InitReadsTheSettingsAndBootLoadsTheSavedRecord()
	{
		Global.MajorVer = Global.MinorVer = Global.RevisionVer = Global.ClientType = Global.DebugMode = 9;
		Global.Platform = Global.PLATFORM_ANDROID;
		using (World w = new World()) {
			string url = "http://127.0.0.1:" + w.Port + "/";
			Assert.Equal(new[] { 4, 30, 0, 1, 1 }, new[] { Global.MajorVer, Global.MinorVer, Global.RevisionVer, Global.ClientType, Global.DebugMode });
			Assert.Equal("win", Global.Platform);
			Assert.Equal((url + "api/word/", url, url + "api/tencent/wordscore.php"), (Global.Server, Global.VoiceServer, Global.ScoreServer));
			Assert.Null(Global.User.RecordLesson);

			AppData.LessonInfo lesson = AppData.GetLessonById(2, 0);
			lesson.BoxId = Global.YELLOWBOX;
			lesson.CompleteWordList.Add(1206);
			Global.User.CurrentLesson = lesson;
			// The saved record has lesson 2 in the yellow box with 1206 complete, which Boot must
			// bring back.
			Assert.Contains("\"error\":0", Global.SaveLessonRecord(0).text);
			// Clearing LessonInBox first shows that the single entry after Boot comes from the
			// reload.
			AppData.LessonInBox.Clear();
			Assert.Contains("PlayerPrefs  DeleteAll", Player.Boot());
			lesson = Global.User.RecordLesson;
			Assert.Equal((2, Global.YELLOWBOX), (lesson.LessonId, lesson.BoxId));
			Assert.Equal(new[] { 1206 }, lesson.CompleteWordList);
			Assert.Single(AppData.LessonInBox);
			Assert.Empty(Host.Exceptions);
		}
	}
}
