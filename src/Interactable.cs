using UnityEngine;

public class Interactable : MonoBehaviour
{
    public bool isUsable = true;

    public event System.Action ClickedDown;
    public event System.Action ClickedUp;

    private void OnMouseDown()
    {
        if (isUsable)
            ClickedDown?.Invoke();
    }

    private void OnMouseUp()
    {
        if (isUsable)
            ClickedUp?.Invoke();
    }

    public void Desactivate()
    {
        isUsable = false;
    }
}
