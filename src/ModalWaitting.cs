/*
 * Waiting overlay with a single message text, found and cached through the static Instance; Show
 * turns modalPanelObject on and ClosePanel turns it off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalWaitting : MonoBehaviour {
    
    public Text tMsg;
    

    public GameObject modalPanelObject;

    private static ModalWaitting modalPanel;

    public static ModalWaitting Instance()
    {
        if (!modalPanel)
        {
            modalPanel = FindObjectOfType(typeof(ModalWaitting)) as ModalWaitting;
            if (!modalPanel)
            {
                Global.Error("There needs to be one active ModalPanel script on a GameObject in your scene.");
            }
        }

        return modalPanel;
    }

    public void Show(string msg = "")
    {
        // Both the default "" and an explicit empty string get the built-in loading message; null
        // is passed through to the text unchanged.
        if (msg == string.Empty)
        {
            msg = "正在加载数据，请稍候...";
        }

        modalPanelObject.SetActive(true);

        tMsg.text = msg;
    }

    //Close Panel

    public void ClosePanel()
    {
        modalPanelObject.SetActive(false);
    }



}
