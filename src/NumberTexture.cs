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

        // Each digit is its tenth of the texture, drawn one digit's width after the last.
        for (int i = 0; i < charArray.Length; i++)
        {
            int digit = charArray[i] - '0';
            GUI.DrawTextureWithTexCoords(new Rect(pos.x + i * len, pos.y, len, height), numberTexture, new Rect(digit / 10.0f, 0, 0.1f, 1));
        }
    }
}
