/*
 * Runs the ball and hat shop. Two scrollers, one per State value and indexed by its int, report
 * the selected item ID, and UpdateBoard turns that ID into a name, a price and the choice of
 * unlock, equip or unequip button. Scroller IDs follow an older order while the name and price
 * arrays follow a newer one, so every lookup passes through GetBallIndexFromID or
 * GetHatIndexFromID. Unlocks, equipped IDs and the current tab are kept in player prefs through
 * GameDataManager. Camera moves and the unlock sequence run as coroutines, and
 * playingUnlockObjectAnim blocks the button handlers while the unlock sequence plays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Shop : MonoBehaviour
{
    public enum State { balls, hats };

    //where camera should be placed during animations
    public Transform cameraTrans;
    /// <summary>
    /// Local camera position used while the shop is hidden; cameraShowPos is taken from the
    /// camera's starting local position in Start.
    /// </summary>
    public Vector3 cameraHidePos;
    Vector3 cameraShowPos;

    /// <summary>
    /// Lerp factor per second for the camera coroutines; larger values reach the target in fewer
    /// frames.
    /// </summary>
    public float speed = 4f;

    public Scroller[] scrollers;
    public GuiRectAnim[] buttonHighlights;
    public GameObject[] dotsForSlider;

    public PlayerPreviewObject shopPlayerPreview;
    public PlayerPreviewObject menuPlayerPreview;

    public GuiAnim previewParentAnim;
    public GuiImageAnim slidersBg;

    public GuiRectAnim buttonUnlock;
    public GuiRectAnim buttonEquip;
    public GuiRectAnim buttonUnequip;

    public RotateHat hat;

    public Text objectName;
    public Text objectPrice;
    GameObject objectPriceGameObject;

    public Transform unlockParticleTransform;

    public SpriteColorAnim mainPreviewPaddle;

    public GameObject scrollerPaddle;
    /// <summary>
    /// Indexed by [(int)State, item ID]. Entries stay null for items that were already unlocked
    /// when Start built the paddles.
    /// </summary>
    public GameObject[,] scrollersPaddles;

    public GameObject invisibleUnlockButton;

    //in GameDataManager
    State shopState;

    //depend on getall ids array
    // 0 is black all ids manager
    int equippedBallID;
    /// <summary>
    /// Equipped IDs are scroller IDs, with 0 as the free default (first ball, no hat), saved under
    /// "equippedBallID" and "equippedHatID".
    /// </summary>
    int equippedHatID;

    //info
    bool needToCancelButton;

    //to avoid wrong description text showing when
    //after unequipping a hat
    bool afterUnequip;

    //enum with ID's cant be used because of value 0 - default NOT UNLOCKED
    //this way 0 is only black ball

    //new id-s are higher by 1
    int[] ballIndexFromOldToNew = 
    {
        0, 1, 2, 5, 7, 9,
        10, 15, 17, 19, 20, 21,
        23, 3, 4, 6, 8, 12,
        14, 16, 18, 24, 26, 27,
        28, 29, 11, 13, 22, 25,
    };

    //also in order of new ballID-s
    string[] ballNames =
    {
        "Black Ball", "Stripped Ball", "Basket Ball",
        "Hypno Ball", "Tennis Ball", "Green Grass", "Billiard Ball",
        "Star Power", "Polka Dots", "Cyan Ball",
        "Purple & Black", "Bowling Time!", "Beach Ball", "Boooaaaall!",
        "Alien Ball", "Blue vs. Black", "Clown Ball", "Volley Ball",
        "Weirdest Dots", "Power Ball", "Plain Ball",
        "Helping Hand", "Fearless Globe", "Blue Stripe",
        "Mindless Ball", "Watching Eye", "Dot, dot, dot...",
        "Pika Ball", "Static Ball", "Space Ball",
    };

    //also in order of new ballID-s
    int[] ballPrices =
    {
        0, 300, 600,
        2000, 2000, 1200, 2000,
        1200, 2000, 1200,
        1200, 3000, 2000, 3000,
        2500, 1200, 2500, 1200,
        2500, 1200, 1200,
        2000, 3000, 2000,
        2500, 3000, 2500, 3000,
        3000, 3000,
    };

    /// <summary>
    /// Hat IDs map with an offset: this table has one entry fewer than hatNames because ID 0 is
    /// handled outside it, and GetHatIndexFromID adds 1 to the stored value.
    /// </summary>
    int[] hatIndexFromOldToNew =
    {
        0, 5, 11, 13, 15, 21,
        1, 2, 4, 6, 10, 16,
        18, 19, 20, 3, 7, 8,
        12, 17, 14, 9,
    };

    //also in order of new hatID's
    string[] hatNames =
    {
        "No hat", "Baseball Cap", "Flying Cap",
        "Rice Hat", "Like a Sir", "Wizard Hat",
        "In the Army", "Construction Worker", "King's Attire",
        "Wild, Wild West", "Don Corleone", "Hey, Santa!",
        "Chef Sense", "War Bonnet", "Stop! Police!",
        "Working Class Hero", "Syberian Hat", "Irish Surprise",
        "Mexican Fiesta", "A-Grade Hat", "Bunny Trouble",
        "Pillaging Equipment", "Cute Hat",
    };

    //also in order of new hatID's
    int[] hatPrices =
    {
        0, 1500, 4000,
        4000, 5000, 4000,
        2000, 4000, 8000,
        8000, 10000, 4000,
        3000, 8000, 3000,
        10000, 3000, 4000,
        8000, 4500, 4500,
        4500, 3000,
    };


    int GetBallIndexFromID (int id)
    {
        // Example: ID 3 reads index 5, so the name is ballNames[5] "Green Grass" and the price is
        // ballPrices[5] = 1200.
        return ballIndexFromOldToNew[id];
    }

    /// <summary>
    /// Inverse of GetBallIndexFromID by linear search; returns -1 when no ID maps to the given
    /// index.
    /// </summary>
    int GetBallIDFromIndex (int index)
    {
        for (int a = 0; a < ballIndexFromOldToNew.Length; a++)
        {
            if (ballIndexFromOldToNew[a] == index)
            {
                return a;
            }
        }

        return -1;
    }

    int GetHatIndexFromID (int id)
    {
        Debug.Log ("GetHatIndexFromID: " + id);

        if (id == 0)
            return 0;

        // Example: ID 3 reads hatIndexFromOldToNew[2] = 11 and returns 12, giving "Chef Sense" at
        // price 3000. Callers subtract 1 before SetHatPreview, so ID 0 becomes -1.
        return hatIndexFromOldToNew[id - 1] + 1;
    }



    /// <summary>
    /// Loads the saved equipped IDs (default 0) and applies them to both the shop preview and the
    /// menu preview.
    /// </summary>
    void StartInitPreviews ()
    {
        equippedBallID = GameDataManager.PlayerPrefsGetInt ("equippedBallID", 0);
        equippedHatID = GameDataManager.PlayerPrefsGetInt ("equippedHatID", 0);

        shopPlayerPreview.SetBallPreview (GetBallIndexFromID (equippedBallID), false);
        menuPlayerPreview.SetBallPreview (GetBallIndexFromID (equippedBallID), false);

        //preview parents position will be set in show and hide functions

        shopPlayerPreview.SetHatPreview (GetHatIndexFromID (equippedHatID) - 1);
        menuPlayerPreview.SetHatPreview (GetHatIndexFromID (equippedHatID) - 1);
    }


	/// <summary>
	/// Wires the scroller events, parks the camera and restores the saved tab. After one frame it
	/// hides the camera and shop object, loads the previews and puts a paddle over every locked
	/// item.
	/// </summary>
	IEnumerator Start ()
    {
        objectPriceGameObject = objectPrice.gameObject;

        for (int a = 0; a < scrollers.Length; a++)
        {
            scrollers[a].OnScrollerMoved += HandleScrollerMoved;
        }

        for (int a = 0; a < scrollers.Length; a++)
        {
            scrollers[a].OnItemSelected += HandleSelectedItem;
        }

        // Must be read before the next line moves the camera, or the show position would be lost.
        cameraShowPos = cameraTrans.localPosition;
		cameraTrans.localPosition = cameraHidePos;

        // The saved int is cast straight to State, with balls as the default.
        SetShopState ((State) GameDataManager.PlayerPrefsGetInt ("shopState", (int) State.balls));

        yield return null;

        cameraTrans.gameObject.SetActive (false);
        gameObject.SetActive (false);

        StartInitPreviews ();

        // Sized by the longest scroller so one rectangular array covers both tabs.
        int maxItemsOnScroller = 0;

        for (int a = 0; a < scrollers.Length; a++)
        {
            if (maxItemsOnScroller < scrollers[a].itemsCount)
            {
                maxItemsOnScroller = scrollers[a].itemsCount;
            }
        }

        scrollersPaddles =  new GameObject[scrollers.Length, maxItemsOnScroller];

        for (int shopIndex = 0; shopIndex < scrollers.Length; shopIndex++)
        {
            //itemsCount
            for (int a = 0; a < scrollers[shopIndex].itemsCount; a++)
            {
                // Casting shopIndex to State relies on the scrollers being ordered like the enum:
                // index 0 balls, 1 hats.
                if (!IsObjectUnlocked ((State) shopIndex, a))
                {
                    Transform paddle = Instantiate (scrollerPaddle).transform;

                    paddle.parent = scrollers[shopIndex].transform;
                    // Sits at the item's slot along the scroller, using the negated pozycje value,
                    // slightly raised and pushed toward the camera.
                    paddle.localPosition = new Vector3 (-scrollers[shopIndex].pozycje[a], 0.04f, -2f);

                    scrollersPaddles[shopIndex, a] = paddle.gameObject;
                }
            }
        }

        // The template is deactivated only after every copy exists, so the copies keep the active
        // state it had while they were made.
        scrollerPaddle.SetActive (false);
    }

    void HandleScrollerMoved ()
    {
        // Set while the scroller is moving and cleared by HandleSelectedItem when a target is
        // chosen.
        needToCancelButton = true;
    }

    void HandleSelectedItem (int itemID)
    {
        needToCancelButton = false;

        //set desc text and playerpreview
        switch (shopState)
        {
            case State.balls:

                // Only the shop preview follows browsing; the menu preview changes only in
                // EquipObject.
                shopPlayerPreview.SetBallPreview (GetBallIndexFromID (itemID), true);
                break;

            case State.hats:

                shopPlayerPreview.SetHatPreview (GetHatIndexFromID (itemID) - 1);
                break;
        }

        UpdateBoard ();
    }


    public void ButtonUnequipHat ()
    {
        if (playingUnlockObjectAnim)
            return;
        
        // The hat jump plays only for hats; both tabs then equip the scroller's target and refresh
        // the board.
        SoundManager.Instance.Play (SoundManager.Sound.buttonDown);
        UnequipHat ();
        UpdateBoard ();
    }

    public void ButtonEquip ()
    {
        if (playingUnlockObjectAnim)
            return;
        
        SoundManager.Instance.Play (SoundManager.Sound.buttonDown);

        switch (shopState)
        {
            case State.hats:

                hat.Jump ();
                break;

            case State.balls:

                break;
        }

        EquipObject ();
        UpdateBoard ();
    }

    /// <summary>
    /// Buys the active scroller's target if enough diamonds are held, otherwise opens the diamond
    /// shop.
    /// </summary>
    public void ButtonUnlock ()
    {
        if (playingUnlockObjectAnim)
            return;
        
        SoundManager.Instance.Play (SoundManager.Sound.buttonDown);

        int currentTarget = -1;

        switch (shopState)
        {
            case State.balls:

                currentTarget = scrollers[0].GetTargetIndex ();
                break;

            case State.hats:

                currentTarget = scrollers[1].GetTargetIndex ();
                break;
        }

        // The price comes from the tab's price table through the ID mapping, and HasMoney decides
        // which branch runs.
        int objectPrice = GetObjectPrice (currentTarget);

        if (MissionsManager.Instance.HasMoney (objectPrice))
        {
            MissionsManager.Instance.SpendMoney (objectPrice);

            switch (shopState)
            {
                case State.balls:

                    ExponeaManager.Instance.TrackVirtualPaymentEvent (
                        ballNames[GetBallIndexFromID (currentTarget)], 
                        ExponeaManager.CauseOfResourcesSpend.ball_store, 
                        objectPrice, 
                        ExponeaManager.TypeOfResourcesSpend.diamonds
                    );
                    break;

                case State.hats:

                    ExponeaManager.Instance.TrackVirtualPaymentEvent (
                        hatNames[GetHatIndexFromID (currentTarget)], 
                        ExponeaManager.CauseOfResourcesSpend.hat_store, 
                        objectPrice, 
                        ExponeaManager.TypeOfResourcesSpend.diamonds
                    );
                    break;
            }

            // Started by name. The coroutine equips and refreshes the board after about 1.5 s,
            // while UnlockObject below saves the unlock to prefs at once.
            StartCoroutine ("UnlockObjectAnimationCor");

            UnlockObject (currentTarget);
        }
        else
        {
            GameManager.Instance.ShowDiamondShop ();
            // Makes the next Show skip snapping the sliders back to the equipped items, so the
            // item the player was trying to buy stays selected.
            dontMoveSlidersOnShow = true;
        }
    }

    /// <summary>
    /// Saves the active scroller's target as the equipped ID for the current tab and updates the
    /// menu preview.
    /// </summary>
    void EquipObject ()
    {
        int currentTarget = -1;

        switch (shopState)
        {
            case State.balls:

                currentTarget = scrollers[0].GetTargetIndex ();

                equippedBallID = currentTarget;
                menuPlayerPreview.SetBallPreview (GetBallIndexFromID (equippedBallID), false);
                GameDataManager.PlayerPrefsSetInt ("equippedBallID", equippedBallID);
                break;

            case State.hats:

                currentTarget = scrollers[1].GetTargetIndex ();

                equippedHatID = currentTarget;
                menuPlayerPreview.SetHatPreview (GetHatIndexFromID (currentTarget) - 1);
                GameDataManager.PlayerPrefsSetInt ("equippedHatID", equippedHatID);
                break;
        }

        // Runs for both tabs, so equipping a ball also puts the equipped hat back on the shop
        // preview in place of any hat that was only browsed.
        shopPlayerPreview.SetHatPreview (GetHatIndexFromID (equippedHatID) - 1);
    }

    /// <summary>
    /// Stores hat ID 0 and sets afterUnequip. The next UpdateBoard reads that flag once to show "no
    /// hat", hide the price and reset the shop preview's hat.
    /// </summary>
    void UnequipHat ()
    {
        equippedHatID = 0;
        menuPlayerPreview.SetHatPreview (GetHatIndexFromID (equippedHatID) - 1);
        GameDataManager.PlayerPrefsSetInt ("equippedHatID", equippedHatID);

        afterUnequip = true;
    }

    /// <summary>
    /// Compares against the current tab's equipped ID; the other tab's equipped item is ignored.
    /// </summary>
    bool IsObjectEquipped (int ID)
    {
        switch (shopState)
        {
            case State.balls:
                return (equippedBallID == ID);

            case State.hats:
                return (equippedHatID == ID);

            default:
                return false;
        }
    }

    /// <summary>
    /// Rebuilds the board for the current tab's target ID. It restarts the name animation, sets the
    /// price, then picks the buttons for one of three cases: equipped, unlocked but not equipped,
    /// or locked.
    /// </summary>
    void UpdateBoard ()
    {
        int currentTarget = -1;

        switch (shopState)
        {
            case State.balls:
                currentTarget = scrollers[0].GetTargetIndex ();
                currentObjectName = ballNames[GetBallIndexFromID (currentTarget)];
                break;

            case State.hats:
                currentTarget = scrollers[1].GetTargetIndex ();
                currentObjectName = hatNames[GetHatIndexFromID (currentTarget)];
                break;
        }

        if (afterUnequip)
            currentObjectName = "no hat";

        // Stopped and restarted by name so a name animation already running is cut off before the
        // new one starts.
        StopCoroutine ("ShowTxt");
        StartCoroutine ("ShowTxt");

        int objectPrice = GetObjectPrice (currentTarget);
        // "N0" adds group separators and no decimals, for example 10000 becomes "10,000" in an
        // English culture.
        this.objectPrice.text = objectPrice.ToString ("N0");

        if (IsObjectEquipped (currentTarget))
        {
            invisibleUnlockButton.SetActive (false);
            buttonUnlock.Hide ();
            buttonEquip.Hide ();

            // An equipped ball, or hat ID 0, offers no unequip button; any other equipped hat
            // does.
            if (shopState == State.balls || (shopState == State.hats && currentTarget == 0))
            {
                buttonUnequip.Hide ();
            }
            else
            {
                buttonUnequip.Show ();
            }

            objectPriceGameObject.SetActive (false);
            mainPreviewPaddle.Hide ();
        }
        else
        {
            if (IsObjectUnlocked (currentTarget))
            {
                invisibleUnlockButton.SetActive (false);
                buttonUnlock.Hide ();
                
                // Hat ID 0 is never equipped by button. For example, with hat 3 equipped and the
                // slider on ID 0, both equip and unequip stay hidden.
                if (shopState == State.hats && currentTarget == 0)
                {
                    buttonEquip.Hide ();
                }
                else
                {
                    buttonEquip.Show ();
                }

                buttonUnequip.Hide ();
                objectPriceGameObject.SetActive (false);
                mainPreviewPaddle.Hide ();
            }
            else
            {
                invisibleUnlockButton.SetActive (true);
                buttonUnlock.Show ();
                buttonEquip.Hide ();
                buttonUnequip.Hide ();
                // The price text shows only for a nonzero price.
                objectPriceGameObject.SetActive (objectPrice > 0);
                mainPreviewPaddle.Show ();
            }
        }

        // Overrides the branches above once after UnequipHat, then clears the flag.
        if (afterUnequip)
        {
            objectPriceGameObject.SetActive (false);
            shopPlayerPreview.SetHatPreview (GetHatIndexFromID (equippedHatID) - 1);
            afterUnequip = false;
        }
    }

    /// <summary>
    /// Example: ball ID 1 maps to index 1 and returns 300. A State outside both cases returns 0.
    /// </summary>
    int GetObjectPrice (int ID)
    {
        switch (shopState)
        {
            case State.balls:

                return ballPrices[GetBallIndexFromID (ID)];

            case State.hats:

                return hatPrices[GetHatIndexFromID (ID)];

            default:
                
                return 0;
        }
    }

    bool IsObjectUnlocked (int ID)
    {
        // ID 0 is unlocked in every tab, so no pref is read for it.
        if (ID == 0)
            return true;

        return IsObjectUnlocked (shopState, ID);
    }

    /// <summary>
    /// Unlocks are saved per ID under "ballUnlocked" + ID or "hatUnlocked" + ID with value 1; any
    /// other stored value, or no value, counts as locked.
    /// </summary>
    bool IsObjectUnlocked (State objectType, int ID)
    {
        if (ID == 0)
            return true;

        int objectUnlockedFromPrefs = 0;

        switch (objectType)
        {
            case State.balls:

                objectUnlockedFromPrefs = GameDataManager.PlayerPrefsGetInt ("ballUnlocked" + ID, 0);
                break;

            case State.hats:

                objectUnlockedFromPrefs = GameDataManager.PlayerPrefsGetInt ("hatUnlocked" + ID, 0);
                break;
        }

        return (objectUnlockedFromPrefs == 1);
    }

    /// <summary>
    /// Saves the unlock and the item's name for the current tab, turns off that tab's tutorial and
    /// removes the item's paddle.
    /// </summary>
    void UnlockObject (int ID)
    {
        switch (shopState)
        {
            case State.balls:

                GameDataManager.PlayerPrefsSetInt ("ballUnlocked" + ID, 1);
                GameDataManager.PlayerPrefsSetString ("LastUnlockedBallName", ballNames[GetBallIndexFromID (ID)]);
                GameManager.Instance.shopTutorialController.DontShowNeverBallsTutorial ();
                break;

            case State.hats:

                GameDataManager.PlayerPrefsSetInt ("hatUnlocked" + ID, 1);
                GameDataManager.PlayerPrefsSetString ("LastUnlockedHatName", hatNames[GetHatIndexFromID (ID)]);
                GameManager.Instance.shopTutorialController.DontShowNeverHatsTutorial ();
                break;
        }

        // The catch discards any exception from this lookup, for example a null entry for an ID
        // that had no paddle created.
        try
        {
            scrollersPaddles[(int)shopState, ID].SetActive (false);
        }
        catch (System.Exception)
        {

        }
    }


    string currentObjectName;
    /// <summary>
    /// Animates objectName to currentObjectName: it first erases one character per frame, then
    /// types the new name one character every 0.05 s.
    /// </summary>
    IEnumerator ShowTxt ()
    {
        // If the text already matches, nothing is erased or retyped.
        if (currentObjectName == objectName.text)
            yield break;

        string tmp = objectName.text;

        while (tmp.Length > 0)
        {
            tmp = tmp.Substring (0, tmp.Length - 1);
            objectName.text = tmp;
            yield return null;
        }

        // The wait is in real time, so timeScale has no effect. Substring stops at Length - 1, so
        // the line after the loop writes the full name; "No hat" takes six waits, about 0.3 s.
        for (int a = 0; a < currentObjectName.Length; a++)
        {
            objectName.text = currentObjectName.Substring (0, a);
            yield return new WaitForSecondsRealtime (0.05f);
        }

        objectName.text = currentObjectName;
    }


    public void ShopMainButtonPressed ()
    {
    }

    public void ScrollLeftButton ()
    {
        if (playingUnlockObjectAnim)
            return;
        
        SoundManager.Instance.Play (SoundManager.Sound.buttonDown);

        // Scrolls only the scroller of the current tab, indexed by the State value.
        scrollers[(int)shopState].ScrollLeft ();
    }

    public void ScrollRightButton ()
    {
        if (playingUnlockObjectAnim)
            return;
        
        SoundManager.Instance.Play (SoundManager.Sound.buttonDown);

        scrollers[(int)shopState].ScrollRight ();
    }

    void SetShopState (State state)
    {
        if (shopState != state)
        {
            shopState = state;
            // Prefs are written only when the tab actually changes.
            GameDataManager.PlayerPrefsSetInt ("shopState", (int) shopState);
        }

        // buttonHighlights and dotsForSlider must have at least as many entries as scrollers; each
        // is shown for the current tab and hidden for the others.
        for (int a = 0; a < scrollers.Length; a++)
        {
            if (a == (int) shopState)
            {
                scrollers[a].gameObject.SetActive (true);
                buttonHighlights[a].Show ();
                dotsForSlider[a].gameObject.SetActive (true);
            }
            else
            {
                scrollers[a].gameObject.SetActive (false);
                buttonHighlights[a].Hide ();
                dotsForSlider[a].gameObject.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Set by ButtonUnlock when the diamond shop opens, and consumed by the next Show.
    /// </summary>
    bool dontMoveSlidersOnShow;

    public bool show = false;
    public void Show ()
    {
        // The camera restarts from the hide position so ShowCor always slides in from the same
        // place.
        cameraTrans.localPosition = cameraHidePos;
        cameraTrans.gameObject.SetActive (true);

        show = true;
        gameObject.SetActive (true);

        // Cancels any running HideCor, whose final step would otherwise deactivate the shop that
        // is being opened.
        StopAllCoroutines ();
        StartCoroutine (ShowCor ());

        slidersBg.Show ();

        previewParentAnim.Show ();

        if (dontMoveSlidersOnShow)
        {
            dontMoveSlidersOnShow = false;
        }
        else
        {
            // The sliders and the shop preview go back to the equipped items unless
            // dontMoveSlidersOnShow was set.
            scrollers[0].SetSliderPosImmediately (equippedBallID);
            scrollers[1].SetSliderPosImmediately (equippedHatID);

            shopPlayerPreview.SetBallPreview (GetBallIndexFromID (equippedBallID), true);
            shopPlayerPreview.SetHatPreview (GetHatIndexFromID (equippedHatID) - 1);
        }

        UpdateBoard ();

        if (PluginManager.IsPluginManagerReady)
        {
            PluginManager.SetGameState (PMGameState.store);
        }
    }

    public void Hide ()
    {
        // Ignored during the unlock sequence and when the shop is not shown.
        if (playingUnlockObjectAnim)
            return;
        
        if (!show)
            return;
        
        show = false;

        // The object must be active for HideCor to run, and HideCor deactivates the object and
        // camera once it finishes.
        gameObject.SetActive (true);

        StopAllCoroutines ();
        StartCoroutine (HideCor ());

        slidersBg.Hide ();

        previewParentAnim.Hide ();

        if (PluginManager.IsPluginManagerReady)
        {
            PluginManager.SetGameState (PMGameState.main_menu);
        }
    }



    public void ShowBallsShop ()
    {
        if (playingUnlockObjectAnim)
            return;
        
        // Pressing the current tab's button does nothing.
        if (shopState == State.balls)
            return;
        
        SoundManager.Instance.Play (SoundManager.Sound.buttonDown);

        slidersBg.Hide ();

        // Also cuts off a running ShowTxt or camera coroutine before the switch starts.
        StopAllCoroutines ();
        StartCoroutine (SwitchToBalls ());


        //disable all objects that can be changed when switching to other scroller
        //this is to avoid showing wrong description text at first frame after switch
        invisibleUnlockButton.SetActive (false);
        buttonUnlock.Hide ();
        buttonEquip.Hide ();
        buttonUnequip.Hide ();
        mainPreviewPaddle.Hide ();
    }

    public void ShowHatsShop ()
    {
        if (playingUnlockObjectAnim)
            return;
        
        if (shopState == State.hats)
            return;
        
        SoundManager.Instance.Play (SoundManager.Sound.buttonDown);

        slidersBg.Hide ();

        StopAllCoroutines ();
        StartCoroutine (SwitchToHats ());

        //disable all objects that can be changed when switching to other scroller
        //this is to avoid showing wrong description text at first frame after switch
        invisibleUnlockButton.SetActive (false);
        buttonUnlock.Hide ();
        buttonEquip.Hide ();
        buttonUnequip.Hide ();
        mainPreviewPaddle.Hide ();
    }

    /// <summary>
    /// Waits for the partial camera retreat, then swaps tabs while the view is pulled back and
    /// slides the camera in again.
    /// </summary>
    IEnumerator SwitchToBalls ()
    {
        yield return StartCoroutine (HideForSwitchCor ());

        SoundManager.Instance.Play (SoundManager.Sound.switchShopState);

        //hat slider can stay where is is
        if (!IsObjectUnlocked (scrollers[1].GetTargetIndex ()))
        {
            // A hat slider left on a locked hat snaps back to the equipped hat; an unlocked one
            // keeps its position.
            scrollers[1].SetSliderPosImmediately (equippedHatID);
        }

        SetShopState (State.balls);

        StartCoroutine (ShowCor ());

        slidersBg.Show ();

        UpdateBoard ();
    }

    IEnumerator SwitchToHats ()
    {
        yield return StartCoroutine (HideForSwitchCor ());

        SoundManager.Instance.Play (SoundManager.Sound.switchShopState);

        //ball slider can stay where is is
        if (!IsObjectUnlocked (scrollers[0].GetTargetIndex ()))
        {
            scrollers[0].SetSliderPosImmediately (equippedBallID);
        }

        SetShopState (State.hats);

        StartCoroutine (ShowCor ());

        slidersBg.Show ();

        UpdateBoard ();
    }



    /// <summary>
    /// The camera eases toward its target: with speed 4 at 60 fps each frame covers about 0.067 of
    /// the remaining distance. The loop ends once the camera is within 0.1 units, and the do-while
    /// always runs at least one step.
    /// </summary>
    IEnumerator ShowCor ()
    {
        bool anim = true;

        do
        {
            cameraTrans.localPosition = Vector3.Lerp (cameraTrans.localPosition, cameraShowPos, Time.deltaTime * speed);

            if (Vector3.Distance (cameraTrans.localPosition, cameraShowPos) < 0.1f)
            {
                anim = false;
            }

            yield return null;
        }
        while (anim);
    }

    IEnumerator HideCor ()
    {
        bool anim = true;

        do
        {
            cameraTrans.localPosition = Vector3.Lerp (cameraTrans.localPosition, cameraHidePos, Time.deltaTime * speed);

            if (Vector3.Distance (cameraTrans.localPosition, cameraHidePos) < 0.1f)
            {
                anim = false;
            }

            yield return null;
        }
        while (anim);

        // The shop and camera are deactivated only after the camera is within 0.1 units of the
        // hide position.
        gameObject.SetActive (false);
        cameraTrans.gameObject.SetActive (false);
    }

    /// <summary>
    /// Moves at a tenth of the normal speed and stops within 7.5 units of the hide position, so the
    /// switch only pulls the camera part of the way back.
    /// </summary>
    IEnumerator HideForSwitchCor ()
    {
        bool anim = true;

        do
        {
            cameraTrans.localPosition = Vector3.Lerp (cameraTrans.localPosition, cameraHidePos, Time.deltaTime * speed * 0.1f);

            if (Vector3.Distance (cameraTrans.localPosition, cameraHidePos) < 7.5f)
            {
                anim = false;
            }

            yield return null;
        }
        while (anim);
    }


    //next 2 are used for game
    public int GetCurrentBall ()
    {
        // Returns the name-array index of the equipped ball, not its scroller ID.
        return GetBallIndexFromID (equippedBallID);
    }

    public int GetCurrentEquippedHat ()
    {
        // Returns -1 when no hat is equipped.
        return GetHatIndexFromID (equippedHatID) - 1;
    }



    /// <summary>
    /// Set for the whole unlock sequence; the button handlers and Hide return early while it is
    /// true.
    /// </summary>
    bool playingUnlockObjectAnim;

    /// <summary>
    /// Hides the controls and locks the scrollers, flies diamonds from the price text and plays
    /// sounds. After 1.5 s real time it equips and refreshes; after about 2.1 s in total it
    /// restores the board and the scrollers.
    /// </summary>
    IEnumerator UnlockObjectAnimationCor ()
    {
        playingUnlockObjectAnim = true;

        BoardManager.Instance.boards[(int)BoardManager.Board.shop].HideControls ();
        invisibleUnlockButton.SetActive (false);
        buttonUnlock.Hide ();

        for (int a = 0; a < scrollers.Length; a++)
        {
            scrollers[a].enabled = false;
        }

        // objectPrice here is the price Text field, used as one end of the diamond flight.
        ParticlesManager.Instance.ShowDiamondsAnim (ParticlesManager.Instance.diamondsAnimTarget.position,
            objectPrice.transform.position, 100);

        yield return new WaitForSecondsRealtime (0.1f);

        SoundManager.Instance.Play (SoundManager.Sound.spendCoins);

        yield return new WaitForSecondsRealtime (1.4f);

        EquipObject ();
        UpdateBoard ();

        ParticlesManager.Instance.ShowParticles (Color.white, unlockParticleTransform.position, 100);

        yield return new WaitForSecondsRealtime (0.1f);

        SoundManager.Instance.Play (SoundManager.Sound.shopUnlock);

        yield return new WaitForSecondsRealtime (0.5f);

        BoardManager.Instance.boards[(int)BoardManager.Board.shop].Show ();

        for (int a = 0; a < scrollers.Length; a++)
        {
            scrollers[a].enabled = true;
        }

        playingUnlockObjectAnim = false;
    }





    /// <summary>
    /// Counts unlocked IDs over ballNames.Length and subtracts 1 for ID 0, which is always
    /// unlocked.
    /// </summary>
    public int GetUnlockedBallsCount ()
    {
        int count = 0;
        for (int a = 0; a < ballNames.Length; a++)
        {
            if (IsObjectUnlocked (State.balls, a))
                count++;
        }

        return count - 1;
    }

    public int GetUnlockedHatsCount ()
    {
        int count = 0;
        for (int a = 0; a < hatNames.Length; a++)
        {
            if (IsObjectUnlocked (State.hats, a))
                count++;
        }

        return count - 1;
    }

    public string LastUnlockedBallName ()
    {
        return GameDataManager.PlayerPrefsGetString ("LastUnlockedBallName", string.Empty);
    }

    public string LastUnlockedHatName ()
    {
        return GameDataManager.PlayerPrefsGetString ("LastUnlockedHatName", string.Empty);
    }

    /// <summary>
    /// ID 0 is included but its price is 0 in both tabs, so the sum covers only bought items.
    /// </summary>
    public int TotalSpendForBalls ()
    {
        int count = 0;
        for (int a = 0; a < ballNames.Length; a++)
        {
            if (IsObjectUnlocked (State.balls, a))
                count += ballPrices[GetBallIndexFromID (a)];
        }

        return count;
    }

    public int TotalSpendForHats ()
    {
        int count = 0;
        for (int a = 0; a < hatNames.Length; a++)
        {
            if (IsObjectUnlocked (State.hats, a))
                count += hatPrices[GetHatIndexFromID (a)];
        }

        return count;
    }

    /// <summary>
    /// Uses the equipped ID; for hats, ID 0 gives "No hat".
    /// </summary>
    public string CurrentBallName ()
    {
        return ballNames[GetBallIndexFromID (equippedBallID)];
    }

    public string CurrentHatName ()
    {
        return hatNames[GetHatIndexFromID (equippedHatID)];
    }

    public int GetAvailableBallsCount ()
    {
        int count = 0;
        int diamondsCount = MissionsManager.Instance.missionBoardController.Diamonds;
        for (int a = 0; a < ballPrices.Length; a++)
        {
            // ID 0 never counts because it is always unlocked.
            if (ballPrices[GetBallIndexFromID (a)] <= diamondsCount && !IsObjectUnlocked (State.balls, a))
                count++;
        }

        // Counts the locked items that the diamonds held can pay for.
        return count;
    }

    public int GetAvailableHatsCount ()
    {
        int count = 0;
        int diamondsCount = MissionsManager.Instance.missionBoardController.Diamonds;
        for (int a = 0; a < hatPrices.Length; a++)
        {
            // Loops over hatPrices.Length IDs, one more than hatIndexFromOldToNew holds, matching
            // the +1 offset in GetHatIndexFromID.
            if (hatPrices[GetHatIndexFromID (a)] <= diamondsCount && !IsObjectUnlocked (State.hats, a))
                count++;
        }

        return count;
    }
}
