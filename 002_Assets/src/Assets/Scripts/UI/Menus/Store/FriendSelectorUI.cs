/*
 * Builds a two-column, scrollable grid of friend checkboxes and returns whichever friends in the
 * current filter are checked. Init orders the friends, sizes FriendContainer and starts
 * InitFriendsList, which clones FriendItem across frames and then sets the static friendsInitiated
 * flag. The filter and select-all coroutines spin on that flag, so they can be started before the
 * grid exists. Each filter rebuilds currentFilteredfriendItemList from friendItemList, and that
 * working set is what GetSelectedFriends, select-all and scroll culling use. Select-all takes its
 * state from ToggleAllGameObject itself.
 */
using Assets.Account;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FriendSelectorUI : MonoBehaviour
{
    /// <summary>
    /// Template row; cloned once per friend after being deactivated, so clones start inactive.
    /// </summary>
    public FriendSelectorItemUI FriendItem;
    public Transform FriendContainer;
    public GameObject FilterContainer;
    public Toggle ToggleAllGameObject;
    public Button CandyBanditFriendsButton;
    public Button AllFriendsButton;

    private const int FriendItemHeight = 75;
    /// <summary>
    /// Width of the active-row window while scrolling and the count of images loaded during the
    /// build.
    /// </summary>
    private const int ScrollToListPositionConstant = 14;
    private const float scrollPositionOffset = 0f;

    /// <summary>
    /// Static: every instance of this class shares it; false during a build, true after.
    /// </summary>
    private static bool friendsInitiated = false;

    private List<FriendSelectorItemUI> friendItemList = new List<FriendSelectorItemUI>();
    /// <summary>
    /// Working set for the current filter; rows culled by scrolling remain in it.
    /// </summary>
    private List<FriendSelectorItemUI> currentFilteredfriendItemList = new List<FriendSelectorItemUI>();

    private Sprite buttonTab;
    private Sprite buttonTabGray;
    private Image CandyBanditFriendsButtonImage;
    private Image AllFriendsButtonImage;

    /// <summary>
    /// Remembered select-all state, reapplied after filter changes.
    /// </summary>
    private bool lastToggleValue = true;

    /// <summary>
    /// Set by NotAllIsToggledAnymore so the next ToggleAll call is skipped once instead of
    /// unchecking or rechecking everything.
    /// </summary>
    private bool DoNotUpdateToggleAll;
    /// <summary>
    /// Equals the number of preloaded images, so scrolling that computes 14 is ignored.
    /// </summary>
    private int lastIndex = ScrollToListPositionConstant;

    public void Awake()
    {
        buttonTab = Resources.Load<Sprite>("Sprites/Sort_Tab");
        buttonTabGray = Resources.Load<Sprite>("Sprites/Sort_Tab_Grey");
        CandyBanditFriendsButtonImage = CandyBanditFriendsButton.gameObject.GetComponent<Image>();
        AllFriendsButtonImage = AllFriendsButton.gameObject.GetComponent<Image>();
    }

    public List<FacebookFriend> GetSelectedFriends()
    {
        return currentFilteredfriendItemList.Where(f => f.Checkbox.isOn).Select(f => f.Friend).ToList();
    }

    /// <summary>
    /// A given friendList is used as is; without one, non-invitable friends are listed first when
    /// filterPlayingFriends is true, invitable ones otherwise. Height is 85 per row of two, e.g. 9
    /// friends give 5 rows, 425 units.
    /// </summary>
    public void Init(List<FacebookFriend> friendList = null, bool filterPlayingFriends = false, bool preselectAll = false)
    {
        List<FacebookFriend> availableFriends;
        if (filterPlayingFriends)
        {
            availableFriends = friendList ?? Account.Instance.Facebook.Friends.Where(f => !f.IsInvitable).ToList();
            if (friendList == null)
            {
                availableFriends.AddRange(Account.Instance.Facebook.Friends.Where(f => f.IsInvitable).ToList());
            }
        }
        else
        {
            availableFriends = friendList ?? Account.Instance.Facebook.Friends.Where(f => f.IsInvitable).ToList();
            if (friendList == null)
            {
                availableFriends.AddRange(Account.Instance.Facebook.Friends.Where(f => !f.IsInvitable).ToList());
            }
        }
        var rect = FriendContainer.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(550f, (Mathf.Ceil(availableFriends.Count / 2f) * 85));
        StartCoroutine(InitFriendsList(availableFriends, rect, filterPlayingFriends, preselectAll));
    }

    private IEnumerator InitFriendsList(List<FacebookFriend> friends, RectTransform rect, bool filterPlayingFriends = false, bool preselectAll = true)
    {
        // Makes waiting filter and select-all coroutines hold off until every row exists.
        friendsInitiated = false;
        FriendItem.gameObject.SetActive(false);

        for (var i = 0; i < friends.Count; i++)
        {
            FriendSelectorItemUI friendItem = (FriendSelectorItemUI)Instantiate(FriendItem);
            friendItem.Set(friends[i]);
            friendItem.transform.SetParent(FriendContainer);
            SetPosition(i, friendItem);
            friendItemList.Add(friendItem);
            // With the filter on, only non-invitable rows are activated; the rest stay hidden.
            if (filterPlayingFriends && !friends[i].IsInvitable)
            {
                friendItem.gameObject.SetActive(true);
            }
            else if (!filterPlayingFriends)
            {
                friendItem.gameObject.SetActive(true);
            }
            // Checks every created row, hidden ones included, but only rows in the filtered set
            // are returned by GetSelectedFriends.
            if (preselectAll)
            {
                friendItem.Checkbox.isOn = true;
            }
            if (i < ScrollToListPositionConstant)
            {
                friendItem.LoadImage();
            }
            // Yields after every tenth row so a long list is created over several frames.
            if (i > 0 && i % 10 == 0)
            {
                yield return null;
            }

        }
        // Built after the loop, so the working set matches the rows made visible above.
        currentFilteredfriendItemList.AddRange(friendItemList.Where(f => !filterPlayingFriends || !f.IsInvitable));
        friendsInitiated = true;
    }

    public void FilterPlayingFriends()
    {
        ToggleCandyBanditFriendsButton(true);
        StartCoroutine(FilterPlayingFriendsDelayed());
    }

    private IEnumerator FilterPlayingFriendsDelayed()
    {
        while (!friendsInitiated)
            yield return null;

        var playingFriends = friendItemList.Where(f => !f.IsInvitable).ToList();
        var nonPlayingFriends = friendItemList.Where(f => f.IsInvitable).ToList();

        RectTransform rect = FriendContainer.GetComponent<RectTransform>();
        // Height follows the visible count, e.g. 3 playing friends give 2 rows, 170 units.
        rect.sizeDelta = new Vector2(550f, (Mathf.Ceil(playingFriends.Count / 2f) * 85));

        for (int i = 0; i < playingFriends.Count; i++)
        {
            playingFriends[i].gameObject.SetActive(true);
            SetPosition(i, playingFriends[i]);
        }

        foreach (FriendSelectorItemUI friend in nonPlayingFriends)
        {
            friend.gameObject.SetActive(false);
        }
        currentFilteredfriendItemList.Clear();
        currentFilteredfriendItemList.AddRange(playingFriends);
        // A pending DoNotUpdateToggleAll consumes this call, leaving the checkboxes as they are.
        ToggleAll(lastToggleValue);
    }

    public void FilterAll()
    {
        ToggleCandyBanditFriendsButton(false);
        StartCoroutine(FilterAllDelayed());
    }

    private IEnumerator FilterAllDelayed()
    {
        while (!friendsInitiated)
            yield return null;

        RectTransform rect = FriendContainer.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(550f, (Mathf.Ceil(friendItemList.Count / 2f) * 85));

        for (int i = 0; i < friendItemList.Count; i++)
        {
            friendItemList[i].gameObject.SetActive(true);
            SetPosition(i, friendItemList[i]);
        }
        currentFilteredfriendItemList.Clear();
        currentFilteredfriendItemList.AddRange(friendItemList);
        ToggleAll(lastToggleValue);
    }

    public void FilterNonPlayingFriends()
    {
        // Does not touch the tab buttons.
        StartCoroutine(FilterNonPlayingFriendsDelayed());
    }

    private IEnumerator FilterNonPlayingFriendsDelayed()
    {
        while (!friendsInitiated)
            yield return null;

        var nonPlayingFriends = friendItemList.Where(f => f.IsInvitable).ToList();
        var playingFriends = friendItemList.Where(f => !f.IsInvitable).ToList();

        RectTransform rect = FriendContainer.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(550f, (Mathf.Ceil(nonPlayingFriends.Count / 2f) * 85));

        for (int i = 0; i < nonPlayingFriends.Count; i++)
        {
            nonPlayingFriends[i].gameObject.SetActive(true);
            SetPosition(i, nonPlayingFriends[i]);
        }

        foreach (FriendSelectorItemUI friend in playingFriends)
        {
            friend.gameObject.SetActive(false);
        }
        currentFilteredfriendItemList.Clear();
        currentFilteredfriendItemList.AddRange(nonPlayingFriends);
        ToggleAll(lastToggleValue);
    }

    private void ToggleCandyBanditFriendsButton(bool state)
    {
        // true greys and disables the CandyBandit tab and enables the All tab; false swaps them.
        CandyBanditFriendsButtonImage.sprite = state ? buttonTabGray : buttonTab;
        CandyBanditFriendsButton.interactable = !state;
        AllFriendsButtonImage.sprite = state ? buttonTab : buttonTabGray; ;
        AllFriendsButton.interactable = state;
    }

    public void ToggleAll(bool value)
    {
        if (!DoNotUpdateToggleAll)
        {
            // Reads the toggle rather than value, so filter coroutines calling
            // ToggleAll(lastToggleValue) apply the toggle's current state.
            lastToggleValue = ToggleAllGameObject.isOn;
            StartCoroutine(ToggleAllDelayed(lastToggleValue));
        }
        else
        {
            DoNotUpdateToggleAll = false;
        }
    }

    private IEnumerator ToggleAllDelayed(bool value)
    {
        while (!friendsInitiated)
            yield return null;

        foreach (var friendSelectorItemUi in currentFilteredfriendItemList)
        {
            friendSelectorItemUi.Checkbox.isOn = value;
        }
    }

    public void OnScrollValueChanged(Vector2 scrollPosition)
    {
        // Lerp clamps y to 0..1: y = 1 maps to 14, y = 0 to Count; e.g. 30 rows at y = 0.25 give
        // 23, showing rows 9 to 22.
        var indexCount = (int)Mathf.Lerp(currentFilteredfriendItemList.Count, ScrollToListPositionConstant, scrollPosition.y - scrollPositionOffset);
        indexCount = Mathf.Min(indexCount, currentFilteredfriendItemList.Count);
        if (indexCount == lastIndex)
        {
            return;
        }
        lastIndex = indexCount;
        // Window starts at 0 when fewer than 14 rows precede indexCount.
        var min = Mathf.Max(0, indexCount - ScrollToListPositionConstant);
        for (int i = min; i < indexCount; i++)
        {
            currentFilteredfriendItemList[i].gameObject.SetActive(true);
            currentFilteredfriendItemList[i].LoadImage();
        }

        // Everything outside min through indexCount inclusive is switched off if active.
        for (int i = 0; i < currentFilteredfriendItemList.Count; i++)
        {
            if (i >= min && i <= indexCount)
                continue;
            if (currentFilteredfriendItemList[i].gameObject.activeInHierarchy)
                currentFilteredfriendItemList[i].gameObject.SetActive(false);
        }
    }

    private static void SetPosition(int i, FriendSelectorItemUI obj)
    {
        // Even index to the left column (x = -100), odd to the right (x = 100); row floor(i/2)
        // sits 85 units lower each time, e.g. index 4 is at (-100, -170).
        if ((i % 2) == 0)
        {
            obj.transform.localPosition = new Vector3(-100f, -Mathf.Floor(i / 2f) * 85f);
        }
        else
        {
            obj.transform.localPosition = new Vector3(100f, -Mathf.Floor(i / 2f) * 85f);
        }
        // Reset because SetParent keeps world scale by default.
        obj.transform.localScale = Vector3.one;
    }

    public void HideFilter()
    {
        FilterContainer.SetActive(false);
    }

    public void NotAllIsToggledAnymore(Toggle toggle)
    {
        // Only an uncheck while select-all is on matters; it flips the select-all toggle off
        // without changing other boxes.
        if (!toggle.isOn && lastToggleValue == true)
        {
            lastToggleValue = false;
            DoNotUpdateToggleAll = true;
            ToggleAllGameObject.isOn = false;
        }
    }
}
