/*
 * Drives the character store panel from a scrolling character list. It subscribes to
 * ScrollPositionController.OnIndexChange in Start and unsubscribes in OnDestroy. On each index
 * change it parks every character preview at y = 100 and puts the chosen one at the origin. When
 * IsStore is set, it shows the epic or normal logo. It then lets the chosen Character set up the
 * points and souls buttons. After that, the ads, Facebook and Instagram blocks run in that order,
 * and each can hide the buttons set up before it.
 */
using MenuAnimations;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions.CharacterStore
{
    internal class StoreCharacters : MonoBehaviour
    {
        [SerializeField] internal CellMaker maker;
        [SerializeField] internal Button buttonPoints;
        [SerializeField] internal Button buttonsSouls;
        [SerializeField] internal Button buttonAds;

        [SerializeField] internal Button buttonInstagram;
        [SerializeField] internal Button buttonFacebook;

        [SerializeField] internal Text buttonPointText;
        [SerializeField] internal Text buttonSoulsText;
        [SerializeField] internal Button buttonPlay;



        /// <summary>
        /// Both images are hidden at the end of every index change, after the setup calls that
        /// receive them.
        /// </summary>
        [SerializeField] internal Image WinInRoulette, GetInDailyGift;

        [SerializeField] GameObject animatedCharacters;


        [SerializeField] CharNames logos = new CharNames();

        /// <summary>
        /// Holds the last index passed to AssignIndex, and is what the button setup calls receive.
        /// </summary>
        int index;

        [SerializeField] Text adsButtonText;
        [SerializeField] Image filedBarForAdsButton;

        /// <summary>
        /// When false, index changes leave the logo sprite and title as they are.
        /// </summary>
        internal bool IsStore;

        void Awake()
        {
            // these two buttons just for matching.
            buttonPoints.gameObject.SetActive(false);
            // Both start hidden, so nothing shows until an index change lets a Character set them
            // up.
            buttonsSouls.gameObject.SetActive(false);

            animatedCharacters.SetActive(true);
        }

        private void Start()
        {
            // Subscribing in Start means index changes raised before this object's Start are not
            // seen.
            ScrollPositionController.OnIndexChange += OnIndexChanged;
        }

        private void OnDestroy()
        {
            // Removing the handler keeps the static event from calling into this destroyed
            // component.
            ScrollPositionController.OnIndexChange -= OnIndexChanged;
        }

        /// <summary>
        /// All Characters have to initialzie their stores data.
        /// </summary>
        internal void StoreInitialization()
        {
            // Every Character in maker.all gets its Init call. StoreInitialization has to run
            // before store data such as storeData is read on an index change.
            foreach (var c in maker.all)
                c.Init();
        }

        /// <summary>
        /// Assign inital index!
        /// </summary>
        internal void AssignIndex(int _index)
        {
            // The stored index is what gets passed to every button setup call; each index change
            // assigns the hero shown.
            index = _index;
        }

        /// <summary>
        /// Event which is exist in another scripts.
        /// </summary>
        /// <param name="characterIndex"></param>
        private void OnIndexChanged(int characterIndex)
        {
            // Skips the whole update when the list is null or empty, or when the entry at the new
            // index is null.
            if (maker.all != null)
                if (maker.all.Count > 0)
                    if (maker.all[characterIndex] != null)
                    {
                        // Assigned before the setup calls below, so the index they receive equals
                        // characterIndex.
                        AssignIndex(characterIndex);
                        // Every preview is moved to y = 100 first, then only the selected one is
                        // put back at the origin. Exactly one character is shown at a time.
                        foreach (var i in maker.all)
                            i.current.transform.localPosition = new Vector3(0, 100, 0);

                        AudioManager.instance.Scrolling();
                        maker.all[characterIndex].current.transform.localPosition = new Vector3(0, 0, 0);


                        if (IsStore)
                        {
                            if (maker.all[characterIndex].data.isSpecial)
                            {
                                logos.Logo.sprite = logos.epic;
                                logos.LogoTitle.text = maker.all[characterIndex].storeData.CharacterName;
                            }
                            else
                            {
                                logos.Logo.sprite = logos.normal;
                                logos.LogoTitle.text = maker.all[characterIndex].storeData.CharacterName;
                            }
                        }
                        
                        if (maker.all[characterIndex] != null)
                            if (maker.all[characterIndex].cell != null &&
                                maker.all[characterIndex].cell.img != null &&
                                maker.all[characterIndex].GetCorrectSprite() != null)
                            {
                                // Refreshes the list cell's image only when the cell, its image
                                // and the sprite are all present.
                                maker.all[characterIndex].cell.img.sprite = maker.all[characterIndex].GetCorrectSprite();
                            }

                        // Points setup runs before souls setup. Each gets SetUnselectedOther as a
                        // callback for clearing the selection held by another character.
                        maker.all[characterIndex].SetupButtonPoints(index, buttonPlay, buttonPoints, buttonsSouls,
                            buttonPointText, maker.all[characterIndex].cell.img, SetUnselectedOther, WinInRoulette,
                            GetInDailyGift);
                        maker.all[characterIndex].SetupButtonSouls(index, buttonPlay, buttonsSouls, buttonPoints,
                            buttonSoulsText, maker.all[characterIndex].cell.img, SetUnselectedOther, WinInRoulette,
                            GetInDailyGift);



                        // BUY FOR ADS
                        if (maker.all[characterIndex].storeData.CanBuyForAds() &&
                            !maker.all[characterIndex].isUnlocked())
                        {
                            // An ads-purchasable, locked character swaps the points and souls
                            // buttons for the ads button. The Facebook and Instagram blocks below
                            // still run, and they hide the ads button when they apply.
                            buttonPoints.gameObject.SetActive(false);
                            buttonsSouls.gameObject.SetActive(false);
                            buttonAds.gameObject.SetActive(true);
                            WinInRoulette.gameObject.SetActive(false);
                            GetInDailyGift.gameObject.SetActive(false);

                            Character characterReference = maker.all[characterIndex];
                            characterReference.SetupButtonAds(buttonAds, buttonPlay, index, SetUnselectedOther,
                                characterReference.cell.img, adsButtonText, filedBarForAdsButton);
                        }
                        else
                            buttonAds.gameObject.SetActive(false);

                        // GET SOUL FROM FACEBOOK
                        if (maker.all[characterIndex].storeData.forFacebook && !maker.all[characterIndex].isUnlocked())
                        {
                            // For a locked Facebook character, only the Facebook button stays
                            // visible among the purchase buttons. The Instagram block runs after
                            // this one, so when both flags are set, Instagram wins.
                            buttonPoints.gameObject.SetActive(false);
                            buttonsSouls.gameObject.SetActive(false);
                            buttonAds.gameObject.SetActive(false);
                            buttonInstagram.gameObject.SetActive(false);
                            buttonFacebook.gameObject.SetActive(true);
                            WinInRoulette.gameObject.SetActive(false);
                            GetInDailyGift.gameObject.SetActive(false);

                            Character characterReference = maker.all[characterIndex];
                            characterReference.SetupFacebook(buttonFacebook, buttonPlay, index, SetUnselectedOther,
                                characterReference.cell.img);
                        }
                        else
                            buttonFacebook.gameObject.SetActive(false);

                        // GET SOUL FROM INSTAGRAM
                        if (maker.all[characterIndex].storeData.forInstagram && !maker.all[characterIndex].isUnlocked())
                        {
                            // Runs last of the three, so its choice of visible purchase button is
                            // final.
                            buttonPoints.gameObject.SetActive(false);
                            buttonsSouls.gameObject.SetActive(false);
                            buttonAds.gameObject.SetActive(false);
                            buttonInstagram.gameObject.SetActive(true);
                            buttonFacebook.gameObject.SetActive(false);
                            WinInRoulette.gameObject.SetActive(false);
                            GetInDailyGift.gameObject.SetActive(false);

                            Character characterReference = maker.all[characterIndex];
                            characterReference.SetupInsta(buttonInstagram, buttonPlay, index, SetUnselectedOther,
                                characterReference.cell.img);
                        }
                        else
                            buttonInstagram.gameObject.SetActive(false);


                        // HIDE THEM!
                        WinInRoulette.gameObject.SetActive(false);
                        // These two are hidden on every index change, overriding anything the
                        // setup calls did to them.
                        GetInDailyGift.gameObject.SetActive(false);
                    }
        }

        private void SetUnselectedOther()
        {
            // Only the first character marked as selected is cleared. If none is selected, nothing
            // happens.
            if (maker.all.Exists(a => a.GetData().isSelected))
                maker.all.Find(a => a.GetData().isSelected).SetUnselected();
        }

        internal void SetLogo()
        {
            // Puts back the plain logo and clears the title text set by index changes in store
            // mode.
            logos.Logo.sprite = logos.logoSprite;
            logos.LogoTitle.text = "";
        }
    }
}
