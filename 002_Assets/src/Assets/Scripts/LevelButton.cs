/*
 * Sets up one level marker on the world map and handles taps on it. Load reads the level's game
 * mode and bandit flag from the World, finds the parent WorldContainer, spawns the graphics prefab
 * under this button and passes it the level data. It also subscribes to the friend-info and
 * level-stats events, so stars refresh and friend avatars are added when data arrives later. Those
 * handlers stay attached until UnsubscribeEvents removes them. OnClicked runs a chain of guards
 * before opening the pre-level UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Candy.Core.Actions;
using Assets.Account;
using Candy;
using System;
using Facebook.MiniJSON;

public class LevelButton : MonoBehaviour
{
    /// <summary>
    /// Optional scene object hidden in Awake; Awake checks it for null before use.
    /// </summary>
    public GameObject MockGraphics;

    public int LevelNumber;
    public LevelButtonGraphics Graphics;
    public LEVEL_GRAPHICS LevelGraphics;
    public GameObject AvatarContainer;
    public GameObject CandyKingContainer;

    public bool IsBanditLevel = false;

    private WorldContainer worldContainer;
    /// <summary>
    /// Becomes true once at least one friend image has been created, so OnUserInfoLoaded does not
    /// add a second set after Load already placed them.
    /// </summary>
    private bool hasSetFriendImages = false;

    private void Awake()
    {
        if(MockGraphics) {
            MockGraphics.SetActive(false);
        }
    }

    /// <summary>
    /// Handler for LevelService.LevelStatsLoaded, subscribed in Load; it needs Graphics to exist,
    /// which Load assigns.
    /// </summary>
    private void OnLevelStatsLoaded()
    {
        Graphics.UpdateStars();
    }

	/// <summary>
	/// Covers the case where Load ran before friend data was ready: SetFriendImages then found no
	/// ids and left hasSetFriendImages false, so this retries.
	/// </summary>
	private void OnUserInfoLoaded()
	{
        if(Account.Instance.Facebook.IsConnected && !hasSetFriendImages) {
            SetFriendImages(worldContainer.FriendWorldImagePrefab);
        }
    }

	private IEnumerator SetFriendImagesDelayed()
	{
        yield return new WaitForSeconds(0.15f);
	}

    public IEnumerator Load(World world)
	{
        // Each call to Load adds these handlers again; UnsubscribeEvents removes one subscription
        // of each.
        AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone += OnUserInfoLoaded;
        LevelService.LevelStatsLoaded += OnLevelStatsLoaded;

        var gameMode = world.GetGameModeFromLevel(LevelNumber);
        LevelGraphics = GetLevelGraphicsFromGameMode(gameMode);
        IsBanditLevel = world.IsLevelBanditLevel(LevelNumber);

        // OnUserInfoLoaded and OnClicked both read worldContainer, so they depend on Load having
        // run first.
        worldContainer = GetComponentInParent<WorldContainer>();
        var levelButtonGraphicsObject = (GameObject)Instantiate(worldContainer.LevelButtonGraphicsPrefab, Vector3.zero, transform.rotation);
        levelButtonGraphicsObject.transform.SetParent(transform);
        levelButtonGraphicsObject.transform.localPosition = new Vector3(0, 0, -0.15f);

        // The current level's graphics get 0.9 scale, unless DidLevelProgress is set; every other
        // level gets 0.75.
        if(LevelNumber == Account.Instance.User.CurrentLevel && !WorldMapProperites.DidLevelProgress) {
            levelButtonGraphicsObject.transform.localScale = Vector3.one * 0.9f;
        } else {
            levelButtonGraphicsObject.transform.localScale = Vector3.one * 0.75f;
        }

        Graphics = levelButtonGraphicsObject.GetComponent<LevelButtonGraphics>();
        Graphics.Show(LevelNumber, Account.Instance.User.CurrentLevel, LevelGraphics, this, IsBanditLevel);

        if(Account.Instance.Facebook.IsConnected) {
            SetFriendImages(worldContainer.FriendWorldImagePrefab);
        }

        yield return null;
    }

    /// <summary>
    /// Shows at most five friend avatars beside the button. With 7 ids, i runs 0..4, giving x =
    /// 0.6, 0.751, 0.902, 1.053, 1.204 and sorting orders 5, 4, 3, 2, 1, so the first friend draws
    /// on top.
    /// </summary>
    private void SetFriendImages(GameObject imagePrefab)
    {
		var friendIds = Account.Instance.Facebook.GetFacebookIDsOnLevel(LevelNumber);
		if(friendIds.Count < 1) {
            return;
        }

        var imagesToAdd = Mathf.Min(friendIds.Count, 5);

        var sort = imagesToAdd;
        for(int i = 0; i < imagesToAdd; i++) {
            // The flag is set only inside the loop, so the early return for zero friends leaves it
            // false and a later friend-info event can retry.
            hasSetFriendImages = true;
			GameObject facebookImageObject = (GameObject)Instantiate(imagePrefab, Vector3.zero, Quaternion.identity);
			facebookImageObject.transform.SetParent(transform);
			facebookImageObject.transform.localPosition = new Vector3(0.6f + 0.151f * i, -0.25f + 0.013f * i, 0.02f * i);
			facebookImageObject.transform.localEulerAngles = Vector3.zero;
			// Lerp with t = 1 returns the end value, so every image gets a uniform scale of 0.255.
			facebookImageObject.transform.localScale = Vector3.Lerp(Vector3.one * 0.18f, Vector3.one * 0.255f, 1);
            facebookImageObject.transform.SetAsFirstSibling();

			WorldFacebookImage worldFacebookImage = facebookImageObject.GetComponent<WorldFacebookImage>();
            // Passing true includes inactive child renderers, so they get the same sorting order.
            var worldImages = worldFacebookImage.GetComponentsInChildren<SpriteRenderer>(true);
            foreach(var renderer in worldImages) {
                renderer.sortingOrder = sort;
            }
            sort--;

            worldFacebookImage.SetImage(friendIds[i], worldFacebookImage.InitImage);
		}
    }

    public void OnClicked()
    {
        // While the avatar animates, a tap starts a 6-second timer that clears the flag and is
        // otherwise ignored. When the flag is clear, StopAllCoroutines cancels every coroutine on
        // this component, including pending timers.
        if(WorldMapProperites.AnimateAvatar) {
            StartCoroutine(TimeoutAnimation());
            return;
        } else {
            StopAllCoroutines();
        }

        if (CBPopupStack.Instance.IsPopupOpen) {
            return;
        }

        if (WorldMapUI.Instance.hiddenTreasureShowing) {
            return;
        }

        // Levels above the player's current level are locked.
        if(LevelNumber > Account.Instance.User.CurrentLevel) {
            return;
        }

        // Taps are ignored while the map is still scrolling faster than 1 in either direction.
        if(Mathf.Abs(worldContainer.CurSpeed) > 1f) {
            return;
        }

        if (Account.Instance.User.Lives <= 0)
        {
            WorldMapUI.Instance.OutOfLivesUI.Show(LevelNumber);
            return;
        }

        if(TutorialManager.Instance.IntroductionToGameTutorialIsPlaying) {
            TutorialManager.Instance.IntroductionToTheGameTutorialNext();
        }

        WorldMapUI.Instance.PreLevelUI.Show(LevelNumber);
        // Stops any remaining map scroll once the pre-level UI is open.
        worldContainer.CurSpeed = 0f;
    }

    private IEnumerator TimeoutAnimation()
    {
        yield return new WaitForSeconds(6);
        WorldMapProperites.AnimateAvatar = false;
    }

	/// <summary>
	/// Game mode strings not listed here, including null, fall through to NORMAL.
	/// </summary>
	private LEVEL_GRAPHICS GetLevelGraphicsFromGameMode(string gameMode)
	{
		switch(gameMode) {
			case "BossMode":
				return LEVEL_GRAPHICS.BOSS;
			case "BuildBridgeMode":
                return LEVEL_GRAPHICS.RAINBOW;
            case "DigDug":
                return LEVEL_GRAPHICS.DIGDUG;
            case "RemoveToffee":
                return LEVEL_GRAPHICS.TOFFEE;
			default:
				return LEVEL_GRAPHICS.NORMAL;
		}
	}

    public void UnsubscribeEvents()
    {
        // Only the wizard instance is null-checked here.
        if (AdventureFrameworkGrandWizard.Instance != null)
        {
            AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone -= OnUserInfoLoaded;
        }
        LevelService.LevelStatsLoaded -= OnLevelStatsLoaded;
    }
}
