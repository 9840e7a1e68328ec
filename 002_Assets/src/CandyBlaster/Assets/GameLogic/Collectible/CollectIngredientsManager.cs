/*
 * Decides whether ingredients spawn on a level and counts the ones collected during a game. The
 * counts go to SecondaryMechanicManager when the game is rewarded. Spawn chances come from the
 * level's candyBagSettings JSON. The static collectedLevels set remembers levels already rewarded
 * in this session, so later plays of those levels use the second spawn chance. The per-game counts
 * are cleared on GameStarted and after a reward.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Account;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Assets.Scripts.Mechanics
{
    class CollectIngredientsManager : MonoBehaviour
    {

        public bool shouldSpawnIngredientOnThisLevel = true;

        int spawnChance;
        /// <summary>
        /// Static, so it outlives each manager instance and keeps the levels already rewarded for
        /// the whole session.
        /// </summary>
        static Dictionary<int , bool> collectedLevels = new Dictionary<int, bool>();

        void Awake()
        {
            Match3Grid.Instance.GameStarted += OnGameStarted;

            var candyBagSettings = Match3Grid.Instance.currentLevel.root["candyBagSettings"];

            if (candyBagSettings == null)
            {
                // Without candyBagSettings, spawnChance stays 0, so ShouldSpawnIngredient always
                // returns false.
                return;
            }

            spawnChance = candyBagSettings["ingredientSpawnChance"].Value<int>();

            if (collectedLevels.ContainsKey(Match3Grid.Instance.currentLevel.LevelNumber)) {
                shouldSpawnIngredientOnThisLevel = false;
                // On a replayed level, spawning stays off unless the second spawn chance is above
                // 0.
                spawnChance = candyBagSettings["ingredientSecondSpawnChance"].Value<int>();
                if (spawnChance > 0) {
                    shouldSpawnIngredientOnThisLevel = true;
                }
            }
        }    

        void OnGameStarted()
        {
            ClearCollectedIngredients();
        }

        private static CollectIngredientsManager instance;

        public static CollectIngredientsManager Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject collectIngredientsManager = new GameObject("CollectIngredientsManager");
                    instance = collectIngredientsManager.AddComponent<CollectIngredientsManager>();
                }

                return instance;
            }
        }

        public bool ShouldSpawnIngredient()
        {
            if (!shouldSpawnIngredientOnThisLevel)
            {
                return false;
            }
            // Random.Range with ints returns 0 to 99, so a spawnChance of 30 succeeds on the
            // values 0 to 29, which is 30 percent.
            int chance = Random.Range(0, 100);
            return chance < spawnChance;
        }

        public bool IngredientCoolDownOnLevel(int level) {
            if (collectedLevels.ContainsKey(level)) {
                return true;
            }
            return false;


        }

        public bool IngredientCollected(M3BaseObject o)
        {


            var acceptableIngredients = GetIngredientsForWorld(WorldMediator.GetCurrentWorld());

            int i = Random.Range(0, acceptableIngredients.Count);
            Ingredient collectedIngredient = acceptableIngredients[i];
            // Level 13 always yields SugarBowl, whatever was drawn.
            if (Match3Grid.Instance.currentLevel.LevelNumber == 13) {
                collectedIngredient = Ingredient.SugarBowl;
            }

            // Starts the display, which runs after 0.77 s and then reads the counts, so it also
            // includes anything collected during the delay.
            StartCoroutine(AddIngredientEffects(.77f, collectedIngredient));

            if (collectedIngredientsThisGame.ContainsKey(collectedIngredient))
            {
                collectedIngredientsThisGame[collectedIngredient]++;
            }
            else
            {
                collectedIngredientsThisGame.Add(collectedIngredient, 1);
            }
            return true;
        }


        public void RewardCollectedIngredient()
        {
            foreach (var collectedIngredient in collectedIngredientsThisGame)
            {
                SecondaryMechanicManager.AddIngredient(collectedIngredient.Key, collectedIngredient.Value);
            }
            ClearCollectedIngredients();

            // Marks the level as rewarded, so it counts as on cooldown and later plays use the
            // second spawn chance.
            if (!collectedLevels.ContainsKey(Match3Grid.Instance.currentLevel.LevelNumber)) {
                collectedLevels.Add(Match3Grid.Instance.currentLevel.LevelNumber, true);
            }

        }

        private Dictionary<Ingredient, int> collectedIngredientsThisGame = new Dictionary<Ingredient, int>();

        public void ClearCollectedIngredients()
        {
            collectedIngredientsThisGame.Clear();

        }

        public int AmountOfCollectedIngredients()
        {
            int amount = 0;
            // Adds up the counts across all ingredients; for example, two SugarBowl and one Cherry
            // give 3.
            foreach (KeyValuePair<Ingredient, int> item in collectedIngredientsThisGame)
            {
                for (int i = 0; i < item.Value; i++)
                {
                    amount++;
                }
            }
            return amount;
        }

        IEnumerator AddIngredientEffects(float delay, Ingredient ingredient)
        {
            yield return new WaitForSeconds(delay);
            FeedbackManager.Instance.ShowIngredientCollected(ingredient);
            UIIngame.Instance.UICollectIngredientsPanel.gameObject.SetActive(true);
            int amount = 0;
            foreach (KeyValuePair<Ingredient, int> item in collectedIngredientsThisGame)
            {
                for (int i = 0; i < item.Value; i++)
                {
                    amount++;
                }
            }
            UIIngame.Instance.UICollectIngredientsPanel.Amount.text = amount.ToString();
        }

        private List<Ingredient> GetIngredientsForWorld(int world) 
        {
            switch (world)
            {
                case (1):
                    {
                        // World 1 offers only SugarBowl; every other world, including unknown
                        // numbers, offers all three.
                        return new List<Ingredient> { Ingredient.SugarBowl };
                    }
                case (2):
                    {
                        return new List<Ingredient> { Ingredient.SugarBowl, Ingredient.ChocolateBar, Ingredient.Cherry };
                    }
                case (3):
                    {
                        return new List<Ingredient> { Ingredient.SugarBowl, Ingredient.ChocolateBar, Ingredient.Cherry };
                    }
                default:
                    {
                        return new List<Ingredient> { Ingredient.SugarBowl, Ingredient.ChocolateBar, Ingredient.Cherry };
                    }
            }
        }
    }
}
