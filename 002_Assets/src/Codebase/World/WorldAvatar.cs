/*
 * Places the player's avatar on the world map and animates it to a newly unlocked level. Awake
 * subscribes to the world-loaded and friend-info events and sets the Facebook picture when
 * connected. When the world loads, WaitForPopup waits until blocking popups close and places the
 * avatar at a start button. It then lights the stars on the just-played button and, after a level
 * gain, lights the new button and moves the avatar along a curve. MoveCoroutine ends by showing a
 * tutorial, gem-seed popup or pre-level UI and unlocking world scrolling.
 */
using System.Collections;
using System.Linq;
using Assets.Account;
using UnityEngine;

public class WorldAvatar : MonoBehaviour
{
    public SpriteRenderer AvatarImage;
    public FacebookFriendImage Image;
    public AnimationCurve MoveCurve;
    public int CurrentLevel = 0;

    void Awake()
    {
        // Both handlers are attached in Awake so they are in place before the world finishes
        // loading.
        WorldMediator.Instance.WorldLoaded += OnWorldLoaded;
        AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone += OnUserInfoLoaded;
        if (Account.Instance.Facebook.IsConnected)
        {
            Image.SetImage(Account.Instance.User.FacebookId, SetAvatarImage);
        }

    }

    void OnUserInfoLoaded()
    {
        if (Account.Instance.Facebook.IsConnected)
            Image.SetImage(Account.Instance.User.FacebookId, SetAvatarImage);
    }

