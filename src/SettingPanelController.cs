using UnityEngine;

public class SettingPanelController : MonoBehaviour {

	public GameObject settingsbutton;
	
	public void toggle(int status)
	{
		// Any non-zero status shows the button, and 0 hides it.
		bool b= status==0?false:true;
		
		settingsbutton.SetActive(b);
	}
}
