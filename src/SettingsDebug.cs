/*
 * Hidden debug tool that wipes saved preferences. While the component is enabled, Update watches
 * for four or more touches held past 3.5 seconds and then opens a confirmation popup; accepting
 * clears the prefs and shows a notice for 3 seconds. The component starts disabled and checks only
 * between StartCheckingPrefsClear and StopCheckingPrefsClear, and opening the popup disables it
 * again until the popup is closed.
 */
using UnityEngine;

public class SettingsDebug : MonoBehaviour
{
    public GameObject popupObj;
    public GameObject prefsClearedObj;

    /// <summary>
    /// Static, so the GUI-off toggle is shared by every instance and can be read without a
    /// reference to this component.
    /// </summary>
    public static bool disableGUI = false;

    public UnityEngine.UI.Text enableDisableGUIButtonText;

    bool allowDebug;

	private float startCheckTime;
	void Start ()
    {
        allowDebug = true;
		popupObj.SetActive (false);
		prefsClearedObj.SetActive (false);
        // Update does nothing until StartCheckingPrefsClear turns the component on.
        enabled = false;
    }

	public void StartCheckingPrefsClear ()
    {
		popupObj.SetActive (false);
		prefsClearedObj.SetActive (false);
        enabled = true;
    }

	public void StopCheckingPrefsClear ()
    {
        enabled = false;
    }

	void Update ()
    {
        if (!allowDebug) return;

		// Any frame with fewer than four touches restarts the timer, so all four touches must be
		// held without a break for the full 3.5 seconds.
		if (Input.touchCount >= 4)
        {
            // 3.5 seconds
			if (startCheckTime + 3.5f < Time.time)
            {
				ShowPopup ();
			}
		} 
		else
        {
			startCheckTime = Time.time;
		}
	}

	void ShowPopup ()
    {
        if (!allowDebug) return;

		// Disabling stops Update, so the popup opens only once per hold; HidePopup turns checking
		// back on.
		enabled = false;
		popupObj.SetActive (true);
	}

	void HidePopup ()
    {
        if (!allowDebug) return;

		enabled = true;
		popupObj.SetActive (false);
	}

	public void PopupOk ()
    {
        if (!allowDebug) return;

        GameDataManager.PlayerPrefsDeleteAll ();
		HidePopup ();
		prefsClearedObj.SetActive (true);
		// Invoked by method name, so renaming HidePrefsCleared would silently break the delayed
		// hide.
		Invoke ("HidePrefsCleared", 3f);		
	}

	void HidePrefsCleared ()
    {
        if (!allowDebug) return;

        prefsClearedObj.SetActive (false);
	}

	public void PopupNo ()
    {
        if (!allowDebug) return;
        HidePopup ();
	}

    public void EnableDisableGUI ()
    {
        disableGUI = !disableGUI;

        if (disableGUI)
        {
            enableDisableGUIButtonText.text = "GUI: off";
        }
        else
        {
            enableDisableGUIButtonText.text = "GUI: on";
        }
    }
}
