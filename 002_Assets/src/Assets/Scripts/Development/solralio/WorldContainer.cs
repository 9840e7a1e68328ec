/*
 * Drives the vertically scrolling world map. Start runs Load, which moves the scroll camera's
 * local z to the last or current level. It then starts each World's level-info loading and polls
 * every frame until all of them report IsLoaded. Only then does it raise WorldMediator.WorldLoaded
 * and clear the one-shot WorldMapProperites flags. Each frame, Update keeps only the world nearest
 * the camera and its two neighbours active, and turns mouse drags into camera z movement with
 * inertia, clamped to [MinScrollValue, MaxScrollValue]. OnDestroy detaches every LevelButton's
 * event subscriptions, including those on inactive objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Account;

class WorldContainer : MonoBehaviour
{
    public const float WorldContainerHeight = 11.36f;
    public GameObject LevelButtonGraphicsPrefab;
    public GameObject FriendWorldImagePrefab;

    GameObject TutorialOverlay;
    GameObject TutorialButton;
    UITutorialDialog TutorialDialog;

    public GameObject ScrollCamera;
    public float MinScrollValue = -6f;
    public float MaxScrollValue = 88.8f;
    public List<World> Worlds = new List<World>();
    /// <summary>
    /// When set, the looping world-map track is started at the start of Load.
    /// </summary>
    public static bool startFromLoopMusic = false;

    void Start()
    {
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        if (startFromLoopMusic)
        {
            CBMusicManager.Instance.Play("music_worldmap_loop");
        }

        // The camera starts on the stored or current level before any world has finished loading.
        lastScrollPosition = GetScrollPosition();
        ScrollCamera.transform.localPosition = new Vector3(ScrollCamera.transform.localPosition.x,ScrollCamera.transform.localPosition.y, lastScrollPosition);
        targetY = lastScrollPosition;
        foreach (var world in Worlds)
        {
            StartCoroutine(world.LoadLevelInfos(this));
        }

        bool allWorldsLoaded;
        do
        {
            yield return null;
            allWorldsLoaded = true;
            // Each frame the flags of all worlds are combined with AND, so a single unloaded world
            // keeps the loop waiting.
            foreach (var loadedWorld in Worlds)
            {
                allWorldsLoaded &= loadedWorld.IsLoaded;
            }
        }
        while (!allWorldsLoaded);
        // Subscribers run synchronously inside this call, so they still see the flags below before
        // they are reset.
        WorldMediator.Instance.WorldLoaded?.Invoke();

        WorldMapProperites.DidLevelProgress = false;
        WorldMapProperites.ShouldLoadNextLevel = false;
        WorldMapProperites.ShouldLoadSameLevel = false;
        WorldMapProperites.DidLevelSucceed = false;
    }
    private float prevMouseY;
    private float targetY;
    public float prevMouseButtonDownTime { get; set; }
    public float prevMouseYButtonDown { get; set; }
    public float CurSpeed { get; set; }
    /// <summary>
    /// Static, so it outlives the component. Load overwrites it from GetScrollPosition, and drags
    /// update it.
    /// </summary>
    public static float lastScrollPosition = 0;

    void Update()
    {
        // World activation runs before the early returns below, so it still happens while popups
        // are open, scrolling is locked or tutorials play.
        UpdateWorlds();

        if(CBPopupStack.Instance.IsPopupOpen || WorldMediator.Instance.WorldScrollLocked)
        {
            // The current mouse y is recorded while input is blocked, so the first drag after
            // unblocking does not jump by the accumulated distance.
            CurSpeed = 0f;
            prevMouseY = Input.mousePosition.y;
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            CurSpeed = 0f;
            prevMouseY = Input.mousePosition.y;
            prevMouseYButtonDown = Input.mousePosition.y;
            prevMouseButtonDownTime = Time.time;
        }
            
        // During these tutorials a click still resets speed, but the camera does not move at all,
        // not even by inertia.
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying || TutorialManager.Instance.IntroductionToGameTutorialIsPlaying) 
            return;
		var cameraTransform = ScrollCamera.transform;

        if(Input.GetMouseButtonUp (0))
        {
            prevMouseY = 0.0f;
            prevMouseYButtonDown = -100f;
        }

        if (Input.GetMouseButton(0))
        {
            float curMouseY = Input.mousePosition.y;
            // The drag is measured as a fraction of screen height and scaled by -10. Dragging up
            // 108 pixels on a 1080-pixel screen gives 0.1 × -10 = -1 unit of z.
            float heightChanged = (curMouseY - prevMouseY)/Screen.height;
            heightChanged *= -10.0f;
            targetY = cameraTransform.localPosition.z + heightChanged;
            prevMouseY = curMouseY;
            lastScrollPosition = Mathf.Lerp(cameraTransform.localPosition.z, targetY, 0.89f);

            float beforeY = cameraTransform.localPosition.z;
			// A Lerp with t = 1 returns targetY, so while dragging the camera follows the finger
			// exactly.
			cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, new Vector3(cameraTransform.localPosition.x, cameraTransform.localPosition.y, targetY), 1f); 
            // The velocity is positive when z decreases. It is smoothed toward the per-second
            // movement of this frame so that releasing carries momentum.
            CurSpeed = Mathf.Lerp(CurSpeed, (beforeY - cameraTransform.localPosition.z) / Time.deltaTime, Time.deltaTime * 20.0f);
        }
        else
        {
            // The camera coasts on the remaining velocity, and the velocity decays by a factor of
            // deltaTime each frame.
            targetY = cameraTransform.localPosition.z - CurSpeed * Time.deltaTime;
            cameraTransform.localPosition = new Vector3(cameraTransform.localPosition.x, cameraTransform.localPosition.y, targetY);
            CurSpeed = Mathf.Lerp(CurSpeed, 0.0f, Time.deltaTime * 1.0f);
        }

        // The clamps run after both the drag and coast paths, so neither path can leave the camera
        // outside the scroll range.
        if (cameraTransform.localPosition.z < MinScrollValue)
        {
            cameraTransform.localPosition = new Vector3(cameraTransform.localPosition.x, cameraTransform.localPosition.y, MinScrollValue);
            targetY = MinScrollValue;
        }

        if (cameraTransform.localPosition.z > MaxScrollValue)
        {
            cameraTransform.localPosition = new Vector3(cameraTransform.localPosition.x, cameraTransform.localPosition.y, MaxScrollValue);
            targetY = MaxScrollValue;
        }
    }
    
    void UpdateWorlds()
    {
        // Takes the world-space point at the viewport's centre, 9 units in front of the camera,
        // and compares distances on z alone.
        Vector3 camPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 9f));
        
        int closestWorldIndex = 0;
        float shortestDistanceFromCameraLook = float.MaxValue;
        for(int i = 0; i < Worlds.Count; ++i)
        {
            World world = Worlds[i];
            float distanceFromCamera = Mathf.Abs(world.transform.position.z - camPos.z);
            if (distanceFromCamera < shortestDistanceFromCameraLook)
            {
                closestWorldIndex = i;
                shortestDistanceFromCameraLook = distanceFromCamera;
            }
        }
        for(int i = 0; i < Worlds.Count; ++i)
        {
            // Only the closest world and its immediate neighbours stay active. With closest index
            // 3, worlds 2, 3 and 4 are active.
            Worlds[i].gameObject.SetActive(!(i < closestWorldIndex-1 || i > closestWorldIndex+1));
        }
    }
    
    float GetScrollPosition()
    {
        int level = WorldMapProperites.LastPlayedLevel > 0 ? WorldMapProperites.LastPlayedLevel : Account.Instance.User.CurrentLevel;
        // Converts a 1-based level to a 0-based world index, 12 levels per world. Level 12 gives
        // floor(11.9 / 12) = 0 and level 13 gives floor(12.9 / 12) = 1.
        int currentWorldIndex = Mathf.FloorToInt((level - 0.1f) / 12f);

        int currentLevelIndex = Mathf.Clamp(currentWorldIndex, 0, Worlds.Count - 1);
        var world = Worlds[currentLevelIndex];
        for(int i = 0; i < Worlds.Count; ++i)
        {
            // Only deactivates distant worlds. The active ones are left as they are, and
            // UpdateWorlds settles them later.
            if (i < currentLevelIndex-1 || i > currentLevelIndex+1)
            {
                Worlds[i].gameObject.SetActive(false);
            }
        }

        // The true argument includes inactive buttons, since the world may not be active yet.
        var buttons = world.GetComponentsInChildren<LevelButton>(true);
        foreach(var button in buttons)
        {
            if (button.LevelNumber == level)
            {
                // The camera is placed 4.5 units before the matching button. If no button matches,
                // it is placed 5 units before the world's origin.
                return button.transform.position.z - 4.5f;
            }
        }

        return world.transform.position.z - 5f;
    }
    
    void OnDestroy()
    {
        for(int i = 0; i < Worlds.Count; ++i)
        {
            var buttons = Worlds[i].GetComponentsInChildren<LevelButton>(true);
            foreach (var button in buttons)
            {
                button.UnsubscribeEvents();
            }
        }
    }
}