    public void SetAvatarImage(Texture2D texture)
    {
        try
        {
            // The sprite is centred on the texture at 20 pixels per unit; any failure only logs a
            // warning and leaves the old sprite.
            var mySprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2, 20);
            AvatarImage.sprite = mySprite;
        }
        catch
        {
            Debug.LogWarning("unable to set facebook image");
        }
    }

    void OnWorldLoaded()
    {
        StartCoroutine(WaitForPopup(WorldMapProperites.DidLevelProgress, WorldMapProperites.JustPlayedLevel));
    }


    IEnumerator WaitForPopup(bool didLevelProgress, int justPlayedLevel)
    {
        // The account level is capped at 144 for every button lookup below.
        CurrentLevel = Account.Instance.User.CurrentLevel > 144 ? 144 : Account.Instance.User.CurrentLevel;
        // Stays at one second if nothing blocked, and drops to 0.1 seconds once any wait loop has
        // run.
        var waitToShowProgression = 1f;
        var boosterUnLocked = FindObjectOfType<BoosterUnlocked>();
        // The popup is looked up once, and the loop ends when that object is destroyed, because
        // Unity treats destroyed objects as equal to null.
        while (boosterUnLocked != null)
        {
            // Always Wait A little Before Hijacking the scroll view 
            waitToShowProgression = 0.1f;
            yield return null;
        }

        var buyCoinsPopup = FindObjectOfType<BuyCoinsPopup>();
        while (buyCoinsPopup != null)
        {
            // Always Wait A little Before Hijacking the scroll view 
            waitToShowProgression = 0.1f;
            yield return null;
        }

        // A positive hiddenTreasureTrigger preference holds progression until something resets it
        // to zero.
        while (PlayerPrefs.GetInt("hiddenTreasureTrigger", 0) > 0)
        {
            // Always Wait A little Before Hijacking the scroll view 
            waitToShowProgression = 0.1f;
            yield return null;
        }

        var hiddenTreasure = FindObjectOfType<HiddenTreasurePopup>();
        while (hiddenTreasure != null)
        {
            // Always Wait A little Before Hijacking the scroll view 
            waitToShowProgression = 0.1f;
            yield return null;
        }

        while (CBPopupStack.Instance.IsPopupOpen)
        {
            waitToShowProgression = 0.1f;
            yield return null;
        }

        // After a level gain, the avatar starts one button back so it can move forward later; at
        // level 144 with stars it stays put.
        if (didLevelProgress)
        {
            if (CurrentLevel >= 144 && Account.Instance.LevelStats.GetNumberOfStars(144) > 0)
            {
                PlaceAvatar(144);
            }
            else
            {
                PlaceAvatar(CurrentLevel - 1);
            }
        }
        else
        {
            int level;
            // Example: with CurrentLevel 8, a just-played level of 7 gives 8, 3 gives 3, and 0
            // gives 8.
            if (CurrentLevel == justPlayedLevel + 1)
            {
                level = CurrentLevel;
            }
            else
            {
                level = justPlayedLevel == 0 ? CurrentLevel : justPlayedLevel;
            }
            PlaceAvatar(level);
        }

        if (WorldMapProperites.ShowPlayerStarProgress && justPlayedLevel > 0)
        {
            yield return new WaitForSeconds(waitToShowProgression);
            var buttonToLightUp = FindLevelButton(justPlayedLevel);
            // The just-played button must exist under this avatar's parent; inactive children are
            // searched as well.
            buttonToLightUp.GetComponentsInChildren<LevelButtonGraphics>(true)[0].LightUpStar();

            // After a level gain, the wait is cut to one second so the move animation can follow.
            float timeToYield = didLevelProgress ? 1 : 3;
            yield return new WaitForSeconds(timeToYield);
            WorldMapProperites.ShowPlayerStarProgress = false;
            WorldMapProperites.AnimateAvatar = false;
        }
        if (didLevelProgress && CurrentLevel <= 144)
        {
            WorldMapProperites.AnimateAvatar = true;
            // Example: CurrentLevel 10 moves from button 9 to 10 and lights 10; CurrentLevel 1
            // stays on button 1.
            var fromLevel = CurrentLevel == 1 ? CurrentLevel : CurrentLevel - 1;

            var fromButton = FindLevelButton(fromLevel);
            var from = GetPosition(fromButton);
            var to = GetPosition(FindLevelButton(CurrentLevel));
            var buttonToLightUp = FindLevelButton(fromLevel + 1);
            var levelButtonGraphics = buttonToLightUp.GetComponentInChildren<LevelButtonGraphics>();
            if (levelButtonGraphics != null)
            {
                levelButtonGraphics.LightUpNewLevel();
                // Two seconds matches the delay LightUp waits before adding the highlight effect.
                yield return new WaitForSeconds(2);
            }

            MoveAvatar(from, to);
            WorldMapProperites.AnimateAvatar = false;
        }
        else if (Debug.isDebugBuild && WorldMapDebug.Instance.FeedbackDebug)
        {
            // In debug builds with FeedbackDebug set, the star, new-level and move animations are
            // replayed without a real level gain.
            yield return StartCoroutine(ProgressionFeedBackDebug(CurrentLevel, CurrentLevel - 1));
        }


    }

    IEnumerator ProgressionFeedBackDebug(int currentLevel, int fromLevel)
    {
        var from = GetPosition(FindLevelButton(fromLevel));
        var to = GetPosition(FindLevelButton(CurrentLevel));
        yield return new WaitForSeconds(1);

        var buttonToLightUp = FindLevelButton(fromLevel);
        var levelButtonGraphics = buttonToLightUp.GetComponentInChildren<LevelButtonGraphics>();
        levelButtonGraphics.TurnOffCurrentLevelIndicator();
        levelButtonGraphics.LightUpStar();
        yield return new WaitForSeconds(1);

        buttonToLightUp = FindLevelButton(fromLevel + 1);
        levelButtonGraphics = buttonToLightUp.GetComponentInChildren<LevelButtonGraphics>();
        levelButtonGraphics.LightUpNewLevel();
        MoveAvatar(from, to);
        yield return new WaitForSeconds(2);

        WorldMapDebug.Instance.FeedbackDebug = false;
    }

    private void MoveAvatar(Vector3 from, Vector3 to)
    {
        StartCoroutine(MoveCoroutine(from, to, 1f));
    }

    private void PlaceAvatar(int level)
    {
        CheckIfFriendsAreAtSameButton(level, false);
        var to = GetPosition(FindLevelButton(level));
        // The 0.1 x offset matches the one MoveCoroutine adds, so placed and moved avatars end at
        // the same spot.
        to = new Vector3(to.x + 0.1f, to.y, to.z);
        transform.position = to;
    }

    public LevelButton FindLevelButton(int levelNumber)
    {
        // Searches all buttons under the avatar's parent, including inactive ones, and returns
        // null if none has that number.
        return transform.parent.GetComponentsInChildren<LevelButton>(true)
            .FirstOrDefault(b => b.LevelNumber == levelNumber);
    }

    Vector3 GetPosition(LevelButton button)
    {
        if (button.AvatarContainer != null)
        {
            return button.AvatarContainer.transform.position;
        }
        // Used when a button has no AvatarContainer; it shifts the avatar slightly right, up and
        // toward the camera.
        return button.transform.position + new Vector3(0.55f, 0.1f, -0.125f);
    }

    IEnumerator MoveCoroutine(Vector3 from, Vector3 to, float duration)
    {
        to = new Vector3(to.x + 0.1f, to.y, to.z);
        // Friends already on the target button slide right to make room, and those on the previous
        // button slide left.
        CheckIfFriendsAreAtSameButton(CurrentLevel, true);
        CheckIfFriendsWasAtSameButton(CurrentLevel - 1);
        var dir = (to - from).normalized;
        var perp = new Vector3(-dir.y, dir.x);
        // The curve's control point lies 45% of the way along and 0.35 units to the side in the XY
        // plane, so the path arcs.
        var controlPoint = Vector3.Lerp(from, to, 0.45f) + perp * 0.35f;
        float t = 0;
        yield return new WaitForSeconds(0.15f);
        // The loop ends only when the curve output reaches 1 and pos equals to, so MoveCurve must
        // finish at a value of 1.
        while (transform.position != to)
        {
            t += Time.deltaTime;
            float l = MoveCurve.Evaluate(t / duration);
            // Quadratic Bezier: at l = 0.5 the position is 0.25 from + 0.5 controlPoint + 0.25 to.
            var pos = (1 - l) * (1 - l) * from + 2 * l * (1 - l) * controlPoint + l * l * to;
            transform.position = pos;
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);
        // The level-14 tutorial unlocks scrolling itself and returns early, so the gem-seed popup
        // and pre-level UI are skipped.
        if (!SecondaryMechanicTutorial.HideUntilNextSession && CurrentLevel == 14 && UserPrefs.GetInt("SecondaryMechanicTutorialHasShown", 0) == 0)
        {
            TutorialManager.Instance.ShowSecondaryMechanicTutorial();
            WorldMediator.Instance.WorldScrollLocked = false ;
           yield break;
        }

        // The gem-seed popup is shown only once a seed has not been received, no popup is open and
        // the level is above 5.
        var ShowFirstGemSeed = UserPrefs.GetInt("HaveGottenSeed", 0) != 1 && !CBPopupStack.Instance.IsPopupOpen && CurrentLevel > 5;
        if (ShowFirstGemSeed)
        {
            WorldMapUI.Instance.ShowFirstGemSeedPopup();
            yield return new WaitForSeconds(0.15f);
        }

        if (!CBPopupStack.Instance.IsPopupOpen && Account.Instance.User.CurrentLevel <= 144)
        {
            // The pre-level UI opens for the player's current level only when no popup is open and
            // the level is at most 144.
            WorldMapUI.Instance.PreLevelUI.Show(Account.Instance.User.CurrentLevel);
        }
        // Scrolling is unlocked here on every path except the tutorial branch, which unlocks it
        // itself.
        WorldMediator.Instance.WorldScrollLocked = false;
    }

    void CheckIfFriendsWasAtSameButton(int levelNumber)
    {
        var button = FindLevelButton(levelNumber);
        WorldFacebookImage[] friendImages = button.gameObject.GetComponentsInChildren<WorldFacebookImage>();
        foreach (var friendImage in friendImages)
        {
            friendImage.MoveLeftSmooth();
        }
    }

    void CheckIfFriendsAreAtSameButton(int levelNumber, bool smooth)
    {
        // Levels above 144 have no button, so friend images are looked up on the last button.
        if (levelNumber > 144)
        {
            levelNumber = 144;
        }
        var button = FindLevelButton(levelNumber);
        WorldFacebookImage[] friendImages = button.gameObject.GetComponentsInChildren<WorldFacebookImage>();
        foreach (var friendImage in friendImages)
        {
            if (smooth)
            {
                friendImage.MoveRightSmooth();
            }
            else
            {
                friendImage.MoveRight();
            }
        }
    }

    void OnDestroy()
    {
        // Removes only the friend-info handler, and only while the wizard singleton still exists.
        if (AdventureFrameworkGrandWizard.Instance != null)
        {
            AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone -= OnUserInfoLoaded;
        }
    }
}
