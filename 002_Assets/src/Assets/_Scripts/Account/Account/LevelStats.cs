/*
 * Reads and writes per-level stars and scores through LevelService and fetches a level's
 * high-score table for a caller. GetHighScore stores the level, callback and caller in fields and
 * starts a coroutine. If no table is available, the coroutine asks FacebookWrapper to load
 * friends' level stats and finishes in OnGetHighScoreComplete. Those fields are single slots, so a
 * second request before the first finishes sends both answers to the later callback for the later
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using Sweet.AdventureFramework.Backend.Services.Levels;
using Sweet.AdventureFramework.Backend.Models;

namespace Assets.Account
{
    public class LevelStats : ILevelStats
    {
        private Action<List<UserLevelScore>, GameObject> onHighScoreLoaded;

        private GameObject caller;

        private int highScoreLevel;

        public int GetNumberOfStars(int levelNumber)
        {
            return LevelService.NumberOfStars(levelNumber);
        }

        public int GetScore(int levelNumber)
        {
            return LevelService.Highscore(levelNumber);
        }

        public void GetHighScore(int levelNumber,
            Action<List<UserLevelScore>, GameObject> callback, GameObject caller)
        {
            this.caller = caller;
            this.onHighScoreLoaded = callback;
            this.highScoreLevel = levelNumber;
            // Started on the framework's instance, because this plain class cannot run coroutines
            // itself.
            AdventureFrameworkGrandWizard.Instance.StartCoroutine( this.GetHighScoreCoroutine(caller));
        }

        IEnumerator GetHighScoreCoroutine( GameObject caller)
        {
            // Waiting one frame means the callback never runs inside the GetHighScore call.
            yield return null;
            LevelHighscores highScores = LevelService.GetHighscoresByLevel(highScoreLevel, true);
            if (highScores == null)
            {
                FacebookWrapper.LoadFriendsLevelStats(highScoreLevel, this.OnGetHighScoreComplete);
                yield break;
            }

            if(onHighScoreLoaded != null)
                this.onHighScoreLoaded(highScores.Scores.ToList(), caller);

        }

        private void OnGetHighScoreComplete(bool success)
        {
            LevelHighscores highScores = LevelService.GetHighscoresByLevel(highScoreLevel, false);
            // There are three outcomes: null when nothing is available and the load failed, an
            // empty list when the load succeeded but found no table, and otherwise the scores.
            if (highScores == null && !success)
            {
                this.onHighScoreLoaded(null, this.caller);
                return;
            }

            if (highScores == null)
            {
                this.onHighScoreLoaded(new List<UserLevelScore>(), this.caller);
                return;
            }

            this.onHighScoreLoaded(highScores.Scores.ToList(), this.caller);
        }

        public void UpdateLevel(int levelNumber, int numStars, int score)
        {
            LevelService.UpdateLevel(levelNumber, numStars, score);
        }
    }
}
