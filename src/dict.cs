/*
 * Looks up the typed word in AppData.WordList and shows its spelling, phonetics, explanation and
 * up to two example sentences in the pWord panel. If there is no match, it hides the panel and
 * shows a message in tTip. The search runs from the search button or the Return key, and Tab
 * focuses the input field. The trimmed input is compared in two passes: first an exact,
 * case-sensitive pass, then a case-insensitive one, so an entry with the same casing wins over a
 * differently cased one.
 */
using UnityEngine;
using UnityEngine.UI;

public class dict : MonoBehaviour {
	public Button bBack;
	public InputField iWord;
	public Button bSearch;
	public Text tTip;
	public GameObject pWord;
	public Text tWord;
	public Text tIpa;
	public Text tExplain;
	public Text tSen1;
	public Text tSen2;

	// Use this for initialization
	void Awake () {
		bBack.onClick.AddListener(OnBackClick);
        bSearch.onClick.AddListener(OnSearchClick);
		tTip.gameObject.SetActive(true);
		pWord.SetActive (false);
	}

	void OnBackClick() {
		Application.LoadLevel ("main");
	}

	void OnSearchClick() {
		// Clearing every field first stops text from the previous result from staying in fields
		// the new match leaves unset, such as the second sentence when SenList has only one entry.
		tWord.text = string.Empty;
		tIpa.text = string.Empty;
		tExplain.text = string.Empty;
		tSen1.text = string.Empty;
		tSen2.text = string.Empty;
		foreach (AppData.WordInfo item in AppData.WordList) {
			if (item.Word == iWord.text.Trim()) {
				tWord.text = item.Word;
				// If both transcriptions are empty, the line stays blank. If only one is present,
				// it is shown alone in brackets. If both are present, the UK one comes first, for
				// example "[a] [b]".
				if (item.Ipauk == string.Empty && item.Ipaus == string.Empty) {
					tIpa.text = string.Empty;
				} else if (item.Ipauk == string.Empty) {
					tIpa.text = "[" + item.Ipaus + "]";
				} else if (item.Ipaus == string.Empty) {
					tIpa.text = "[" + item.Ipauk + "]";
				} else {
					tIpa.text = "[" + item.Ipauk + "] [" + item.Ipaus + "]";
				}
				tExplain.text = item.Explain;
				if (item.SenList.Count > 0) {
					tSen1.text = item.SenList [0].Eng + "\n" + item.SenList [0].Chn;
				}
				if (item.SenList.Count > 1) {
					tSen2.text = item.SenList [1].Eng + "\n" + item.SenList [1].Chn;
				}
				pWord.SetActive (true);
				tTip.gameObject.SetActive (false);
				// Returning here stops at the first match in list order, so any later duplicate
				// entries are never shown.
				return;
			}
		}

		// This pass runs only when no exact-case match was found. Both sides are lower-cased
		// before comparing.
		foreach (AppData.WordInfo item in AppData.WordList) {
			if (item.Word.ToLower() == iWord.text.Trim().ToLower()) {
				tWord.text = item.Word;
				if (item.Ipauk == string.Empty && item.Ipaus == string.Empty) {
					tIpa.text = string.Empty;
				} else if (item.Ipauk == string.Empty) {
					tIpa.text = "[" + item.Ipaus + "]";
				} else if (item.Ipaus == string.Empty) {
					tIpa.text = "[" + item.Ipauk + "]";
				} else {
					tIpa.text = "[" + item.Ipauk + "] [" + item.Ipaus + "]";
				}
				tExplain.text = item.Explain;
				if (item.SenList.Count > 0) {
					tSen1.text = item.SenList [0].Eng + "\n" + item.SenList [0].Chn;
				}
				if (item.SenList.Count > 1) {
					tSen2.text = item.SenList [1].Eng + "\n" + item.SenList [1].Chn;
				}
				pWord.SetActive (true);
				tTip.gameObject.SetActive (false);
				return;
			}
		}

		// This is reached only when neither pass matched.
		pWord.SetActive (false);
		tTip.gameObject.SetActive (true);
		tTip.text = "没有找到";
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Return)) {
			OnSearchClick ();
		}
		if (Input.GetKeyDown (KeyCode.Tab)) {
			iWord.Select ();
		}
	}
}
