using UnityEngine;

// A tutorial wall that slides out of the way by moveBy once move is set, then stays.
public class TutorialWallAnim : MonoBehaviour
{
    public bool move;
    public Vector3 moveBy = new Vector3(0f, -5f, 0f);
    public float speed = 3f;
    private Vector3 endPosition;

    void Start()
    {
        endPosition = transform.position + moveBy;
    }

    void Update()
    {
        if (!move)
            return;
        transform.position = Vector3.MoveTowards(transform.position, endPosition, speed * Time.deltaTime);
        if (transform.position == endPosition)
            move = false;
    }
}
