using UnityEngine;
using UnityEngine.UI;

public class KeysCntUpdate : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Rewritten every frame, so any change to GlobalValue.allKeysCount shows on the next frame
        // without an event.
        transform.GetComponent<Text>().text = "" + GlobalValue.allKeysCount;
    }
}
