/*
 * Drives the word-study scene through the voice-recording step and checks the score, remark and
 * next-action buttons the learner gets. Speak writes the microphone clip. Each test builds a
 * World, runs player commands such as study, wait, key and click, then reads UI objects by name.
 * ScoreRules bypasses the microphone and the scoring service: it sets the private MicScore and
 * MicTimes fields by reflection and calls StateRecScore directly.
 */
using System;
using System.Reflection;
using NAudio.Wave;
using UnityEngine;
using Xunit;

public class VoiceTests
{
	// What the microphone hears: two seconds of a steady tone of the given loudness (0 is silence).
	static void Speak(float amplitude)
	{
		// The relative path lands in the World's temporary working folder, so a World must already
		// exist; the file can be rewritten between recordings in one test.
		using (WaveFileWriter writer = new WaveFileWriter("voice.wav", new WaveFormat(16000, 16, 1))) {
			for (int i = 0; i < 32000; i++) {
				// 32000 samples at 16000 Hz make two seconds; a step of 0.17 radians per sample
				// gives a tone near 433 Hz, and amplitude 0 writes all-zero samples.
				writer.WriteSample(amplitude * (float)Math.Sin(i * 0.17));
			}
		}
	}

	[Fact]
	public void ASilentRecordingIsAnErrorToRetryAndALoudOneScoresAndCountsAsRight()
	{
		using (World w = new World("", "voice.wav")) {
			Speak(0);
			// After 2.5 seconds of study the recording panel pRecShow replaces pShow.
			w.Run("study 1", "wait 2.5");
			Assert.True(World.Shown("pRecShow"));
			Assert.False(World.Shown("pShow"));
			w.Run("click bRecStart");
			Assert.True(World.Shown("bRecStop"));
			Assert.False(World.Shown("bRecStart"));
			w.Run("wait 1", "key Space", "wait 0.1");
			// A silent clip gives a red 0 and the error remark, and the learner can only record
			// again.
			Assert.Equal("<color=red>0</color>", World.Text("tRecScore"));
			Assert.Equal("评测出错，重来一遍", World.Text("tRecRemark"));
			Assert.True(World.Shown("bRecAgain"));
			Assert.False(World.Shown("bRecScore"));

			Speak(0.5f);
			// The second attempt starts from bRecAgain and ends with bRecStop instead of Space;
			// the loud tone scores a blue 100.
			w.Run("click bRecAgain", "wait 1.2", "key Space", "wait 1", "click bRecStop", "wait 0.1");
			Assert.Equal("<color=blue>100</color>", World.Text("tRecScore"));
			Assert.Equal("你的发音太棒了！", World.Text("tRecRemark"));
			Assert.StartsWith("apple - 分数:<color=blue>100</color>", World.Text("tScoreInfo"));
			w.Run("click bRecScore");
			// Going on marks word 1201 (apple) complete and moves to the next word.
			Assert.Contains(1201, Global.User.CurrentLesson.CompleteWordList);
			Assert.Equal("teacher", AppData.CurrentWord.Word);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void NoScoreFromTheServiceShowsZeroAndAsksAgain()
	{
		using (World w = new World("", "voice.wav")) {
			Speak(0.5f);
			w.Run("study 1", "wait 2.5", "key Space", "wait 1");
			// The server stops after the clip is recorded, so no score comes back; the expected 0
			// has no colour tag, unlike the silent case.
			w.Server.Stop();
			w.Run("key Space", "wait 0.1");
			Assert.Equal("0", World.Text("tRecScore"));
			Assert.Equal("评测出错，重来一遍", World.Text("tRecRemark"));
			Assert.True(World.Shown("bRecAgain"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Theory]
	[InlineData("USERGROUP=3", "voice.wav", true)]
	[InlineData("", "voice.wav", false)]
	[InlineData("", null, true)]
	public void RecordingNeedsAMicrophoneAGroupUpTo2AndTheWordsClip(string config, string mic, bool serverUp)
	{
		// Each row breaks one condition from the test name: group 3, no server, or no microphone
		// file; any of them keeps the plain pShow panel.
		using (World w = new World(config, mic, serverUp)) {
			w.Run("study 1", "wait 2.5");
			Assert.False(World.Shown("pRecShow"));
			Assert.True(World.Shown("pShow"));
		}
	}

	// MicScore, MicTimes → the remark and whether the learner may go on (else must record again).
	[Fact]
	public void ScoreRules()
	{
		using (World w = new World()) {
			w.Run("study 1", "wait 2.5");
			study s = World.Obj("study").GetComponent<study>();
			foreach ((int score, int times, string remark, bool goOn) in new[] {
				(90, 0, "你的发音太棒了！", true), (89, 0, "发音不错！", true), (60, 0, "发音不错！", true),
				(59, 0, "发音较差，重来一遍", false), (30, 1, "发音较差，下次好好发挥", true),
				(29, 0, "出了什么问题？重来一遍", false), (1, 1, "出了什么问题？下次好好发挥", true),
				(0, 1, "评测出错，重来一遍", false) }) {
				// The checks run in order on one instance, so MicTimes is set again on each row
				// instead of relying on the previous increment.
				typeof(study).GetField("MicScore", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(s, score);
				FieldInfo micTimes = typeof(study).GetField("MicTimes", BindingFlags.NonPublic | BindingFlags.Instance);
				micTimes.SetValue(s, times);
				typeof(study).GetMethod("StateRecScore", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(s, null);
				Assert.Equal(remark, World.Text("tRecRemark"));
				Assert.Equal(goOn, World.Shown("bRecScore"));
				Assert.Equal(!goOn, World.Shown("bRecAgain"));
				// StateRecScore always counts the attempt by raising MicTimes by one.
				Assert.Equal(times + 1, micTimes.GetValue(s));
			}
			Assert.Empty(Host.Exceptions);
		}
	}
}
