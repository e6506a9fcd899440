/*
 * Makes the golden cat bob up and down and pay one coin per tap for ten seconds after the first
 * tap. OnEnable sets bounds 0.3 units above and below the current position and resets the tap
 * state. Taps over UI elements are ignored. The first tap notifies GoldenCatManager and starts a
 * timer that hides the cat and reports the total tap count.
 */
using UnityEngine;
using System.Collections;

public class TapperGoldenCat : MonoBehaviour
{

    bool Tapped = false;
    int Taps = 0;
    Vector3 OriginalPosition;
    Vector3 UpPosition;
    Vector3 DownPosition;

    public ScaleOnEnable scaleScript;


    void OnEnable()
    {
        OriginalPosition = transform.position;
        UpPosition = new Vector3(transform.position.x, transform.position.y + 0.3f, transform.position.z);
        DownPosition = new Vector3(transform.position.x, transform.position.y - 0.3f, transform.position.z);
        Tapped = false;
        Taps = 0;
    }

    void Update()
    {
        // PingPong runs t from 0 to 1 and back every 2 s on global time, so the phase is not reset
        // when the object is enabled.
        transform.position = Vector3.Lerp(UpPosition, DownPosition, Mathf.PingPong(Time.time, 1));
    }

    void OnMouseDown()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            return;

        // Also checks each touch finger, since the no-argument call covers only the mouse pointer.
        foreach (Touch touch in Input.touches)
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                return;
        }

        if (!Tapped)
        {
            Tapped = true;
            GoldenCatManager.instance.UpdateTime();
            StartCoroutine(DisableAfterTime());
        }
        // Every tap is counted, including the first one, and each pays exactly one coin.
        Taps += 1;
        scaleScript.RunScaleAnimation();
        ItemManager.instance.AddCoins(1);
        SpriteManager.instance.EnableCoinParticle(transform.position);
        SoundManager.instance.PlaySound("Coin get");

    }

    IEnumerator DisableAfterTime()
    {
        yield return new WaitForSeconds(10);
        gameObject.SetActive(false);

        AnaliticsEvents.GoldenCatScore(Taps);
        SoundManager.instance.PlaySound("pop2");
    }

}
