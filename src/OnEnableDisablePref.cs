/*
 * On each enable, makes this object's Button interactable, or with DisableObject its Text visible,
 * only when the PlayerPrefs key named by keyname exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnEnableDisablePref : MonoBehaviour {
    public string keyname;
    public bool DisableObject;

    private void OnEnable() {
        if(!PlayerPrefs.HasKey(keyname)) {
            if(!DisableObject) {
                GetComponent<Button>().interactable = false;
            }
            else {
                GetComponent<Text>().enabled = false;
            }
        }
        else {
            if(!DisableObject) {
                GetComponent<Button>().interactable = true;
            }
            else {
                GetComponent<Text>().enabled = true;
            }

        }
    }
}
