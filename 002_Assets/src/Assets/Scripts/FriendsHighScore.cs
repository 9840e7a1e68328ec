/*
 * Builds a horizontal strip of high-score tiles for one level from friends' scores, padding it
 * with fake friends and adding invite or connect-to-Facebook tiles. Show, Refresh, the login
 * coroutine and the FriendInfoLoadingDone event each rebuild li and call LoadHighScore.
 * LoadHighScore either asks the account service for scores, guarded by a 15-second timeout, or
 * starts LoadFakeFriends on the framework singleton. Every path ends in OnHighScoreLoaded, which
 * merges in the player's own score, pads, sorts, caps the list and lays out the tiles. The static
 * isDestroyed flag and the caller check make late results from a destroyed or different object do
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.Account;
using Assets;

public class FriendsHighScore : MonoBehaviour
{
  /// <summary>
  /// Level data from the most recent load; OnHighScoreLoaded reads its FakeFriends for padding, so
  /// callers set it before calling LoadHighScore.
  /// </summary>
  LevelInfo li;
  public GameObject HighScoreContainer;
  public GameObject ScrollView;
  public List<UserLevelScore> highScores;
  Transform scrollRect;
  int levelNumber;
  public GameObject NoConnection;
  public GameObject LoadingIcon;
  [HideInInspector]
  public bool HideInvite = false;
  /// <summary>
  /// Kept so OnDestroy can stop it, because it runs on the framework singleton rather than on this
  /// component.
  /// </summary>
  System.Collections.IEnumerator loadFakeFriendsCoroutine;
  /// <summary>
  /// True while RunFacebookLoginSuccess is polling; Refresh returns early until it is cleared.
  /// </summary>
  bool loggingIn = false;
  /// <summary>
  /// The pending 15-second timeout; it is stopped when a result arrives or a new request starts.
  /// </summary>
  Coroutine highscoreTimeout;
  /// <summary>
  /// Set when the first result is a fake entry; it blocks fake padding and puts the invite tile
  /// first.
  /// </summary>
  bool NoFriends = false;

  /// <summary>
  /// Static, so every instance shares it; OnDestroy sets it and each LoadHighScore clears it.
  /// </summary>
  static bool isDestroyed = false;

  /// <summary>
  /// Hides the strip behind the loading icon and cancels any pending timeout. It unsubscribes
  /// before subscribing so repeated calls leave exactly one handler.
  /// </summary>
  public void Show(int levelNumber)
  {
    this.SetScrollview(false);
    if (highscoreTimeout != null)
      StopCoroutine(highscoreTimeout);

    AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone -= OnUserInfoLoaded;
    AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone += OnUserInfoLoaded;

    this.levelNumber = levelNumber;
    li = new LevelInfo(levelNumber);
    LoadHighScore(li);
  }

  void SetScrollview(bool on)
  {
    this.ScrollView.SetActive(on);
    LoadingIcon.SetActive(!on);
  }

  private void OnUserInfoLoaded()
  {
    li = new LevelInfo(levelNumber);
    LoadHighScore(li);
  }

  /// <summary>
  /// Checks run in order: offline shows a popup, Facebook enabled but not connected starts or
  /// finishes login, and otherwise the scores reload.
  /// </summary>
  public void Refresh()
  {
    if (loggingIn) return;

    if (Application.internetReachability == NetworkReachability.NotReachable)
    {
      GameObject conInfo = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
      ConnectionInfo conInfoScript = conInfo.GetComponent<ConnectionInfo>();
      conInfoScript.Show(ConnectionType.NotConnected, false, string.Empty);
      return;
    }

    if (Application.internetReachability != NetworkReachability.NotReachable
         && Account.Instance.Facebook.IsEnabled
         && !Account.Instance.Facebook.IsConnected)
    {
      // The SDK is not logged in yet, so it is initialised and polled; loggingIn blocks further
      // refreshes meanwhile.
      if (!FB.IsLoggedIn)
      {
        FacebookWrapper.Init();
        SetScrollview(false);
        loggingIn = true;
        StartCoroutine(RunFacebookLoginSuccess());
      }
      else
      {
        // The SDK is already logged in; this branch only shows the loading state and starts no
        // load itself.
        FacebookWrapper.ForceInitComplete();
        SetScrollview(false);
      }
      return;
    }


    SetScrollview(false);
    li = new LevelInfo(levelNumber);
    LoadHighScore(li);
  }

  /// <summary>
  /// Polls for up to about 5 seconds of frame time (around 300 frames at 60 fps). Both outcomes
  /// reload the scores and clear loggingIn; only a successful login calls ForceInitComplete first.
  /// </summary>
  System.Collections.IEnumerator RunFacebookLoginSuccess()
  {
    float timeout = 5;
    while (!FB.IsLoggedIn && timeout > 0)
    {
      timeout -= Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }
    if (FB.IsLoggedIn)
    {
      FacebookWrapper.ForceInitComplete();
      SetScrollview(false);
      li = new LevelInfo(levelNumber);
      LoadHighScore(li);
      loggingIn = false;
    }
    else
    {
      SetScrollview(false);
      li = new LevelInfo(levelNumber);
      LoadHighScore(li);
      loggingIn = false;
    }
  }

  /// <summary>
  /// Has three outcomes: connected sends a timed request, enabled but unconnected shows the
  /// NoConnection panel, and disabled uses fake friends.
  /// </summary>
  void LoadHighScore(LevelInfo levelInfo)
  {
    NoConnection.SetActive(false);
    HighScoreContainer.SetActive(true);
    // Clears the shared flag so that results for this load are not dropped.
    isDestroyed = false;
    if (Account.Instance.Facebook.IsEnabled)
    {
      if (Account.Instance.Facebook.IsConnected)
      {
        if (highscoreTimeout != null)
          StopCoroutine(highscoreTimeout);
        highscoreTimeout = StartCoroutine(HighScoreTimeout());
        Account.Instance.LevelStats.GetHighScore(levelInfo.LevelNumber, OnHighScoreLoaded, gameObject);
      }
      else
      {
        NoConnection.SetActive(true);
        HighScoreContainer.SetActive(false);
        SetScrollview(true);
      }
    }
    else
    {
      loadFakeFriendsCoroutine = LoadFakeFriends(levelInfo);
      // Runs on the framework singleton, so it lives independently of this object.
      AdventureFrameworkGrandWizard.Instance.StartCoroutine(loadFakeFriendsCoroutine);
    }
  }

  /// <summary>
  /// After 15 seconds it reports null, which shows the NoConnection panel; a real result stops it
  /// first.
  /// </summary>
  System.Collections.IEnumerator HighScoreTimeout()
  {
    yield return new WaitForSeconds(15f);
    OnHighScoreLoaded(null, gameObject);
  }

  /// <summary>
  /// Flags the destruction, stops the fake-friends coroutine and detaches the event handler so no
  /// late callback reaches this object.
  /// </summary>
  void OnDestroy()
  {
    FriendsHighScore.isDestroyed = true;
    if (loadFakeFriendsCoroutine != null && AdventureFrameworkGrandWizard.Instance != null)
      AdventureFrameworkGrandWizard.Instance.StopCoroutine(loadFakeFriendsCoroutine);
    AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone -= OnUserInfoLoaded;
  }

  /// <summary>
  /// Contains no yield that waits, so StartCoroutine runs the whole body at once and then calls
  /// OnHighScoreLoaded.
  /// </summary>
  System.Collections.IEnumerator LoadFakeFriends(LevelInfo levelInfo)
  {
    List<UserLevelScore> highscores = levelInfo.FakeFriends;
    // With no fake friends nothing is delivered, and the loading icon stays up.
    if (highscores.Count == 0) yield break;

    // The player's own score joins only for levels below their current level.
    if (levelInfo.LevelNumber < Account.Instance.User.CurrentLevel)
      highscores.Add(levelInfo.Score);
    highscores = highscores.OrderByDescending(f => f.Score).ToList();
    // A placeholder named fb with Score -1 goes in at index 1. The list is non-empty here, so the
    // index is valid. Layout later moves it to the front and draws it as the connect tile.
    if (!Account.Instance.Facebook.IsEnabled)
      highscores.Insert(1, new UserLevelScore() { Username = "fb", Score = -1 });

    OnHighScoreLoaded(highscores, gameObject);
  }

  void OnHighScoreLoaded(List<UserLevelScore> highScores, GameObject caller)
  {
    NoFriends = false;
    if (highscoreTimeout != null)
      StopCoroutine(highscoreTimeout);

    // Drops results that arrive after destruction or that were requested by another object.
    if (isDestroyed || caller != gameObject)
      return;

    if (highScores == null)
    {
      NoConnection.SetActive(true);
      HighScoreContainer.SetActive(false);
      SetScrollview(true);
      return;
    }
    // An empty result falls back to fake friends, which call this method again.
    if (highScores.Count <= 0)
    {
      Debug.Log("I have no friends");
      loadFakeFriendsCoroutine = LoadFakeFriends(li);
      AdventureFrameworkGrandWizard.Instance.StartCoroutine(loadFakeFriendsCoroutine);
      return;
    }
    if (highScores[0].IsFake)
      NoFriends = true;

    Debug.Log("NoFriends: " + NoFriends);
    this.highScores = highScores;
    int currentScore = Account.Instance.LevelStats.GetScore(levelNumber);
    bool isFacebookConnected = Account.Instance.Facebook.IsConnected;
    // The player is added when their score is positive and no entry matching their name (or their
    // Facebook id when connected) scores at least as much. An older, lower entry with their name
    // is removed first. For example, a current score of 1200 replaces an entry of 900.
    if ((currentScore > 0) && (!highScores.Any(u => (u.Username == Account.Instance.User.Name || isFacebookConnected && u.FacebookId == Account.Instance.User.FacebookId) && !(u.Score < currentScore))))
    {
      // not found, let's add you

      var item = highScores.FirstOrDefault(u => u.Username == Account.Instance.User.Name);
      if (item != null)
        highScores.Remove(item);

      UserLevelScore newUser = new UserLevelScore() { Score = currentScore, Username = Account.Instance.User.Name, FacebookId = Account.Instance.User.FacebookId ?? string.Empty };
      highScores.Add(newUser);
    }

    highScores = highScores.OrderByDescending(s => s.Score).ToList();
    // get lowest score

    int lowestScore = highScores[highScores.Count - 1].Score;
    // Pads toward 5 entries but adds only missing minus 1 fake friends, leaving room for an invite
    // tile. It indexes FakeFriends from 0, so that list needs at least that many entries. A fake
    // score above the lowest real score drops to lowest minus 300, then minus 600, and so on,
    // floored at scoreMin, which halves each time it is hit. For example, with a lowest score of
    // 500, a fake 800 becomes 200 and the next becomes 99, after which scoreMin is 49.
    int missingHighscoreObjects = 5 - highScores.Count;
    if (missingHighscoreObjects > 0 && !NoFriends)
    {

      int scoreOffset = 300;
      int scoreMin = 99;
      List<UserLevelScore> fakeFriends = li.FakeFriends;
      for (int i = 0; i < missingHighscoreObjects - 1; i++)
      {
        if (fakeFriends[i].Score > lowestScore)
        {
          fakeFriends[i].Score = Mathf.Max(scoreMin, lowestScore - scoreOffset);
          if (fakeFriends[i].Score == scoreMin)
          {
            scoreMin /= 2;
          }
          scoreOffset += 300;
        }
        highScores.Add(fakeFriends[i]);
      }
    }

    highScores = highScores.OrderByDescending(s => s.Score).ToList();

    ClearHighScoreContainer();

    int maxNumHighScoreObjects = 10;

    // Keeps only the 10 highest scores.
    if (highScores.Count > maxNumHighScoreObjects)
      highScores = highScores.Take(maxNumHighScoreObjects).ToList();

    // When connected, a short or fake-only list gets the invite tile first unless HideInvite is
    // set. A full list gets it appended, or the parent is hidden when HideInvite is set.
    if (Account.Instance.Facebook.IsConnected)
    {
      if (missingHighscoreObjects > 0 || NoFriends)
      {
        List<UserLevelScore> hi = new List<UserLevelScore>();
        for (int i = 0; i < highScores.Count; i++)
        {
          if (i == 0 && !HideInvite)
          {
            hi.Add(new UserLevelScore() { Username = "invite", Score = -1 });
          }
          hi.Add(highScores[i]);
        }
        highScores = hi;
      }
      else
      {
        if (HideInvite)
        {
          transform.parent.gameObject.SetActive(false);
          return;
        }

        highScores.Add(new UserLevelScore() { Username = "invite", Score = -1 });
        // Raised so the width formula also counts the appended invite tile.
        maxNumHighScoreObjects++;
      }
    }

    int objectWidth = 110;
    int windowWidth = (int)HighScoreContainer.GetComponent<RectTransform>().rect.width;
    int temp = Mathf.Min(highScores.Count, 5);
    // Spreads the spare width over the entries. For a width of 800 with 6 entries, (800 - 5*110)/6
    // gives 41.
    int spacing = (windowWidth - (temp * objectWidth)) / highScores.Count;

    // Hurrvis dålig kod för att få det att se bra ut

    if (highScores.Count > 8)
      spacing += 5;

    if (highScores.Count == 5)
      spacing -= 10;

    int padding = 20;

    // Container width is (spacing + 110) per tile plus 20. With 6 tiles and a spacing of 41 that
    // is 6*151 + 20 = 926.
    int size = spacing * Mathf.Min(highScores.Count, maxNumHighScoreObjects) + objectWidth * Mathf.Min(highScores.Count, maxNumHighScoreObjects) + padding;
    RectTransform rT = HighScoreContainer.GetComponent<RectTransform>();
    rT.sizeDelta = new Vector2(size, rT.sizeDelta.y);

    // Sätta start positionen
    int newOffset = (-size / 2) + (objectWidth / 2) + spacing;

    // Hurrvis dålig kod för att få det att se bra ut
    if (highScores.Count == 5)
      newOffset -= 10;

    // Tiles start at -size/2 + 55 + spacing (-367 in the example above) and step by 110 + spacing
    // (151).
    int pos = objectWidth + spacing;

    var fb = new UserLevelScore();
    // Moves the fb placeholder to the front so the connect tile is drawn first.
    for (int i = 0; i < highScores.Count; i++)
    {
      if (highScores[i].Username == "fb" && highScores[i].Score == -1)
      {
        fb = highScores[i];
        highScores.Remove(fb);
        highScores.Insert(0, fb);
        break;
      }
    }

    // Fyllnads för loppen
    foreach (UserLevelScore ulS in highScores)
    {
      AddHighScoreObject(ulS, newOffset);
      newOffset += pos;
    }

    SetScrollview(true);
  }

  /// <summary>
  /// Score -1 marks a placeholder tile: invite loads the invite prefab, and any other name loads
  /// the connect prefab. Real entries use the HighScoreUser prefab. Each tile is reparented,
  /// positioned at offset, given unit scale and a local z of 0.
  /// </summary>
  void AddHighScoreObject(UserLevelScore userLevelScore, int offset)
  {
    if (userLevelScore.Score == -1)
    {
      GameObject HighScoreObject = null;
      if (userLevelScore.Username == "invite")
        HighScoreObject = (GameObject)Instantiate(Resources.Load("popups/InviteFriends"));
      else
        HighScoreObject = (GameObject)Instantiate(Resources.Load("popups/ConnectToFacebook"));
      RectTransform objectRectTransform = HighScoreObject.GetComponent<RectTransform>();
      HighScoreObject.transform.SetParent(HighScoreContainer.transform);
      objectRectTransform.anchoredPosition = new Vector2(offset, 0);
      HighScoreObject.transform.localScale = Vector3.one;
      HighScoreObject.transform.localPosition = new Vector3(HighScoreObject.transform.localPosition.x, HighScoreObject.transform.localPosition.y, 0);
    }
    else
    {
      GameObject HighScoreObject = (GameObject)Instantiate(GameLibrary.Instance.GameObjects["HighScoreUser"]);
      HighScoreUser hsU = HighScoreObject.GetComponent<HighScoreUser>();
      hsU.Fill(userLevelScore);

      RectTransform objectRectTransform = HighScoreObject.GetComponent<RectTransform>();
      HighScoreObject.transform.SetParent(HighScoreContainer.transform);
      objectRectTransform.anchoredPosition = new Vector2(offset, 0);
      HighScoreObject.transform.localScale = Vector3.one;
      HighScoreObject.transform.localPosition = new Vector3(HighScoreObject.transform.localPosition.x, HighScoreObject.transform.localPosition.y, 0);
    }
  }

  /// <summary>
  /// Destroys every tile currently in the container; it does nothing if no container is assigned.
  /// </summary>
  public void ClearHighScoreContainer()
  {
    if (HighScoreContainer == null) return;

    //Empty container
    foreach (Transform child in HighScoreContainer.transform)
    {
      Destroy(child.gameObject);
    }
  }

}
