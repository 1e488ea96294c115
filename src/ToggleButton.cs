/*
 * Two-state button backed by PlayerPrefs, where a stored 0 means on, 1 means off, and a missing
 * key reads as on. Enabling loads the state, sets the sprite and adds a click listener, and
 * disabling removes it. Each click flips the state, saves it, swaps the sprite and calls
 * GDPRConsentManager.OnGDPRStatusChange(false).
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour {

	public Sprite imgToggleOn;
	public Sprite imgToggleOff;
	public Button btnToggle;
	public bool isToggleOn = true;
	public string prefName;
	private void OnEnable()
	{
		// A missing key defaults to 0, so a first launch starts on.
		isToggleOn = PlayerPrefs.GetInt(prefName,0) == 0 ? true : false;
		InitChangeToggleState();
		if (btnToggle != null) {
			btnToggle.onClick.AddListener (() => {
				isToggleOn = !isToggleOn;
				ChangeToggleState ();
			});
		}
	}

	private void OnDisable()
	{
		if (btnToggle != null) {
			// Removes the runtime listeners, so enabling again does not stack a second toggle
			// handler.
			btnToggle.onClick.RemoveAllListeners ();
		}
	}

	void ChangeToggleState()
	{
		if (isToggleOn) {
			PlayerPrefs.SetInt(prefName,0);
			btnToggle.GetComponent<Image> ().sprite = imgToggleOn;
		}
		else {
			PlayerPrefs.SetInt(prefName,1);
			btnToggle.GetComponent<Image> ().sprite = imgToggleOff;
		}
        Singleton<GDPRConsentManager>.Instance.OnGDPRStatusChange(false);
	}
	/// <summary>
	/// Same as ChangeToggleState but without the consent call; used when the component is enabled.
	/// </summary>
	void InitChangeToggleState()
	{
		if (isToggleOn) {
			PlayerPrefs.SetInt(prefName,0);
			btnToggle.GetComponent<Image> ().sprite = imgToggleOn;
		}
		else {
			PlayerPrefs.SetInt(prefName,1);
			btnToggle.GetComponent<Image> ().sprite = imgToggleOff;
		}
	}
}
