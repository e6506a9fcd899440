/*
 * Captures the overview camera's render target as an image and opens the Android share sheet with
 * it, wrapped in a white flash that fades out. TakeScreenShot first makes sure write-storage
 * permission is held. If it is not, it asks for permission and waits for the callback. Before the
 * capture it moves the cat pivot to the origin and hides the game UI. Afterwards the pivot and UI
 * are restored and a share analytics event is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HiResCreenShots : MonoBehaviour
{
	public RenderTexture overviewTexture;

	public GameObject CatPivot;

	private Vector3 OriginalCatVector = Vector3.zero;

	public string path = string.Empty;

	private GameObject OVcamera;

	public Image Flash;

	private Camera camOV;

	private bool hasWritePermission;

	/// <summary>
	/// Set by the permission callback, and the coroutine polls this flag every frame until it
	/// becomes true.
	/// </summary>
	private bool permissionAnswered;

	private void Start()
	{
		camOV = GetComponent<Camera>();
	}

	public void TakeScreen()
	{
		// The object is activated first because a coroutine cannot be started on an inactive
		// GameObject.
		gameObject.SetActive(true);
		StartCoroutine(TakeScreenShot());
	}

	private string fileName(int width, int height)
	{
		return $"screen_{width}x{height}_{DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")}.png";
	}

	private void HandleActionPermissionsRequestCompleted(AN_GrantPermissionsResult res)
	{
		Debug.Log("HandleActionPermissionsRequestCompleted");
		foreach (KeyValuePair<AN_ManifestPermission, AN_PermissionState> item in res.RequestedPermissionsState)
		{
			// Any granted entry counts, so granting only the read permission also sets
			// hasWritePermission.
			if (item.Value == AN_PermissionState.PERMISSION_GRANTED)
			{
				hasWritePermission = true;
			}
		}
		permissionAnswered = true;
	}

	public IEnumerator TakeScreenShot()
	{
		Flash.color = Color.white;
		Flash.gameObject.SetActive(true);
		hasWritePermission = PermissionsManager.IsPermissionGranted(AN_ManifestPermission.WRITE_EXTERNAL_STORAGE);
		if (!hasWritePermission)
		{
			permissionAnswered = false;
			PermissionsManager.ActionPermissionsRequestCompleted += HandleActionPermissionsRequestCompleted;
			SA_Singleton<PermissionsManager>.Instance.RequestPermissions(AN_ManifestPermission.WRITE_EXTERNAL_STORAGE, AN_ManifestPermission.READ_EXTERNAL_STORAGE);
			while (!permissionAnswered)
			{
				yield return null;
			}
			// Permission was refused, so the flash and this object are turned off without
			// capturing anything.
			if (!hasWritePermission)
			{
				Flash.gameObject.SetActive(false);
				gameObject.SetActive(false);
				yield break;
			}
		}
		// Vector3.zero means no position is saved yet, and the field is reset to zero after the
		// capture.
		if (OriginalCatVector == Vector3.zero)
		{
			OriginalCatVector = CatPivot.transform.position;
		}
		CatPivot.transform.position = Vector3.zero;
		InventoryManager.instance.GameUI.SetActive(false);
		yield return new WaitForEndOfFrame();
		RenderTexture active = RenderTexture.active;
		// ReadPixels reads from RenderTexture.active, so the camera target is made active,
		// rendered and read, and then the previous active texture is restored.
		RenderTexture.active = camOV.targetTexture;
		camOV.Render();
		Texture2D texture2D = new Texture2D(camOV.targetTexture.width, camOV.targetTexture.height, TextureFormat.RGB24, false);
		texture2D.ReadPixels(new Rect(0f, 0f, camOV.targetTexture.width, camOV.targetTexture.height), 0, 0);
		texture2D.Apply();
		RenderTexture.active = active;
		Debug.Log(OriginalCatVector);
		CatPivot.transform.position = OriginalCatVector;
		OriginalCatVector = Vector3.zero;
		byte[] bytes = texture2D.EncodeToPNG();
		string filename = fileName(texture2D.width, texture2D.height);
		// Builds a timestamped name under persistentDataPath from the image size, for example
		// screen_1024x768_ followed by the local time to the second.
		path = Application.persistentDataPath + "/" + filename;
		AndroidSocialGate.StartShareIntent("KleptoKats!!", LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.Sharing_Text_1), texture2D, string.Empty);
		Destroy(texture2D);
		while (Flash.color.a > 0f)
		{
			// Alpha drops by 0.05 per physics step, so a fully white flash fades out in about 20
			// steps.
			Flash.color = new Color(1f, 1f, 1f, Flash.color.a - 0.05f);
			yield return new WaitForFixedUpdate();
		}
		Flash.gameObject.SetActive(false);
		gameObject.SetActive(false);
		InventoryManager.instance.GameUI.SetActive(true);
		AnaliticsEvents.ShareRoomEvent();
	}
}
