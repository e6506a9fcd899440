using UnityEngine;

// On the album's page strip: while the finger is down the strip follows it sideways, so a swipe turns the pages.
public class OnSwipe : MonoBehaviour
{
    public static Vector3 SwipeStartPosition;
    static RectTransform Canvas;
    RectTransform Strip;
    float StripStartX;

    void Awake()
    {
        Strip = GetComponent<RectTransform>();
        Canvas = transform.root as RectTransform;
    }

    public static Vector3 WorldToCanvasPosition(Vector3 ScreenPosition)
    {
        return ScreenPosition - Canvas.position;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            SwipeStartPosition = WorldToCanvasPosition(Input.mousePosition);
            StripStartX = Strip.localPosition.x;
        }
        else if (Input.GetMouseButton(0))
        {
            float x = StripStartX + WorldToCanvasPosition(Input.mousePosition).x - SwipeStartPosition.x;
            Strip.localPosition = new Vector3(x, Strip.localPosition.y, Strip.localPosition.z);
        }
    }
}
