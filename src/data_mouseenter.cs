using UnityEngine;

/// <summary>
/// Scales the object up by 1.3 on mouse hover and restores the scale captured in Start on exit.
/// </summary>
public class data_mouseenter : MonoBehaviour {
	private Vector3 oldScale;

	// Use this for initialization
	void Start () {
		oldScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnMouseEnter() {
		transform.localScale = new Vector3 ( oldScale.x * 1.3f , oldScale.y * 1.3f , oldScale.z * 1.3f );
	}

	void OnMouseExit() {
		transform.localScale = new Vector3 ( oldScale.x, oldScale.y, oldScale.z );
	}
}
