/*
 * Decides whether the one-time shop tutorial should appear and shows it for balls or hats. Each
 * tutorial has a flag saved in prefs that starts at 1, and can only be turned off, either when the
 * tutorial is shown or when Shop unlocks an item of that kind. CanShow asks Shop how many locked
 * items the player can afford before offering a tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTutorialController : MonoBehaviour
{
    public GameObject ballsObj;
    public GameObject hatsObj;

    public Text shopCounterNotificationTxt;

    bool CanShowBallsTutorial
    {
        get
        {
            return (GameDataManager.PlayerPrefsGetInt ("canShowBallShopTutorial", 1) == 1);
        }
        
        // Only false is written, so setting the flag to true has no effect and a tutorial once
        // turned off stays off.
        set
        {
            if (!value)
            {
                GameDataManager.PlayerPrefsSetInt ("canShowBallShopTutorial", 0);
            }
        }
    }
    bool CanShowHatsTutorial
    {
        get
        {
            return (GameDataManager.PlayerPrefsGetInt ("canShowHatsShopTutorial", 1) == 1);
        }

        set
        {
            if (!value)
            {
                GameDataManager.PlayerPrefsSetInt ("canShowHatsShopTutorial", 0);
            }
        }
    }

    public void DontShowNeverBallsTutorial ()
    {
        CanShowBallsTutorial = false;
    }

    public void DontShowNeverHatsTutorial ()
    {
        CanShowHatsTutorial = false;
    }

    public bool CanShow ()
    {
        if (!CanShowBallsTutorial && !CanShowHatsTutorial)
            return false;

        // Requires more than one affordable locked ball; a single affordable ball is not enough.
        if (BoardManager.Instance.shop.GetAvailableBallsCount () > 1 && CanShowBallsTutorial)
            return true;

        if (BoardManager.Instance.shop.GetAvailableHatsCount () > 1 && CanShowHatsTutorial)
            return true;

        return false;
    }

    public void Show ()
    {
        // Balls take priority, and each flag is cleared before the panel shows, so every tutorial
        // appears at most once.
        if (CanShowBallsTutorial)
        {
            CanShowBallsTutorial = false;
            ballsObj.SetActive (true);
            hatsObj.SetActive (false);
        }
        else if (CanShowHatsTutorial)
        {
            CanShowHatsTutorial = false;
            ballsObj.SetActive (false);
            hatsObj.SetActive (true);
        }
        else Debug.LogError ("[GalmeLor] assertion error");

        BoardManager.Instance.SwitchBoard (BoardManager.Board.shopTutorial);
    }

    public void OkButton ()
    {
        SoundManager.Instance.Play (SoundManager.Sound.buttonDown);

        //for status bar back buttons
        BoardManager.Instance.SwitchBoard (BoardManager.Board.levelSelect);
        // The level select switch happens first so that the shop becomes the current board with
        // level select just before it.
        BoardManager.Instance.SwitchBoard (BoardManager.Board.shop);
    }
}
