/*
 * Plays a pulse on Target, or on this object's transform when Target is null. The scale is set to
 * MinScale and multiplied by 1.05 every DelayTime until x reaches MaxScale. It is then multiplied
 * by 0.95 until x is at or below OriginalScale, and finally snapped to OriginalScale.
 * RunScaleAnimation stops any running pulse first, so only one runs at a time. With AutoEnable
 * set, the pulse starts on enable and stops on disable.
 */
using UnityEngine;
using System.Collections;

public class ScaleOnEnable : MonoBehaviour
{
    public bool AutoEnable = false;
    public Transform Target;
    private IEnumerator ScaleRoutine;

    #region variables
    public float MinScale = .9f;
    public float OriginalScale = 1f;
    public float MaxScale = 1.1f;
    public float DelayTime = .02f;
    #endregion

    void OnEnable()
    {
        if(AutoEnable)
        {
            RunScaleAnimation();
        }
    }

    void OnDisable()
    {
        if(AutoEnable)
        {
            if(ScaleRoutine != null)
            {
                StopCoroutine(ScaleRoutine);
                ScaleRoutine = null;
            }
        }
    }

    public void RunScaleAnimation()
    {
        if(ScaleRoutine != null)
        {
            StopCoroutine(ScaleRoutine);
            ScaleRoutine = null;
        }
        // Coroutines cannot start on an inactive object, so the call is skipped while the object
        // is inactive.
        if (gameObject.activeInHierarchy)
        {
            ScaleRoutine = ScaleNumerator();
            StartCoroutine(ScaleRoutine);
        }
    }

    IEnumerator ScaleNumerator()
    {
        if(Target == null)
        {
            transform.localScale = new Vector3(MinScale, MinScale, MinScale);
            // Example: with the defaults, 0.9 grows in 5 steps to about 1.149, then shrinks in 3
            // steps to about 0.985 before the snap to 1.
            while( transform.localScale.x < MaxScale)
            {
                transform.localScale = transform.localScale * 1.05f;
                yield return new WaitForSeconds(DelayTime);
            }

            while(transform.localScale.x > OriginalScale)
            {
                transform.localScale = transform.localScale * .95f;
                yield return new WaitForSeconds(DelayTime);
            }
            transform.localScale = new Vector3(OriginalScale, OriginalScale, OriginalScale);
        }
        else
        {
            Target.localScale = new Vector3(MinScale, MinScale, MinScale);
            while(Target.localScale.x < MaxScale)
            {
                Target.localScale = Target.localScale * 1.05f;
                yield return new WaitForSeconds(DelayTime);
            }

            while(Target.localScale.x > OriginalScale)
            {
                Target.localScale = Target.localScale * .95f;
                yield return new WaitForSeconds(DelayTime);
            }
            Target.localScale = new Vector3(OriginalScale, OriginalScale, OriginalScale);
        }
        
    }
}
