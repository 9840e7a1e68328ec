/*
 * Runs the pre-level screen that shows the level number and the objective panels. Awake registers
 * the static Instance and hides several objective panels, and Show fills in the localized level
 * text. While the screen is active, Update closes it and starts the game on a click, in auto-play,
 * or once Timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;

class UIPreGamePanel : MonoBehaviour
{
    public Text LevelText;
    public UIPreGameObjectivePanel Jelly;
    public UIPreGameObjectivePanel Chocolate;
    public UIPreGameObjectivePanel Target;
    public UIPreGameObjectivePanel Lock;
    public UIPreGameObjectivePanel Boss;
    public UIPreGameObjectivePanel Villager;
    public UIPreGameObjectivePanel BuildBridge;
    public UIPreGameObjectivePanel Minion;
    public UIPreGameObjectivePanel DigDug;
    public UIPreGameObjectivePanel RemoveToffee;
    public UIPreGameObjectivePanel TargetLevel1Special;
    public static UIPreGamePanel Instance;


    /// <summary>
    /// Seconds until the screen dismisses itself. Update counts it down by frame time while the
    /// panel is active, and Show does not reset it.
    /// </summary>
    public float Timer = 2;

    void Awake()
    {
        Instance = this;
        Jelly.gameObject.SetActive(false);
        Chocolate.gameObject.SetActive(false);
        Target.gameObject.SetActive(false);
        Lock.gameObject.SetActive(false);
        Boss.gameObject.SetActive(false);
        BuildBridge.gameObject.SetActive(false);
        Minion.gameObject.SetActive(false);
        TargetLevel1Special.gameObject.SetActive(false);
    }

    public void Show()
    {
        LevelText.text = LocalizationManager.GetFormattedString("level", Match3Grid.Instance.currentLevel.LevelNumber);
        gameObject.SetActive(true);
    }

    void Update()
    {
        // Deactivating the object stops later Update calls, so StartGame runs once per activation.
        if (Input.GetMouseButtonDown(0) || InGameDebug.AutoPlay || Timer <= 0)
        {
            gameObject.SetActive(false);
            Match3Grid.Instance.StartGame();
        }

        Timer -= Time.deltaTime;
    }
}
