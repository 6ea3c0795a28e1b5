/*
 * Animates a sprite that sways on an animation curve while rising. It then restarts from its start
 * point with a new random scale, horizontal offset and delay. Start records the start point and
 * base delay and randomizes once. That first pass includes an alpha between 0.3 and 0.8, which is
 * never changed afterwards.
 */
using UnityEngine;

public class LightsRotation : MonoBehaviour
{

    public AnimationCurve rotCurve;
    public float timeMod;
    public float curveMod;
    public float delay;
    public float horCurveMod;
    public float verSpeed, maxY;

    private Vector2 startPoint;
    private float posX, startPosX;
    private float startDelay;
    private SpriteRenderer rend;

    // Use this for initialization
    void Start()
    {
        startPoint = transform.position;
        posX = transform.position.x;
        startDelay = delay;
        startPosX = posX;
        rend = GetComponent<SpriteRenderer>();

        ChangeScale();
        ChangePos();
        ChangeDelay();
        ChangeColor();
    }

    // Update is called once per frame
    void Update()
    {
        // Once ChangeDelay has run, delay is an absolute time. Before that, the Inspector value
        // counts from scene start. Example: startDelay 2 and a reset at Time.time 10 give a delay
        // between 12 and 13.
        float tempTime = Time.time - delay;
        if (tempTime >= 0)
        {
            float rotAngle = rotCurve.Evaluate(tempTime * timeMod) * curveMod;
            transform.rotation = Quaternion.Euler(0, 0, rotAngle);
            Vector2 newPos = transform.position;
            // Rotation and horizontal offset use the same curve sample, so the sway angle and the
            // sideways shift stay in step.
            newPos.x = posX + rotCurve.Evaluate(tempTime * timeMod) * horCurveMod;

            transform.position = newPos;

            // Translate works in local space, so the rise follows the tilted up axis rather than
            // world up.
            transform.Translate(Vector2.up * verSpeed * Time.deltaTime);

            if (transform.position.y > maxY)
            {
                // startPoint is a Vector2, so restoring it also sets z to 0.
                transform.position = startPoint;
                ChangeScale();
                ChangePos();
                ChangeDelay();
                tempTime = 0;
            }
        }
    }

    void ChangeScale()
    {
        transform.localScale = Vector3.one * Random.Range(0.5f, 1f);
    }

    void ChangePos()
    {
        posX = startPosX + Random.Range(-2f, 2f);
    }

    void ChangeDelay()
    {
        delay = Time.time + startDelay + Random.Range(0f, 1f);
    }

    void ChangeColor()
    {
        rend.color = new Color(1f, 1f, 1f, Random.Range(0.3f, 0.8f));
    }
}
