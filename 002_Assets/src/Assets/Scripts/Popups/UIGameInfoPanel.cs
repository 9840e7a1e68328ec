/*
 * Shows one in-game info message at a time. Show displays the text at once when idle, or queues
 * the message and its callback while one is animating. OnAnimationFinished, expected from the
 * panel's animation, clears the flag, runs and drops the current callback, hides the panel and
 * shows the next queued message. The two queues are always enqueued and dequeued together, so each
 * message keeps its own callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameInfoPanel : MonoBehaviour
{
    private bool isAnimating;
    private EndAnimationDelegate onMessageFinished;

    public Text InfoText;

    /// <summary>
    /// Localization keys for the overload without a message; other types such as OutOfTime are
    /// missing, and the dictionary indexer throws for them.
    /// </summary>
    private Dictionary<GameInfoType, string> baseMessages = new Dictionary<GameInfoType, string>
    {
        { GameInfoType.GameWon, "game_won" },
        { GameInfoType.GameOver, "game_over" }
    };

    private Queue<KeyValuePair<GameInfoType, string>> queuedMessages = new Queue<KeyValuePair<GameInfoType, string>>();
    private Queue<EndAnimationDelegate> queuedCallbacks = new Queue<EndAnimationDelegate>();

    public void Show(GameInfoType infoType, string message, EndAnimationDelegate callback = null)
    {
        if (!isAnimating)
        {
            SetMessageStyle(infoType);
            // message is a localization key, not display text.
            InfoText.text = LocalizationManager.GetString(message);
            gameObject.SetActive(true);
            isAnimating = true;
            onMessageFinished = callback;
        }
        else
        {
            queuedMessages.Enqueue(new KeyValuePair<GameInfoType, string>(infoType, message));
            queuedCallbacks.Enqueue(callback);
        }
    }

    public void Show(GameInfoType infoType, EndAnimationDelegate callback = null)
    {
        string text = baseMessages[infoType];
        Show(infoType, text, callback);
    }

    /// <summary>
    /// If this is never called, isAnimating stays true and every later message is only queued.
    /// </summary>
    public void OnAnimationFinished()
    {
        isAnimating = false;
        if (onMessageFinished != null)
        {
            onMessageFinished();
            onMessageFinished = null;
        }

        // The panel is hidden before the next Show activates it again.
        gameObject.SetActive(false);

        if (queuedMessages.Count > 0)
        {
            KeyValuePair<GameInfoType, string> nextMessage = queuedMessages.Dequeue();
            Show(nextMessage.Key, nextMessage.Value, queuedCallbacks.Dequeue());
        }
    }

    private void SetMessageStyle(GameInfoType infoType)
    {
        switch (infoType)
        {
            case GameInfoType.OutOfTime:

                break;
            case GameInfoType.GameWon:
                break;
            case GameInfoType.GameOver:
                break;
            default:

                break;
        }
    }
}
