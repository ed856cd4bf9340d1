using UnityEngine;

public class NumberTexture : MonoBehaviour
{
    public Texture2D numberTexture;
    public string mumberStr = "1234";

    // Use this for initialization
    void Start()
    {

    }

    void OnGUI()
    {
        // Runs on every OnGUI event, at the local position rather than the screen position.
        DrawImageNumber(this.transform.localPosition, mumberStr);
    }

    void DrawImageNumber(Vector3 pos, string displayStr)
    {
        char[] charArray = displayStr.ToCharArray();
        // The width is one tenth of the texture, and the height is the full texture height.
        int len = numberTexture.width/10;
        int height = numberTexture.height;

        GUI.DrawTexture(new Rect(pos.x,pos.y, len,height), numberTexture);
    }
}
