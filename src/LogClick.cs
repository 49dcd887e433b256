using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;

public class LogClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Find throws nothing but returns null when no object is named LogButton, and GetComponent
        // would then fail.
        Button btn = GameObject.Find("LogButton").GetComponent<Button>();

        btn.onClick.AddListener(OnLogClick);
	}

    void OnLogClick()
    {
        Global.Log("Log Click!");
    }

	// Update is called once per frame
	void Update () {
	
	}
     
}
