using UnityEngine;

public class UIQuitPopup : UIBasePopupMenu
{
    /// <summary>
    /// Application.Quit is ignored in the Unity Editor.
    /// </summary>
    public void QuitButton()
    {
        Application.Quit();
    }
}
