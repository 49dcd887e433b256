/*
 * Checks how voices are fetched, cached and looked up. Rounds download word and sentence MP3s from
 * the test server into the persistent data folder. A later round reads those files with the server
 * stopped. Letter clips come from a local folder chosen by voice engine, and word and sentence
 * paths put ids into folders of one hundred.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AudioTests
{
	/// <summary>
	/// Gives the local cache file for a server path under the normal kate voice, the default these
	/// tests run with.
	/// </summary>
	static string Cached(string path)
	{
		return Application.persistentDataPath + "/normal/kate/" + path + ".mp3";
	}

	[Fact]
	public void ARoundPlaysTheWordsVoiceFromTheServer()
	{
		using (World w = new World()) {
			w.Run("study 1", "wait 1.3");
			Assert.True(Sound.IsDownComplete);
			Assert.True(File.Exists(Cached("word/012/1201")));
			Assert.True(File.Exists(Cached("sen/205/20502")));
			AudioSource word = World.Obj("WordSource").GetComponent<AudioSource>();
			Assert.Same(AppData.GetWordById(1201).WordAudio, word.clip);
			Assert.True(word.isPlaying);
			// The clip's length must match the MP3's decoded duration to one decimal place.
			Assert.Equal(new NLayer.MpegFile(Cached("word/012/1201")).Duration.TotalSeconds, word.clip.length, 1);
			Assert.Same(AppData.GetWordById(1201).SenList[0].SenAudio, World.Obj("Sen1Source").GetComponent<AudioSource>().clip);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void CachedVoicesNeedNoServerAndAFailedDownloadIsSkipped()
	{
		using (World w = new World()) {
			w.Run("study 1", "wait 1");
			// With the server down, 1201 and 1203 can load only from their cached files, while
			// 1202, whose file is deleted, stays null after a logged download attempt.
			w.Server.Stop();
			File.Delete(Cached("word/012/1202"));
			foreach (AppData.WordInfo word in AppData.WordList) {
				word.WordAudio = null;
			}
			string log = w.Run("study 1", "wait 1");
			Assert.True(Sound.IsDownComplete);
			Assert.NotNull(AppData.GetWordById(1201).WordAudio);
			Assert.NotNull(AppData.GetWordById(1203).WordAudio);
			Assert.Null(AppData.GetWordById(1202).WordAudio);
			Assert.Contains("DownNetAudio mp3/normal/kate/word/012/1202", log);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Theory]
	[InlineData("emily", "audio/bridget/char/x")]
	[InlineData("nancy", "audio/kate/char/x")]
	[InlineData("alice", "audio/bridget/char/x")]
	[InlineData("paul", "audio/paul/char/x")]
	[InlineData("robot", "audio//char/x")]
	public void LettersUseAVoiceThatHasThem(string voice, string clip)
	{
		using (World w = new World()) {
			Global.User.VoiceEngine = voice;
			AudioSource source = new GameObject("letter").AddComponent<AudioSource>();
			Sound.LoadChar(source, "x");
			Assert.Equal(clip, source.clip.name);
		}
	}

	[Fact]
	public void PathsGroupIdsByHundredsAndFollowTheSpeed()
	{
		using (World w = new World()) {
			AppData.WordIdList.Add(new AppData.WordIdInfo { Word = "zz", WordId = 57 });
			AppData.WordIdList.Add(new AppData.WordIdInfo { Word = "yy", WordId = 4321 });
			// The folder is the id divided by 100 in three digits: 57 gives 000 and 4321 gives
			// 043.
			Assert.Equal("mp3/normal/kate/word/000/57", Sound.GetWordPath("zz"));
			Assert.Equal("mp3/normal/kate/word/043/4321", Sound.GetWordPath("yy"));
			Assert.Equal("mp3/normal/kate/word/012/1201", Sound.GetWordPath("Apple"));
			// A word missing from WordIdList gives an empty path, while "Apple" and "apple" both
			// find 1201.
			Assert.Equal(string.Empty, Sound.GetWordPath("zebra"));
			Assert.Equal("mp3/normal/kate/sen/123/12345", Sound.GetSenPath(12345));
			// GetSenPath also creates the local folder for that path.
			Assert.True(Directory.Exists(Application.persistentDataPath + "/normal/kate/sen/123"));
			Global.User.EnableVoiceSlow = 1;
			Assert.Equal("mp3/slow/kate/sen/000/7", Sound.GetSenPath(7));
			Assert.Equal("mp3/slow/kate/word/012/1201", Sound.GetWordPath("apple"));
			// Only EnableVoiceSlow 1 selects slow; 2 falls back to normal.
			Global.User.EnableVoiceSlow = 2;
			Assert.Equal("mp3/normal/kate/sen/000/7", Sound.GetSenPath(7));
			Global.User.EnableVoiceSlow = 0;
		}
	}
}
