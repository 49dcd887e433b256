/*
 * Lets the user drag a UI element with the left mouse button by moving its RectTransform's
 * anchoredPosition.
 */
using UnityEngine;
using System.Collections;

public class MouseClickMove : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    IEnumerator OnMouseDown()
    {
        // The gap between the element and the cursor at press time is kept, so the element does
        // not jump under the cursor.
        Vector2 offset = GetComponent<RectTransform>().anchoredPosition - new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        while (Input.GetMouseButton(0))
        {
            Vector2 curScreenSpace = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            GetComponent<RectTransform>().anchoredPosition = curScreenSpace + offset;

            // As a coroutine, the loop re-reads the mouse once per fixed update until button 0 is
            // released.
            yield return new WaitForFixedUpdate();
        }

    }
}
