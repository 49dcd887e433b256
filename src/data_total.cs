/*
 * Fills a statistics screen once at start from Global.UserData and wires three buttons that each
 * load another scene by name. The screen shows the study date as an upper-case short month name
 * (formatted with the en-GB culture) and a day number, plus the studying and completed counts for
 * words and for lessons. For each pair it also shows a completion percentage as text and as a pie
 * chart, with the remainder in Category 1 and the completed share in Category 2.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using ChartAndGraph;

public class data_total : MonoBehaviour {
	public Text tDate;
	public Text tMon;
	public Button bBack;
	public Button bData;
	public Button bApple;
	public Text tStudyingWord;
	public Text tStudyingLesson;
	public Text tCompleteWord;
	public Text tCompleteLesson;
	public Text tPerWord;
	public Text tPerLesson;
	public PieChart PieWord;
	public PieChart PieLesson;

	// Use this for initialization
	void Start () {
		bBack.onClick.AddListener (OnBackClick);
		bData.onClick.AddListener (OnDataClick);
		bApple.onClick.AddListener (OnAppleClick);
		tMon.text = Global.UserData.StudyDate.ToString ("MMM", CultureInfo.CreateSpecificCulture ("en-GB")).ToUpper ();
		tDate.text = Global.UserData.StudyDate.Day.ToString ();
		tStudyingWord.text = Global.UserData.StudyingWord.ToString ();
		tCompleteWord.text = Global.UserData.CompleteWord.ToString ();
		tStudyingLesson.text = Global.UserData.StudyingLesson.ToString ();
		tCompleteLesson.text = Global.UserData.CompleteLesson.ToString ();
		// A zero studying count skips the division. The chart then gets 100 in Category 1, and
		// Category 2 is not set here.
		if (Global.UserData.StudyingWord == 0) {
			tPerWord.text = "占比0%";
			PieWord.DataSource.SetValue ("Category 1", 100f);
		} else {
			// Math.Round with no mode rounds halves to even. For example, 1 completed of 8
			// studying gives 12.5, which becomes 12, so Category 1 gets 88 and Category 2 gets 12.
			int word = (int)System.Math.Round (((float)Global.UserData.CompleteWord / (float)Global.UserData.StudyingWord) * 100f, 0);
			tPerWord.text = "占比" + word.ToString () + "%";
			PieWord.DataSource.SetValue ("Category 1", (100 - word));
			PieWord.DataSource.SetValue ("Category 2", word);
		}
		if (Global.UserData.StudyingLesson == 0) {
			tPerLesson.text = "占比0%";
			PieLesson.DataSource.SetValue ("Category 1", 100f);
		} else {
			int lesson = (int)System.Math.Round (((float)Global.UserData.CompleteLesson / (float)Global.UserData.StudyingLesson) * 100f, 0);
			tPerLesson.text = "占比" + lesson.ToString () + "%";
			PieLesson.DataSource.SetValue ("Category 1", (100 - lesson));
			PieLesson.DataSource.SetValue ("Category 2", lesson);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnBackClick() {
		Application.LoadLevel ("main");
	}

	void OnDataClick() {
		Application.LoadLevel ("data");
	}

	void OnAppleClick() {
		Application.LoadLevel ("data_apple");
	}
}
