/*
 * Idles a scene cat by swapping its sprite between Idle1 and Idle2 at random 0.5 to 1.8 second
 * intervals. The swapping starts each time the component is enabled and stops on disable.
 */
using UnityEngine;
using System.Collections;

public class SceneCat : MonoBehaviour 
{
	public int nameID = 0;
	public int ID = 0;
	public Sprite portraitSprite;
    public Sprite Idle1;
    public Sprite Idle2;

    private SpriteRenderer mRenderer;

    void OnEnable()
    {
        StartCoroutine(AnimateFrameRate());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
      

    IEnumerator AnimateFrameRate()
    {
        // The renderer is looked up once and reused on later enables.
        if(mRenderer == null)
            mRenderer = GetComponent<SpriteRenderer>();
        while (isActiveAndEnabled)
        {
            yield return new WaitForSeconds(Random.Range(.5f, 1.8f));

            mRenderer.sprite = Idle1;

            yield return new WaitForSeconds(Random.Range(.5f, 1.8f));
            mRenderer.sprite = Idle2;
        }
        yield return null;
    }
}
