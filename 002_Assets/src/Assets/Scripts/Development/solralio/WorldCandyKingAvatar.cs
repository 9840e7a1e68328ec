/*
 * Places the boss avatar on the world map once WorldMediator raises WorldLoaded. It looks among
 * its parent's LevelButton children for a boss level. If the player has just progressed past a
 * boss level, it starts on that boss and then plays its run animation. Otherwise it sits on the
 * current boss level, or on the next boss level above the player's.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Assets.Account;

public class WorldCandyKingAvatar : MonoBehaviour
{
    public Animator CandyKingAnimator;
    private const int bossEveryNthLevel = 12;
    public WorldCandyKingAvatar()
    {
    }
    private void Awake()
    {
        WorldMediator.Instance.WorldLoaded += OnWorldLoaded;
    }

    void OnWorldLoaded()
    {
        int level = Account.Instance.User.CurrentLevel;
		// level - 1 is the level just finished. For example, if 12 is in BossLevels and the player
		// is now on 13, the avatar starts on button 12 and runs.
		if (WorldMapProperites.DidLevelProgress && WorldMediator.Instance.BossLevels.Contains(level - 1))
        {
			var prevLevelButton = FindLevelButton(level - 1);
			transform.position = GetPosition(prevLevelButton);
			StartCoroutine(RunCoroutine());

        }
		else 
		{ 
	        if (level > 144)  return;
	        if (WorldMediator.Instance.BossLevels.Contains(level))
	        {
	            var bossBtn = FindLevelButton(level);
	            transform.position = GetPosition(bossBtn);
	        }
	        else
	        {
	            WorldMediator.Instance.BossLevels.Sort();
	            // BossLevels has just been sorted in place, which changes the shared list for
	            // every reader, so this is the smallest boss level above the player's.
	            // FirstOrDefault gives 0 when there is none, and the check below rejects 0.
	            int nextBossLevel = WorldMediator.Instance.BossLevels.FirstOrDefault(l => l > level);
	            if (nextBossLevel > 0 && nextBossLevel < 144)
	            {
	                var nextBossBtn = FindLevelButton(nextBossLevel);
	                transform.position = GetPosition(nextBossBtn);
	            }
			}
        }

    }

    LevelButton FindLevelButton(int levelNumber)
    {
        return transform.parent.GetComponentsInChildren<LevelButton>().FirstOrDefault(b => b.LevelNumber == levelNumber);
    }

    Vector3 GetPosition(LevelButton button)
    {
        // Uses the button's own CandyKingContainer when it has one; otherwise it offsets 1.1 right
        // and 0.1 up from the button itself.
        return button.CandyKingContainer != null ? button.CandyKingContainer.transform.position : button.transform.position + new Vector3(1.1f, 0.1f, 0f);
    }

	IEnumerator RunCoroutine()
	{
		// Waits half a second after load before triggering the run animation.
		yield return new WaitForSeconds(0.5f);
		CandyKingAnimator.SetTrigger("Run");
	}
}
