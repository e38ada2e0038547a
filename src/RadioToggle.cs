/*
 * Makes a list of UI toggles behave as a radio group, with the chosen toggle's name optionally
 * saved in PlayerPrefs under playerPrefsKey. Awake picks the starting selection and registers
 * toggle as a listener on every button. Each later change runs toggle, which plays the click
 * sound. It switches off the old selection when another button turns on, and puts it back when it
 * is switched off alone. It then stores the new choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RadioToggle : MonoBehaviour
{
    public List<Toggle> toggleButtons;
    public string playerPrefsKey;

    GameObject sound;

    /// <summary>
    /// A value of -1 means nothing is selected yet; toggle then adopts the first button that is on.
    /// </summary>
    int selectedIndex = -1;

    // Use this for initialization
    void Awake()
    {
        sound = GameObject.Find("click_sound");

        // The literal "None" turns persistence off, and the first toggle starts selected.
        if (playerPrefsKey == "None")
        {
            if (toggleButtons.Count > 0)
            {
                toggleButtons[0].isOn = true;
                selectedIndex = 0;
            }
            
            foreach (Toggle t in toggleButtons)
            {
                t.onValueChanged.AddListener(toggle);
            }
        }
        else {
            // With no saved value and at least two toggles, the first toggle's name becomes the
            // default.
            if (toggleButtons.Count > 1 && !PlayerPrefs.HasKey(playerPrefsKey))
            {
                PlayerPrefs.SetString(playerPrefsKey, toggleButtons[0].name);
            }

            // Every button is switched off before listeners are added, so these changes never
            // reach toggle.
            foreach (Toggle t in toggleButtons)
            {
                t.isOn = false;
            }

            int i = 0;

            foreach (Toggle t in toggleButtons)
            {
                // If no name matches, selectedIndex stays -1; if several match, the last one wins.
                if (t.name == PlayerPrefs.GetString(playerPrefsKey))
                {
                    t.isOn = true;
                    selectedIndex = i;
                }
                t.onValueChanged.AddListener(toggle);
                i++;
            }
        }
    }

    public void toggle(bool t)
    {
        sound.audio.Play();
        if (selectedIndex == -1)
        {
            for (int i = 0; i < toggleButtons.Count; i++)
            {
                if (toggleButtons[i].isOn)
                {
                    selectedIndex = i;
                    break;
                }
            }
        }
        else
        {
            int toggled = -1;
            // If more than one other button is on, the highest index wins.
            for (int i = 0; i < toggleButtons.Count; i++)
            {
                if (toggleButtons[i].isOn && i != selectedIndex)
                {
                    toggled = i;
                }
            }
            // Listeners are removed while isOn is changed, so the change does not call toggle
            // again.
            toggleButtons[selectedIndex].onValueChanged.RemoveAllListeners();
            if (toggled != -1)
            {
                toggleButtons[selectedIndex].isOn = false;
            }
            else
            {
                // No other button is on, so the selected one was switched off; it turns back on if
                // it is still interactable.
                toggleButtons[selectedIndex].isOn = toggleButtons[selectedIndex].interactable;
            }

            toggleButtons[selectedIndex].onValueChanged.AddListener(toggle);
            
            if (toggled != -1)
            {
                selectedIndex = toggled;
            }
            
            if (playerPrefsKey != "None")
                PlayerPrefs.SetString(playerPrefsKey, toggleButtons[selectedIndex].name);
        }
    } 
}
