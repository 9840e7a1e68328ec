/*
 * Tracks a level goal of collecting set amounts of coloured candy and special objects such as
 * toffee. It drives the target UI, the avatar reactions and the end-of-game panels from that
 * state. InitGame parses the targets from the level settings into collectList and then subscribes
 * to grid events. Each object or tile destruction lowers the matching entries and rebuilds
 * candyLeftToCollect as the sum of what remains. Completion, the so-close checks and the failed
 * panel all read that shared count or the list, so they only mean something after InitGame has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CollectCandyGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode {
    /// <summary>
    /// Holds each target with a positive amount, in settings order; ToCollect on each entry is
    /// lowered as matching pieces are destroyed.
    /// </summary>
    public List<CollectObjectInfo> collectList = new List<CollectObjectInfo>();
    /// <summary>
    /// Gets the same entries as collectList in the same order, so index i in one list refers to the
    /// same target in the other.
    /// </summary>
    public List<CollectObjectInfo> spawnObjects = new List<CollectObjectInfo>();
    /// <summary>
    /// Running total of pieces still needed across all targets; the destroy handlers rebuild it
    /// from collectList rather than adjusting it.
    /// </summary>
    private int candyLeftToCollect;

    

    public string FailedDescription {
        get { return LocalizationManager.GetString("out_of_moves_description"); }
    }
    public string FailedDescriptionSoClose {
        get { return GetDescriptionText(); }
    }

    public int MIN_MATCHES() {
        return 3;
    }

    /// <summary>
    /// SetupTargets must run first because the UI targets are built from collectList; the handlers
    /// subscribed below keep the count current for the rest of the level.
    /// </summary>
    public void InitGame(JObject settings) {
        SetupTargets((JArray)settings["targets"]);
        UIIngame.Instance.UITargets.SetupTargets(collectList);
        UIIngame.Instance.UITargets.Show();
        // Players in A/B variant "b" see a dedicated target intro on level 1; everyone else gets
        // the standard one.
        if (Assets.Account.Account.Instance.User.ABVariant() ==  "b" && Match3Grid.Instance.currentLevel.LevelNumber == 1) {
            UIPreGamePanel.Instance.TargetLevel1Special.Show();
        } else {
            UIPreGamePanel.Instance.Target.Show();
        }

        Match3Grid.Instance.ObjectDestroyed += OnOjectDestroyed;
        Match3Grid.Instance.TileDestroyed += OnTileDestroyed;
        Match3Grid.Instance.EndGameStarted += OnEndGameStarted;
        Match3Grid.Instance.FailedGameStarted += OnFailedGameStarted;
        MovesManager.Instance.Init();
        CandyBanditGame.Instance.AddGameSuccessObjective(this);
    }

    /// <summary>
    /// Only toffee targets react to tile removal: each ToffeeTile removed lowers a toffee target
    /// that still has something left by one and updates its UI, then the remaining total is summed
    /// again.
    /// </summary>
    private void OnTileDestroyed(M3BaseTile tileremoved) {
        candyLeftToCollect = 0;

        foreach (CollectObjectInfo c in collectList) {

            if (c.SpecialObjectType == SpecialObjectType.Toffee && tileremoved is ToffeeTile && c.ToCollect > 0) {
                c.ToCollect--;
                CountDownObjective(c.SpecialObjectType);
            }

            candyLeftToCollect += c.ToCollect;
        }
    }



    

    private void OnEndGameStarted() {
        UIIngame.Instance.AvatarPanel.ShowMarshall(MarshallStates.Happy);
        UIIngame.Instance.UITargets.HideObject();
    }

    private void OnFailedGameStarted() {
        UIIngame.Instance.AvatarPanel.ShowMarshall(MarshallStates.Sad);
    }

    /// <summary>
    /// Extra delay added to each collect effect so that several in a row fly out one after another;
    /// CountDownObjective sets it back to zero.
    /// </summary>
    float delayMod;
    /// <summary>
    /// A destroyed piece of a target colour spawns one flying effect per collected piece and lowers
    /// the target by the same amount; a matching special object only refreshes its UI target here.
    /// </summary>
    private void OnOjectDestroyed(M3BaseObject o, float scoreModifier) {
        if (!o) {
            return;
        }
        float separationSpeed = 0.075f;

        candyLeftToCollect = 0;
        for (int i = 0; i < collectList.Count; i++) {
            int count = 0;
            CollectObjectInfo c = collectList[i];

            if (c.IsColor && c.Color == o.color) {

                if (c.ToCollect > 0) {
                    // First throws if no UI target has this colour, so every colour target needs a
                    // matching UI target.
                    var pos = UIIngame.Instance.UITargets.Targets.First(t => t.targetColor == o.color).transform;
                    // Picks a random point between the two offsets, so the effect paths differ
                    // slightly.
                    Vector2 center = Vector2.Lerp(new Vector2(0.0f, 0.23f), new Vector2(0.03f, 0.35f), UnityEngine.Random.value);

                    // Worked case: a CandyBag against a target with 2 left runs the loop 5 times,
                    // taking ToCollect to -3 before the clamp below sets it to 0; with delayMod
                    // starting at 0, the effects start at 0.6, 0.675, 0.75, 0.825 and 0.9.
                    count = o is CandyBag ? 5 : 1;

                    for (int j = 0; j < count; j++) {
                        // CountDownObjective is passed as the callback for each effect.
                        EffectsHelper.Instance.CollectEffect(o, "effects/Collect", pos, center, 0.6f + delayMod, true, CountDownObjective);
                        delayMod += separationSpeed;
                        c.ToCollect--;
                    }
                }

                if (c.ToCollect < 0)
                    c.ToCollect = 0;
            } else if (c.SpecialObjectType == o.SpecialObject) {
                CountDownObjective(c.SpecialObjectType);
            }
            // Writes the entry back into the list before it is added to the new total.
            collectList[i] = c;
            candyLeftToCollect += c.ToCollect;
        }
    }

    /// <summary>
    /// Plays a randomly varied happy animation and refreshes the UI target for this colour;
    /// resetting delayMod lets the next burst of effects start without built-up delay.
    /// </summary>
    public void CountDownObjective(M3Color c) {
        UIIngame.Instance.AvatarPanel.EllieAnimator.SetFloat("Randomizer", UnityEngine.Random.Range(0f, 1f));
        UIIngame.Instance.AvatarPanel.EllieAnimator.SetTrigger("Happy");
        UIIngame.Instance.UITargets.UpdateTarget(c);
        delayMod = 0;
    }

    public void CountDownObjective(SpecialObjectType t) {
        UIIngame.Instance.AvatarPanel.EllieAnimator.SetFloat("Randomizer", UnityEngine.Random.Range(0f, 1f));
        UIIngame.Instance.AvatarPanel.EllieAnimator.SetTrigger("Happy");
        UIIngame.Instance.UITargets.UpdateTarget(t);
        delayMod = 0;
    }

    public bool GameOver() {
        return false;
    }

    /// <summary>
    /// A settings entry with a "color" key becomes a colour target; any other entry is read as a
    /// special object by its "type" key. Both kinds need "num", and entries whose num is 0 are left
    /// out of both lists.
    /// </summary>
    private void SetupTargets(JArray clr) {
        foreach (JObject c in clr) {
            if (c["color"] != null) {
                var l = new CollectObjectInfo {
                    IsColor = true,
                    Color = (M3Color)c["color"].Value<int>(),
                    ToCollect = c["num"].Value<int>()
                };
                candyLeftToCollect += l.ToCollect;
                if (l.ToCollect > 0) {
                    collectList.Add(l);
                    spawnObjects.Add(l);
                }
            } else {
                var l = new CollectObjectInfo {
                    SpecialObjectType = (SpecialObjectType)c.Value<int>("type"),
                    ToCollect = c["num"].Value<int>()
                };
                candyLeftToCollect += l.ToCollect;
                if (l.ToCollect > 0) {
                    collectList.Add(l);
                    spawnObjects.Add(l);
                }
            }
        }
    }

    #region IGameSuccessObjective implementation
    public bool IsObjectiveComplete() {
        // Complete once no piece remains, which holds at once for a level whose targets are all
        // zero.
        return candyLeftToCollect < 1;
    }

    #endregion
    
    #region IGameSuccessObjective implementation
    private string GetDescriptionText() {
        // Uses the singular phrasing only when exactly one piece is left.
        string langKey = candyLeftToCollect == 1 ? "so_close_description_collect_candy_singular" : "so_close_description_collect_candy_plural";
        return LocalizationManager.GetFormattedString(langKey, candyLeftToCollect);

    }
    /// <summary>
    /// Close means at most 6 pieces left, spread over at most 3 unfinished targets: targets with 4
    /// and 2 left give 6 over 2 and count as close, while 7 left does not.
    /// </summary>
    public bool IsCloseToCompleteObjective() {
        int objectiveLeft = collectList.Count(c => c.ToCollect > 0);
        return candyLeftToCollect <= 6 && objectiveLeft <= 3;
    }

    #endregion

    #region IGameSuccessObjective implementation
    /// <summary>
    /// Fills the failed-game panel with one slot per target, plus a leading star slot when the
    /// score goal was also missed.
    /// </summary>
    public void SetupFailedPanel(UIGameFailedEnding failedPanel) {
        bool isScoreToLowTolose = false;

        if (!ScoreManager.Instance.IsObjectiveComplete())
            isScoreToLowTolose = true;

        // Example: two targets and a missed score request a three-slot layout, with the star in
        // slot 0 and the targets moved to slots 1 and 2 by deltaSpace.
        var objective = isScoreToLowTolose ? failedPanel.GetCurrectGameObjective(collectList.Count + 1) : failedPanel.GetCurrectGameObjective(collectList.Count);

        if (isScoreToLowTolose) {
            objective.Images[0].sprite = GameLibrary.Instance.Sprites["Star"];
            objective.Texts[0].text = string.Empty;
            objective.Checkmarks[0].gameObject.SetActive(false);
        }

        int deltaSpace = isScoreToLowTolose ? 1 : 0;

        for (int i = 0; i < collectList.Count; i++) {
            int totalToCollect = spawnObjects[i].ToCollect;
            // The collected amount is the spawnObjects value at this index minus what collectList
            // still shows as needed.
            int totalCollected = totalToCollect - collectList[i].ToCollect;

            if (collectList[i].IsColor) {
                objective.Images[i + deltaSpace].sprite = GetSpriteByColor(collectList.ElementAt(i).Color);
            } else {
                objective.Images[i + deltaSpace].sprite = GetSpriteFromSpecialObjectType(collectList.ElementAt(i).SpecialObjectType);
            }

            objective.Texts[i + deltaSpace].text = totalToCollect == 0 ? string.Empty : totalToCollect.ToString();

            // A finished target keeps its checkmark and hides the X; an unfinished one does the
            // reverse.
            if (totalCollected >= totalToCollect) {
                objective.XMarks[i + deltaSpace].gameObject.SetActive(false);
            } else {
                objective.Checkmarks[i + deltaSpace].gameObject.SetActive(false);
            }
        }
    }

    public void SetupSuccsessPanel(UIGameSuccessPanel succsessPanel) {
        // Zero targets become -1 before the panel lookup, and the check below skips filling if no
        // objective object comes back.
        int goal = collectList.Count;

        if (goal == 0) {
            goal = -1;
        }

        var gameobjective = succsessPanel.GetCurrectGameObjective(goal);
        if (gameobjective) {
            // Only child Images whose GameObject is named "Image" count as target icons; their
            // order, like that of the texts, is matched by index to collectList.
            List<Image> images = gameobjective.GetComponentsInChildren<Image>().Where(i => i.gameObject.name == "Image").ToList();
            List<Text> texts = gameobjective.GetComponentsInChildren<Text>().ToList();

            for (int i = 0; i < collectList.Count; i++) {
                int totalToCollect = spawnObjects[i].ToCollect;
                if (collectList[i].IsColor) {
                    images.ElementAt(i).sprite = GetSpriteByColor(collectList.ElementAt(i).Color);
                } else {
                    images.ElementAt(i).sprite = GetSpriteFromSpecialObjectType(collectList.ElementAt(i).SpecialObjectType);
                }

                texts[i].text = string.Empty;
            }
        }

        succsessPanel.HappyEllie.SetActive(true);
    }

    /// <summary>
    /// Maps the six candy colours to their sprite keys in the shared sprite library.
    /// </summary>
    public static Sprite GetSpriteByColor(M3Color c) {
        string name = string.Empty;
        switch (c) {
            case M3Color.RED:
                name = "Candy_Red";
                break;
            case M3Color.BLUE:
                name = "Candy_Blue";
                break;
            case M3Color.GREEN:
                name = "Candy_Green";
                break;
            case M3Color.YELLOW:
                name = "Candy_Yellow";
                break;
            case M3Color.ORANGE:
                name = "Candy_Orange";
                break;
            case M3Color.PURPLE:
                name = "Candy_Purple";
                break;
        }

        return GameLibrary.Instance.Sprites[name];
    }
    /// <summary>
    /// Toffee is the only special object given a sprite key here.
    /// </summary>
    public static Sprite GetSpriteFromSpecialObjectType(SpecialObjectType t) {
        string name = string.Empty;
        switch (t) {
            case SpecialObjectType.Toffee:
                name = "Toffee_02";
                break;
        }

        return GameLibrary.Instance.Sprites[name];
    }
    #endregion

    #region IM3GameMode implementation

    public string StandardTilePrefab { get { return "standard"; } }


    /// <summary>
    /// Returns one colour per target in list order, including entries that are not colour targets.
    /// </summary>
    public List<M3Color> GetColors() {
        var cols = new List<M3Color>();
        foreach (var c in collectList) {
            cols.Add(c.Color);
        }
        return cols;
    }

    #endregion
}
