/*
 * Forwards a named sound request to the shared SoundManager instance for playback.
 */
using UnityEngine;

public class PlayFX : MonoBehaviour
{
    public PlayFX()
    {
    }

    public void PlaySound( string name )
    {
        SoundManager.instance.PlaySound( name );
    }
}
