using UnityEngine;

/// <summary>
/// Moves its object to a point in 40 equal frame steps, then raises actionOverCallEvent once per move.
/// </summary>
public class MoveTo : MonoBehaviour
{
    public delegate void ActionOverCall(GameObject actionObejct);
    public event ActionOverCall actionOverCallEvent;

    bool isStartMove;
    bool isFinished;

    Vector3 addPosLen;
    Vector3 targetPos;

    void Awake()
    {
        isStartMove = false;
        isFinished = false;
        // Clears subscribers. Anyone listening must subscribe after Awake has run.
        actionOverCallEvent = null;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void moveToPos(Vector3 pos)
    {
        isStartMove = true;
        isFinished = false;
        // The target keeps the object's z, as only x and y are stepped. The arrival check compares
        // whole positions.
        targetPos = new Vector3(pos.x, pos.y, transform.position.z);
        addPosLen = new Vector3(0, 0, 0);
        Vector3 tmp = targetPos - transform.position;
        // For example, a distance of 400 gives a step of 10 per frame.
        addPosLen.x = tmp.x / 40.0f;
        addPosLen.y = tmp.y / 40.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (isFinished || !isStartMove)
        {
            return;
        }
        if (transform.position == targetPos)
        {
            isFinished = true;
            if (!(actionOverCallEvent == null))
            {
                actionOverCallEvent(transform.gameObject);
            }

            return;
        }


        if (isStartMove)
        {
            Vector3 tmp = transform.position + addPosLen;
            // Each axis is clamped so the last step lands exactly on the target instead of
            // overshooting it.
            if (addPosLen.x >= 0 && tmp.x > targetPos.x)
            {
                tmp.x = targetPos.x;
            }
            else if (addPosLen.x < 0 && tmp.x < targetPos.x)
            {
                tmp.x = targetPos.x;
            }

            if (addPosLen.y >= 0 && tmp.y > targetPos.y)
            {
                tmp.y = targetPos.y;
            }
            else if (addPosLen.y < 0 && tmp.y < targetPos.y)
            {
                tmp.y = targetPos.y;
            }

            transform.position = tmp;
        }
    }
}
