using UnityEngine;

public class MouseEnter : MonoBehaviour
{
    private Vector3 oldVet;

    // Use this for initialization
    void Start()
    {
        // Captured once at Start; exit always restores this scale, not whatever it was on enter.
        oldVet = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    { 
    }

    void OnMouseEnter()
    {
        // Enlarges by 30% of the original scale, so repeated enters never compound.
        transform.localScale = new Vector3(oldVet.x * 1.3f, oldVet.y * 1.3f, oldVet.z * 1.3f);
    }
    void OnMouseExit()
    {
        transform.localScale = new Vector3(oldVet.x, oldVet.y, oldVet.z);
    }
}
