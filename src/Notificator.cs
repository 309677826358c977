using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short message, such as a gold change, in its colour.
/// </summary>
public class Notificator : MonoBehaviour
{
    public Text label;

    public void AddNotification(string text, Color color)
    {
        label.text = text;
        label.color = color;
    }
}
