/*
 * Presents the signed-in player as an IUser by reading from and forwarding to the framework's user
 * record, LifeManager, BoostManager and LateUploadManager. Boost changes report back through
 * BoostManager.BoostUpdated, which the constructor subscribes to and which hands the result to a
 * single stored callback. Deleting the account posts a request to the backend and clears all local
 * PlayerPrefs. In debug builds the A/B variant is chosen locally instead of being taken from the
 * server.
 */
using UnityEngine;
using System.Collections;
using Sweet.AdventureFramework.Backend.Models;
using System;
using Sweet.AdventureFramework.Backend;
using AdventureFrameworkDataContract;
using Sweet.AdventureFramework.Services;
using Sweet.Logging;
using System.Collections.Generic;
using AdventureFrameworkDataContract.Config;
using InfinityCode;
using FB = Facebook;

namespace Assets.Account
{
    public class LocalUser : IUser
    {
        private Action<bool> boostUpdatedCallback;

        private Action deleteCallback;
        private string DebugABVariant = string.Empty;

        public LocalUser()
        {
            BoostManager.BoostUpdated += OnBoostUpdated;
        }

        public int CurrentLevel
        {
            get
            {
                // Reports one more than the stored value, so a stored 0 shows as level 1.
                return AdventureFrameworkGrandWizard.Instance.user.CurrentLevel + 1;
            }
        }

        public int Lives
        {
            get
            {
                return LifeManager.Instance.Lives;
            }
        }

        public string Name
        {
            get
            {
                // A player with no name on record gets a localized placeholder.
                return !string.IsNullOrEmpty(AdventureFrameworkGrandWizard.Instance.user.Name) ?
                    AdventureFrameworkGrandWizard.Instance.user.Name :
                    LocalizationManager.GetString("non_facebook_local_username");
            }
        }

        public string FacebookId
        {
            get
            {
                return AdventureFrameworkGrandWizard.Instance.user.FacebookId;
            }
        }

        public TimeSpan GetTimeToNextLife()
        {
            return LifeManager.Instance.TimeUntilNextLife;
        }

        public bool HasMaxLives()
        {
            return LifeManager.Instance.HasMaxLives;
        }

        public void AddLife(int lives = 1)
        {
            // At max lives the call does nothing, whatever count is requested.
            if (HasMaxLives())
            {
                return;
            }
            LifeManager.Instance.AddLife(lives, false);
        }

        public void RemoveLife()
        {
            LifeManager.Instance.ConsumeLife(1, false);
        }

        public int GetBoostCount(int boost)
        {
            return BoostManager.BoostCount(boost);
        }

        public void AddBoost(int boost, Action<bool> boostUpdatedCallback = null, int number = 1)
        {
            // Only one boost callback is kept; a later AddBoost or RefreshBoosters call replaces
            // one that is still waiting.
            this.boostUpdatedCallback = boostUpdatedCallback;
            BoostManager.AddBoost(number, boost);
            LateUploadManager.SyncBoosts();
        }
        public void RefreshBoosters(Action<bool> boostUpdatedCallback = null)
        {
            this.boostUpdatedCallback = boostUpdatedCallback;
            BoostManager.Refresh();
        }

        public void ConsumeBoost(int boost)
        {
            BoostManager.ConsumeBoost(boost);
        }
        private void OnBoostUpdated(bool success)
        {
            if (this.boostUpdatedCallback != null)
            {
                this.boostUpdatedCallback(success);
            }
            // Cleared after use so each callback fires once; updates arriving with no registered
            // callback are ignored.
            this.boostUpdatedCallback = null;
        }
        public void HaveInvitedFriends(int have)
        {
            LateUploadManager.syncHead(have);
        }
        public void HaveGottenSeed(int have)
        {
            LateUploadManager.syncBody(have);
        }
        public void NoNewFriends()
        {
            LateUploadManager.syncTexture(0);
        }

        public void Delete(Action callback)
        {
            this.deleteCallback = callback;

            // The request is built with the current auth token before PlayerPrefs is wiped, and
            // the wipe does not wait for the server's reply.
            DeleteUser(DeleteUserCallback);

            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
        
        public void DeleteUser(Action<HTTP.Request> callback)
        {
            Hashtable request = new Hashtable(1);
            request.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
            // Posts the token as the only form field to the User/DeleteUser/ endpoint, retrying up
            // to twice; 15000 is passed to Send as its timeout argument.
            HTTP.Request deleteReq = new HTTP.Request("POST",
               AdventureFrameworkGrandWizard.Endpoint + "User/DeleteUser/", request)
            {
                maximumRetryCount = 2
            };

            deleteReq.Send(callback, 15000);
        }

        public string ABVariant()
        {
           
            if (Debug.isDebugBuild)
            {
                // Random.Range with ints excludes the upper bound, so the index is 0 or 1 and the
                // choice is "a" or "b". The choice is cached, so it stays fixed for this object's
                // life unless SetDebugABVariant changes it.
                if(string.IsNullOrEmpty(DebugABVariant))
                {
                    int randomIndex = UnityEngine.Random.Range(0, 2);
                    DebugABVariant = new List<string>() { "a", "b" }[randomIndex];
                }
                return DebugABVariant;
            }
            return AdventureFrameworkGrandWizard.Instance.user.ABVariant;
        }

        public void SetDebugABVariant(string group)
        {
            // Setting an empty string makes the next debug-build ABVariant call pick again at
            // random.
            this.DebugABVariant = group;
        }

        private void DeleteUserCallback(HTTP.Request req)
        {
            Debug.Log(req.response);
            // The caller's delete callback runs whatever the response contains.
            this.deleteCallback();
        }
        public void RefreshFromServer()
        {
            AdventureFrameworkGrandWizard.Instance.RefreshUserInfo(true);
        }
    }
}
