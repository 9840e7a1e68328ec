/*
 * Pauses the Match3Grid when the menu starts and unpauses it in Close. Settings, exit and restart
 * each open another popup from here.
 */
using UnityEngine;

public class UIPauseMenu : UIBasePopupMenu
{
    void Start()
    {
        Match3Grid.Instance.PauseGame();
    }

    public override void Close()
    {
        Match3Grid.Instance.UnPauseGame();
        base.Close();
    }

    public void ShowSettingsMenu()
    {
        OpenPopup("SettingsCanvas", Close);
    }

    public void ShowExitMenu()
    {
        // The next popup opens before Close runs, so the grid is unpaused while it shows.
        OpenPopup("ExitCanvas");
        Close();
    }

    public void ShowRestartMenu()
    {
        OpenPopup("RestartCanvas");
        Close();
    }

    public override void OnAnimationRemove()
    {
        Destroy(gameObject);
    }
}
