// Test harness: the word server in-process on a free loopback port and the player booted in a fresh working folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;

public sealed class World : IDisposable
{
	public readonly WordServer.Server Server;
	public readonly string Folder;
	public readonly int Port;
	/// <summary>
	/// Captured at construction so Dispose can restore it after the test changes the directory.
	/// </summary>
	readonly string oldFolder = Directory.GetCurrentDirectory();

	// extraConfig lines are added to config.txt; serverUp false leaves the port closed.
	public World(string extraConfig = "", string micWav = null, bool serverUp = true)
	{
		// Static program state survives from earlier tests in the same process and is cleared
		// before the player boots.
		Reset();
		Folder = Path.Combine(Path.GetTempPath(), "wordtest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Folder);
		// Relative paths such as config.txt and the microphone wav resolve inside this per-test
		// folder.
		Directory.SetCurrentDirectory(Folder);
		// Binding port 0 makes the system pick a free port; the probe is stopped so the server can
		// bind the same number.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		// The server is always built, even when it will not start, so Dispose can always call it.
		Server = new WordServer.Server(Path.Combine(AppContext.BaseDirectory, "lexicon.json"), Path.Combine(AppContext.BaseDirectory, "users.txt"));
		if (serverUp) {
			Server.Start(Port);
		}
		string url = "http://127.0.0.1:" + Port + "/";
		// All three service URLs point at the same local server; extraConfig is appended after
		// USERGROUP=1.
		File.WriteAllText("config.txt", "DEBUGMODE=1\nSERVER=" + url + "api/word/\nVOICESERVER=" + url + "\nSCORESERVER=" + url
			+ "api/tencent/wordscore.php\nUSERID=1\nPASSWORD=123456\nUSERNAME=student\nNICKNAME=小明\nVOICE=kate\nUSERGROUP=1\n" + extraConfig);
		Player.Boot("config.txt", micWav);
	}

	// Static state the program keeps between scenes, back to a fresh start.
	static void Reset()
	{
		Global.User.CurrentBookId = Global.FREE_BOOK_ID;
		Global.User.CurrentLexiconId = Global.LEXICON_FREE;
		Global.User.CurrentLesson = null;
		Global.User.RecordLesson = null;
		Global.User.CurrentBoxId = 0;
		Global.User.EnableAssistant = 0;
		Global.User.EnableAnima = 0;
		Global.User.EnableDivide = 1;
		Global.User.EnableJunior = 0;
		Global.User.BookPermissionList.Clear();
		Global.User.ConvertWordList.Clear();
		Global.UserStatisticReset();
		Global.UserStatus.AssistantValidLoopSec = 0;
		Global.UserStatus.AssistantTotalTimesInLoop = 0;
		Global.UserStatus.AssistantErrorTimesInLoop = 0;
		Global.UserData.DownLoad = 0;
		Global.UserData.LessonList.Clear();
		Global.UserData.HardWord.Clear();
		Global.UserData.UserRecordList.Clear();
		AppData.LessonInBox.Clear();
		AppData.StudyWordList.Clear();
		// GetAct is called until it returns null to empty whatever SpriteAct holds.
		while (SpriteAct.GetAct() != null) {
		}
		Host.Exceptions.Clear();
	}

	// Runs the player's commands; returns what they printed.
	public string Run(params string[] commands)
	{
		return string.Concat(commands.Select(Player.Execute));
	}

	public static GameObject Obj(string name)
	{
		// First throws when no object has that name, failing the test instead of returning null.
		return Host.AllObjects(true).First(go => go.name == name);
	}

	public static string Text(string name)
	{
		return Obj(name).GetComponent<Text>().text;
	}

	public static bool Shown(string name)
	{
		// An object under a hidden parent counts as not shown.
		return Obj(name).activeInHierarchy;
	}

	public void Dispose()
	{
		Server.Dispose();
		// The working directory moves back before the delete, since the folder in use could not be
		// removed.
		Directory.SetCurrentDirectory(oldFolder);
		try {
			Directory.Delete(Folder, true);
		}
		catch (IOException) {
		}
	}
}
