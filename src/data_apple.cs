/*
 * Shows the apple page's date header from the study date that the data scene stores in
 * Global.UserData, with buttons to the main scene and to the daily and overall reports.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class data_apple : MonoBehaviour
{
    public Text tDate;
    public Text tMon;
    public Button bBack;
    public Button bData;
    public Button bTotal;

    // Use this for initialization
    void Start()
    {
        bBack.onClick.AddListener(OnBackClick);
        bData.onClick.AddListener(OnDataClick);
        bTotal.onClick.AddListener(OnTotalClick);
        // Uses the same format as the data scene: a capitalised English month abbreviation and the
        // day number.
        tMon.text = Global.UserData.StudyDate.ToString("MMM", CultureInfo.CreateSpecificCulture("en-GB")).ToUpper();
        tDate.text = Global.UserData.StudyDate.Day.ToString();
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnBackClick()
    {
        Application.LoadLevel("main");
    }
    void OnDataClick()
    {
        Application.LoadLevel("data");
    }
    void OnTotalClick()
    {
        Application.LoadLevel("data_total");
    }
}
