/*
 * Shows a yes/no prompt. EnableBox sets the question text, replaces both stored callbacks and
 * activates the box. Either answer hides the box before it runs its callback, and Escape counts as
 * no.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestionBox : MonoBehaviour
{
    public Text TextBox;
    public Action YesAction;
    public Action NoAction;

    public void EnableBox( string Question, Action iYesAction, Action iNoAction = null )
    {
        TextBox.text = Question;
        if( YesAction != null )
        {
            YesAction = null;
        }
        if ( NoAction != null )
        {
            NoAction = null;
        }
        YesAction = iYesAction;
        // A null no-callback is allowed, and CallNoAction then only hides the box.
        NoAction = iNoAction;
        this.gameObject.SetActive( true );
    }

    public void CallYesAction()
    {
        this.gameObject.SetActive( false );
        if ( YesAction != null )
        {
            YesAction.Invoke();
        }
    }

    public void CallNoAction()
    {
        this.gameObject.SetActive( false );
        if ( NoAction != null )
        {
            NoAction.Invoke();
        }
    }

    /// <summary>
    /// Update only runs while the box is active, so Escape answers no only while the prompt is
    /// showing.
    /// </summary>
    void Update()
    {
        if( Input.GetKeyUp( KeyCode.Escape ) )
        {
            CallNoAction();
        }
    }
}
