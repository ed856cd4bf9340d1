/*
 * Shows a coloured text label through SetText and destroys its own game object livingTime seconds
 * after Start, two by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText:MonoBehaviour
{
    public Text floatingText;
    public float livingTime = 2.0f;

    // Use this for initialization
    void Start()
    {
        Destroy(this.gameObject, livingTime);
    }

    public void SetText(string text, Color color)
    {
        floatingText.color = color;
        floatingText.text = text;
    }
}
