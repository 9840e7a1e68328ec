/*
 * Offer popup that, when claimed, opens the gem store in game or on the world map and passes on
 * the stored close callback; declining on the world map clears WorldMapUI.HasShownFirst.
 */
using System;
using Assets.Account;
using UnityEngine;
using UnityEngine.UI;

public class FirstTimeCoinsOfferUI : UIBasePopupMenu
{
    private Action OnClose;
    private GameObject coinsPanel;

    private bool inGame = false;
    
    public void Show(GameObject Panel, Action callback, bool isInGame)
    {
        OnClose = callback;
        coinsPanel = Panel;
        inGame = isInGame;

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike the other overload, this one stores no panel and does not activate the popup.
    /// </summary>
    public void Show(Action callback, bool isInGame)
    {
        OnClose = callback;
        inGame = isInGame;
    }

    public void Close(bool Claim)
    {
        if (Claim) {
            if (inGame) {
                UIIngame.Instance.ShowBuyCoinsPopup(coinsPanel, OnClose);
            } else {
                WorldMapUI.Instance.ShowBuyCoinsPopup(OnClose);
            }
        } else {
            if (!inGame)
                WorldMapUI.Instance.HasShownFirst = false;
        }
        
        OnClose = null;
        base.Close();
    }
}
