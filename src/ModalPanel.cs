/*
 * Single-button modal dialog reached through the static Instance, which finds the scene's
 * ModalPanel on its first call and caches it. ChoiceOne shows modalPanelObject with a message and
 * only the yes button, and ClosePanel hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalPanel : MonoBehaviour {

    public Text Message;
    public Text yesButtonText;
    public Text noButtonText;
    public Text cancelButtonText;

    public Button yesButton;
    public Button noButton;
    public Button cancelButton;

    public GameObject modalPanelObject;

    private static ModalPanel modalPanel;

    public static ModalPanel Instance()
    {
        // Unity's bool test is false both for null and for a destroyed object, so a destroyed
        // cached panel is looked up again. If none is found, the error is logged and null is
        // returned.
        if (!modalPanel)
        {
            modalPanel = FindObjectOfType(typeof(ModalPanel)) as ModalPanel;
            if (!modalPanel)
            {
                Global.Error("There needs to be one active ModalPanel script on a GameObject in your scene.");
            }
        }

        return modalPanel;
    }

    public void ChoiceOne(string msg, string yesText, UnityAction yesEvent)
    {
        modalPanelObject.SetActive(true);

        Message.text = msg;
        yesButtonText.text = yesText;

        //Add Yes Button click events
        yesButton.onClick.RemoveAllListeners();
        // Old listeners are removed first so that handlers from earlier calls do not fire.
        // yesEvent runs before ClosePanel because it is added first.
        yesButton.onClick.AddListener(yesEvent);

        //Add Yes Button click events - then ClosePanel
             
        yesButton.onClick.AddListener(ClosePanel);

        //Swap which buttons are active
        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
    }
     
    public void ClosePanel()
    {
        modalPanelObject.SetActive(false);
    }



}
