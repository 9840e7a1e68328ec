/*
 * Shows the running score in a UI text and awards up to three stars as the game's current score
 * passes the level's thresholds, playing a sound for each star. Show activates the panel and sets
 * the text to 0; UpdateScore refreshes the text, activates stars and fills each star across its
 * threshold band.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScorePanel : MonoBehaviour
{
    public Text ScoreText;
    public Image StarMeter;

    public UIScorePanelStar Star1;
    public UIScorePanelStar Star2;
    public UIScorePanelStar Star3;

    /// <summary>
    /// These flags latch so each star activates and plays its sound only once across repeated
    /// UpdateScore calls.
    /// </summary>
    private bool reachedFirst = false;
    private bool reachedSecond = false;
    private bool reachedThird = false;

    public void Show()
    {
        gameObject.SetActive(true);
        if(ScoreText == null)
        {
            return;
        }
        ScoreText.text = 0.ToString();
    }

    public void UpdateScore(int score)
    {
        int value = CandyBanditGame.Instance.CurrentScore;
        this.ScoreText.text = value.ToString();

        StarScore levelScore = Match3Grid.Instance.currentLevel.TargetScore;
        // The comparison is strict: with First at 1000, a score of 1000 earns nothing and 1001
        // earns the first star.
        if(value > levelScore.First && !reachedFirst)
        {
            reachedFirst = true;
            Star1.Activate();
            CBAudioManager.Instance.PlaySound("ingame_star-added_1", 0f, 0.5f);
        }

        if(value > levelScore.Second && !reachedSecond)
        {
            reachedSecond = true;
            Star2.Activate();
            CBAudioManager.Instance.PlaySound("ingame_star-added_2", 0f, 0.5f);
        }

        if(value > levelScore.Third && !reachedThird)
        {
            reachedThird = true;
            Star3.Activate();
            CBAudioManager.Instance.PlaySound("ingame_star-added_3", 0f, 0.5f);
        }

        // Each star fills over its own band between consecutive thresholds; for example, Star2
        // fills from First to Second.
        Star1.SetFillAmount(CandyBanditGame.Instance.CurrentScore, 0 , levelScore.First);
        Star2.SetFillAmount(CandyBanditGame.Instance.CurrentScore, levelScore.First, levelScore.Second);
        Star3.SetFillAmount(CandyBanditGame.Instance.CurrentScore, levelScore.Second, levelScore.Third);
    }
}
