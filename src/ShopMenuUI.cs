using UnityEngine;
using UnityEngine.UI;

public class ShopMenuUI : MonoBehaviour
{
    public GameObject mainMenuUI;
    public GameObject bigCircle;
    public GameObject smallCircle;
    // Use this for initialization
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
   
    }

    public void backToMainUi()
    {
        mainMenuUI.SetActive(true);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The tag is passed through unchanged to BridgeCallMethod.ShopObject.
    /// </summary>
    public void buyObject(int tag)
    {
        BridgeCallMethod.ShopObject(tag);
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 1 degree per frame, like the other menus, so the speed follows the frame rate.
        bigCircle.transform.RotateAround(smallCircle.transform.position, Vector3.forward, 1);
    }
}
