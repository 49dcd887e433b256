using UnityEngine;

public class MouseEnter : MonoBehaviour
{
    private Vector3 oldScale;

    // Use this for initialization
    void Start()
    {
        // Captured once at Start; exit always restores this scale, not whatever it was on enter.
        oldScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    { 
    }

    void OnMouseEnter()
    {
        // Enlarges by 30% of the original scale, so repeated enters never compound.
        transform.localScale = new Vector3(oldScale.x * 1.3f, oldScale.y * 1.3f, oldScale.z * 1.3f);
    }
    void OnMouseExit()
    {
        transform.localScale = new Vector3(oldScale.x, oldScale.y, oldScale.z);
    }
}
