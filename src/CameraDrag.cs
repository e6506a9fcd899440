/*
 * Pans the main camera over a room background, either by one-pointer dragging or automatically
 * toward a newly found scene item. Start computes clamp limits that keep the view inside RoomBG.
 * LateUpdate and FollowTargetRoutine both clamp against these limits and move CatPivot along with
 * the camera. The locked flag is set while an automatic pan runs; during that time LateUpdate
 * cancels dragging, and FollowTarget hands out the item reward without moving the camera.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class CameraDrag : MonoBehaviour
{
    // Pinch-zoom values
    public float perspectiveZoomSpeed = 0.5f;       // The rate of change of the field of view in perspective mode.
    public float orthoZoomSpeed = 0.01f;        // The rate of change of the orthographic size in orthographic mode.
     
    public GameObject PetUI;

    private Vector3 dragOrigin;
    /// <summary>
    /// Limits for the camera centre, computed once in Start from the screen size and orthographic
    /// size at that moment.
    /// </summary>
    private float minX, maxX, minY, maxY;
    private float vertExtent;
    private float horzExtent;
    public SpriteRenderer RoomBG;
    private Vector3 Diference;
    public bool locked = false;

    private bool Drag = false;

    public Vector3 OriginPosition = Vector3.zero;
    private Vector3 Origin;
    private Vector3 CurrentPosition = Vector3.zero;

    public Transform CatPivot;
    public GameObject DustParticle;

    private float Speed, DragTime;
    private bool Swipe;

    private float dragspeed = 1;

    public void FollowTarget(Vector3 TargetPosition, SceneItem item)
    {
        // While an automatic pan is running, a further item is shown in place and rewarded without
        // moving the camera.
        if(locked)
        {
            item.gameObject.SetActive(true);
            // Started on ItemManager.instance, so the StopAllCoroutines call on this component
            // when a drag begins does not cancel the reward.
            ItemManager.instance.StartCoroutine(DelayedCatItemTap());
            return;
        }

        // An item that is already unlocked is treated as a duplicate and paid in coins, with no
        // camera pan.
        if(ItemManager.instance.UnlockedItems.Contains(item.ID))
        {
            ItemManager.instance.TriggerDuplicatedItem();
            ItemManager.instance.StartCoroutine(DelayedCatItemTap());
        }
        else
        {
            StartCoroutine(FollowTargetRoutine(TargetPosition, item));
            ItemManager.instance.UnlockLastItem();
        }
    }

    IEnumerator DelayedCatItemTap()
    {
        ItemManager.instance.UnlockLastItem();

        DustParticle.gameObject.SetActive(false);
        DustParticle.transform.position = Cat.maincat.CatFace.transform.position;
        DustParticle.gameObject.SetActive(true);
        SoundManager.instance.PlaySound("Poof");
        yield return new WaitForSeconds(0.5f);

        ItemManager.instance.AddCoins(25);

        SoundManager.instance.PlaySound("Coin get");
        Cat.maincat.DisableHandCoin();
        Cat.maincat.DisableHandGem();
    }

    bool InfiniteCameraCanSeePoint(Camera camera, Vector3 point)
    {
        Vector3 pointOnScreen = camera.WorldToViewportPoint(point);

        // Viewport coordinates run from 0 to 1 across the screen; Rect.Contains with a Vector3
        // checks only x and y, so depth is ignored.
        return (new Rect(0.0f, 0.0f, 1.0f, 1.0f).Contains(pointOnScreen));
    }

    IEnumerator FollowTargetRoutine(Vector3 Target, SceneItem item)
    {
        locked = true;
        item.gameObject.SetActive(false);

        Vector3 nextposition = Vector3.zero;
        // Points 0.4 units to either side of the target; the pan goes on until both are on screen,
        // so the item does not sit at the very edge.
        Vector2 FirstNode = new Vector3(Target.x + 0.4f, Target.y, 0);
        Vector2 SecondNode = new Vector3(Target.x - 0.4f, Target.y, 0);

        Cat.maincat.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        CatDressManager.instance.EnableAlphaClothes();
        Cat.maincat.CatFace.color = new Color(1, 1, 1, 0.5f);

        float StartTime = Time.timeSinceLevelLoad;
        DustParticle.SetActive(false);

        while (InfiniteCameraCanSeePoint(Camera.main, FirstNode) == false || InfiniteCameraCanSeePoint(Camera.main, SecondNode) == false)
        {
            yield return new WaitForEndOfFrame();

            // At 15 units per second and 60 frames per second the camera moves 0.25 units per
            // frame before clamping.
            float step = 15f * Time.deltaTime; // calculate distance to move

            nextposition = Vector3.MoveTowards(transform.position, Target, step);
            nextposition.x = Mathf.Clamp(nextposition.x, minX, maxX);
            nextposition.y = Mathf.Clamp(nextposition.y, minY, maxY);
            nextposition.z = -10;

            // CatPivot follows the camera x, and its y is the camera y scaled so that y equal to
            // maxY gives 2: with maxY 4, a camera y of 2 gives a pivot y of 1.
            CatPivot.position = new Vector3(nextposition.x, nextposition.y * 2 / maxY, CatPivot.position.z);
            transform.position = nextposition;
            
            // After 1.2 seconds, seeing the target point alone ends the pan, which covers targets
            // near a clamped edge where both side points may not fit on screen.
            if(Time.timeSinceLevelLoad - StartTime > 1.2f)
            {
                if(InfiniteCameraCanSeePoint(Camera.main, Target))
                {
                    break;
                }
            }
        }

        DustParticle.transform.position = Target;
        DustParticle.SetActive(true);
        SoundManager.instance.PlaySound("Poof");
        item.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        CatDressManager.instance.DisableAlphaClothes();
        Cat.maincat.CatFace.color = new Color(1, 1, 1, 1);
        Cat.maincat.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);

        SoundManager.instance.PlaySound("Coin get");
        Cat.maincat.DisableHandCoin();
        Cat.maincat.DisableHandGem();

        DustParticle.SetActive(false);
        // Dragging resumes only after the reveal has finished.
        locked = false;
    }

    void Start()
    {
        OriginPosition = transform.position;
        vertExtent = Camera.main.orthographicSize;
        // Half-width comes from half-height times aspect: size 5 on a 1920 by 1080 screen gives
        // about 8.89.
        horzExtent = vertExtent * Screen.width / Screen.height;
        // With that extent and a background spanning x from -20 to 20, the camera centre stays
        // between -11.11 and 11.11.
        maxX = RoomBG.bounds.max.x - horzExtent;
        minX = RoomBG.bounds.min.x + horzExtent;

        maxY = RoomBG.bounds.max.y - vertExtent;
        minY = RoomBG.bounds.min.y + vertExtent;
    }

    void LateUpdate()
    {
        if(locked)
        {
            // Clearing Drag here means a drag in progress does not resume when the lock ends.
            Drag = false;
            return;
        }

        // Two or more touches skip dragging entirely.
        if (Input.touchCount < 2)
        {
            if (Input.GetMouseButton(0))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // A press that starts over UI, by mouse or by any touch, never begins a drag.
                    if (EventSystem.current.IsPointerOverGameObject()) //if pointer is over the ScrollRect
                        return;

                    foreach (Touch touch in Input.touches)
                    {
                        if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                        {
                            return;
                        }
                    }

                    if (!Drag)
                    {
                        Drag = true;
                        DragTime = Time.timeSinceLevelLoad;
                        StopAllCoroutines();
                        // World point under the pointer at press time, which the drag keeps under
                        // the pointer.
                        Origin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    }
                }
            }
            else
            {
                if (Drag)
                {
                    Drag = false;
                    CurrentPosition = transform.position;
                }
            }

            if (Drag)
            {
                Diference = (Camera.main.ScreenToWorldPoint(Input.mousePosition)) - Camera.main.transform.position;

                // Origin minus the pointer's offset from the camera centre keeps the grabbed world
                // point under the pointer as it moves.
                Vector3 pos = (Origin - Diference) * dragspeed;

                pos.x = Mathf.Clamp(pos.x, minX, maxX);
                pos.y = Mathf.Clamp(pos.y, minY, maxY);

                Camera.main.transform.position = pos;

                CatPivot.position = new Vector3(pos.x, pos.y * 2 / maxY, CatPivot.position.z);
            }
            Debug.DrawLine(Camera.main.transform.position, Origin);
        }
    }
}
