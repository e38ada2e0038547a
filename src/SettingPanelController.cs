/*
 * Shows the settings button for a nonzero status, hides it for zero.
 */
using UnityEngine;

public class SettingPanelController : MonoBehaviour {

	public GameObject settingsbutton;
	
	public void toggle(int status)
	{
		settingsbutton.SetActive(status != 0);
	}
}
