/*
 * Checks the report scenes data, data_total and data_apple against statistics saved to the World's
 * server, whose clock Server.Now is set per test. Seeded saves three days of statistics, with
 * today's figures only on the last, completes lesson 1 and one word of lesson 2, and hands the
 * World to the test to dispose. The second data visit runs with the server stopped, so it must
 * reuse the data already held in Global.UserData.
 */
using System;
using System.Linq;
using ChartAndGraph;
using UnityEngine;
using Xunit;

public class ReportTests
{
	/// <summary>
	/// The single fixed clock time for all tests: the last seeded day and the date page's day.
	/// </summary>
	static readonly DateTime Day = new DateTime(2024, 3, 5, 10, 0, 0);

	// Study on the three days up to Day (today's figures on Day), lesson 1 complete and one word of lesson 2.
	static World Seeded()
	{
		World w = new World();
		for (int d = 2; d >= 0; d--) {
			DateTime t = Day.AddDays(-d);
			// The lambda captures this pass's t, so each statistics save is stamped with its own
			// day.
			w.Server.Now = () => t;
			// Only the last save sets today's counters; the two earlier days save with these
			// fields untouched.
			if (d == 0) {
				Global.User.TodayLearnWord = 30;
				Global.User.TodayValidSec = 900;
				Global.User.TodayExamSec = 300;
				Global.User.TodayStudySec = 1800;
			}
			// Each day's save adds a record to the server, which the data scene later loads.
			Global.SaveUserDayStatistic(1);
		}
		Global.User.CurrentLesson = AppData.GetLessonById(1, 0);
		Global.SaveLessonRecord(1);
		Global.User.CurrentLesson = AppData.GetLessonById(2, 0);
		// One complete word of 1206 in lesson 2 gives the totals page its lesson still in
		// progress.
		Global.User.CurrentLesson.CompleteWordList.Add(1206);
		Global.SaveLessonRecord(0);
		return w;
	}

	static string Slices(string pie)
	{
		// The pie's slice values joined with commas, such as "33,67".
		return string.Join(",", World.Obj(pie).GetComponent<PieChart>().DataSource.Values.Values);
	}

	static string Texts(params string[] names)
	{
		return string.Join(" ", names.Select(World.Text));
	}

	[Fact]
	public void TodaysReportShowsTheSavedFiguresAndASecondVisitReusesThem()
	{
		using (World w = Seeded()) {
			w.Run("scene data", "wait 0.1");
			Assert.Equal("student 同学 实验中学学习报告", Texts("tUserName", "tSchoolName"));
			// The first and fifth stars are hidden and the middle three shown for these figures.
			Assert.Equal(new[] { false, true, true, true, false }, Enumerable.Range(1, 5).Select(i => World.Shown("Star" + i)));
			Assert.Equal("30 120 30 20 15 5 67%", Texts("tLearnWord", "tSpeed", "tTotalTime", "tStudyTime", "tValidTime", "tExamTime", "tFocus"));
			Assert.Equal("33,67", Slices("Pie"));
			Assert.Equal(30, Global.UserData.UserRecordList.Last().AllLearnWord);
			Assert.False(ModalWaitting.Instance().modalPanelObject.activeSelf);

			// With the server stopped, going back and returning still shows the same figures and
			// counts, so the scene keeps UserData instead of reloading it.
			w.Server.Stop();
			w.Run("click bBack", "scene data", "wait 0.1");
			Assert.Equal("30 67%", Texts("tLearnWord", "tFocus"));
			Assert.Equal((2, 3), (Global.UserData.LessonList.Count, Global.UserData.UserRecordList.Count));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AServerThatAnswersNotFoundClosesTheWaitingPanel()
	{
		using (World w = new World()) {
			// A path that answers not found must still close the waiting panel and raise no
			// exception.
			Global.Server = "http://127.0.0.1:" + w.Port + "/none?";
			w.Run("scene data", "wait 0.1");
			Assert.False(ModalWaitting.Instance().modalPanelObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Theory]
	[InlineData(true, "9 6 2 1 占比67% 占比50%", "33,67", "50,50")]
	[InlineData(false, "0 0 0 0 占比0% 占比0%", "100", "100")]
	public void TotalsShowWordsAndLessonsWithTheirShares(bool seeded, string shown, string wordPie, string lessonPie)
	{
		using (World w = seeded ? Seeded() : new World()) {
			w.Run("scene data", "wait 0.1", "click bTotal");
			Assert.Equal("data_total", Scenes.Current);
			Assert.Equal(shown, Texts("tStudyingWord", "tCompleteWord", "tStudyingLesson", "tCompleteLesson", "tPerWord", "tPerLesson"));
			Assert.Equal((wordPie, lessonPie), (Slices("PieWord"), Slices("PieLesson")));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void DatePageShowsTheDayAndMonthAndLeadsToTheOtherPages()
	{
		using (World w = new World()) {
			// The fixed clock sets what the date page shows as its day and month.
			w.Server.Now = () => Day;
			w.Run("scene data", "wait 0.1", "click bApple");
			Assert.Equal("data_apple 5 MAR", Scenes.Current + " " + Texts("tDate", "tMon"));
			// Each step clicks a button and expects a scene; the date, total and data pages lead
			// to each other, and back leads to main.
			foreach (string[] step in new[] { new[] { "bData", "data" }, new[] { "bApple", "data_apple" }, new[] { "bTotal", "data_total" },
				new[] { "bApple", "data_apple" }, new[] { "bBack", "main" } }) {
				w.Run("click " + step[0], "wait 0.1");
				Assert.Equal(step[1], Scenes.Current);
			}
			Assert.Empty(Host.Exceptions);
		}
	}
}
