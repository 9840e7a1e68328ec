/*
 * A star on the score bar. SetFillAmount maps the score onto the Filled image's fill. Update shows
 * the full-star particle only while the star is full and neither a tutorial is running nor
 * ShutDownParticleEffect is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScorePanelStar : MonoBehaviour
{
    public Image Filled;
    public Image Unfilled;
    public GameObject Particles;
    public GameObject Particles2;
    public bool ShutDownParticleEffect;

    bool TutorialIsRunning;

    void Awake()
    {
        // TutorialManager.Instance must exist before this Awake runs.
        TutorialManager.Instance.TutorialStarted += OnTutorialStarted;
        TutorialManager.Instance.TutorialEnded += OnTutorialEnded;
    }

    void OnTutorialStarted()
    {
        TutorialIsRunning = true;
    }

    void OnTutorialEnded()
    {
        TutorialIsRunning = false;
    }

    /// <summary>
    /// For example, with min 1000, max 3000 and score 2000, the fill is (2000-1000)/2000 = 0.5.
    /// When min equals max, the early returns handle every score, so the divisor is never zero.
    /// </summary>
    public void SetFillAmount(int currentScore, int minScore, int maxScore)
    {
        if (currentScore < minScore)
        {
            Filled.fillAmount = 0;
            return;
        }

        if (currentScore >= maxScore)
        {
            Filled.fillAmount = 1;
            return;        
        }

        int scoreDiff = maxScore - minScore;
        int currentScoreDiff = currentScore - minScore;

        Filled.fillAmount = Mathf.Min((float) currentScoreDiff / scoreDiff, 1);
    }

    public void Update()
    {
        // Only full stars are handled here; a partly filled star leaves Particles2 as it is.
        if ((TutorialIsRunning || ShutDownParticleEffect) && Filled.fillAmount == 1)
        {
            if (Particles2.activeSelf)
            {
                Particles2.SetActive(false);
            }

            return;
        }

        if (Filled != null && Filled.fillAmount == 1 && !Particles2.activeSelf)
        {
            Particles2.SetActive(true);
        }
    }

    public void Activate()
    {
        Filled.gameObject.SetActive(true);
        Filled.fillAmount = 1;
        Unfilled.gameObject.SetActive(false);
        Particles.SetActive(true);
        Particles2.SetActive(true);
    }
}
