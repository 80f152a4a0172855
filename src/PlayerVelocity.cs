/*
 * Every frame, writes the assigned Rigidbody's speed, its linear velocity magnitude rounded to a
 * whole number, into this object's TMP_Text.
 */
using TMPro;
using UnityEngine;

public class PlayerVelocity : MonoBehaviour
{
    public Rigidbody rb;
    private TMP_Text text;

    void Start()
    {
        text = GetComponent<TMP_Text>();
    }
    // Update is called once per frame
    void Update()
    {
        text.text = Mathf.Round(rb.linearVelocity.magnitude).ToString();
    }
}
