using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

#if LEVEL_BUTTON_COLOURS // the game builds LEVEL_GRAPHICS.cs; this older copy stays out of the build
public enum LEVEL_GRAPHICS
{
    RED,
    BLUE,
    GREEN,
    YELLOW,
    PURPLE,
    BOSS,
};
#endif

[System.Serializable]
public class LevelButtonMeshContainer
{
    public LEVEL_GRAPHICS GraphicsType;
    public Material UnlockedMaterial;
    public Material LockedMaterial;
}

public class LevelButtonGraphics : MonoBehaviour
{
    public GameObject particle1;
    public GameObject particle2;
    public GameObject MainVisibility;
    public GameObject Container;
    public LevelButtonMeshContainer[] MeshContainers;
    public LevelButton LevelButton;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject BanditUnlocked;
    public GameObject BanditLocked;
    public MeshRenderer ButtonRenderer;
    public Animator ContainerAnimator;
    public Animator ButtonAnimator;

    private int currentLevel = 0;
    private LEVEL_GRAPHICS levelGraphics;
    private float mousePosition;
    public SpriteRenderer[] OddNumberSlots;
    public SpriteRenderer[] EvenNumberSlots;
    public Sprite[] NumberSprites;
    private GameObject progressEffect;
    private GameObject highlightEffect;
    private bool _blocked;
    private bool _interactable = true;
    public void Show(int level, int userProgressLevel, LEVEL_GRAPHICS levelGraphics, LevelButton button, bool isBanditLevel)
    {
        currentLevel = level;
        this.levelGraphics = levelGraphics;
        LevelButton = button;
        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);
        SetLevelNumberText(level);
        if (level < userProgressLevel)
        {
            var stars = Assets.Account.Account.Instance.LevelStats.GetNumberOfStars(level);
            if (LevelService.NewStarsAcquired == true && WorldMapProperites.JustPlayedLevel == level)
            {
                stars = 0;
                LevelService.NewStarsAcquired = false;
                InstantiateProgressEffect();
            }
            else if (level == userProgressLevel - 1)
            {
                InstantiateProgressEffect();
            }
            switch (stars)
            {
                case 0:
                    star1.SetActive(false);
                    star2.SetActive(false);
                    star3.SetActive(false);
                    break;
                case 1:
                    star1.SetActive(true);
                    break;
                case 2:
                    star1.SetActive(true);
                    star2.SetActive(true);
                    break;
                case 3:
                    star1.SetActive(true);
                    star2.SetActive(true);
                    star3.SetActive(true);
                    break;
                default:
                    break;
            }
            if (isBanditLevel)
                BanditUnlocked.SetActive(true);
            foreach (LevelButtonMeshContainer container in MeshContainers)
            {

                if (container.GraphicsType == this.levelGraphics)
                {
                    ButtonRenderer.material = container.UnlockedMaterial;
                }
            }
        }
        else if (level > userProgressLevel || WorldMapProperites.WaitToShowColoredButtonUntilAvatarIsInPlace)
        {
            if (isBanditLevel)
                BanditLocked.SetActive(true);
            foreach (LevelButtonMeshContainer container in MeshContainers)
            {

                if (container.GraphicsType == this.levelGraphics)
                {
                    ButtonRenderer.material =  container.LockedMaterial;
                }
            }
            _interactable = false;
        }
        else
        {
            foreach (LevelButtonMeshContainer container in MeshContainers)
            {
                if (container.GraphicsType == this.levelGraphics)
                {

                    ButtonRenderer.material = WorldMapProperites.DidLevelProgress == true
                        ? container.LockedMaterial
                        : container.UnlockedMaterial;
                }
            }
            InstantiateProgressEffect();
            if (isBanditLevel)
                BanditUnlocked.SetActive(true);
            if (!WorldMapProperites.DidLevelProgress)
            {
                InstantiateHighlightEffect();
            }
        }
        ContainerAnimator.enabled = false;
        ButtonAnimator.enabled = false;
        BecameInvisible();
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            mousePosition = Input.mousePosition.y;
        }
    }
    void SetLevelNumberText(int level)
    {
        string levelStr = level.ToString();
        if (levelStr.Length % 2 == 0)
        {
            for (int i = 0; i < levelStr.Length; i++)
            {
                EvenNumberSlots[i].sprite = GetSpriteForNumber(int.Parse(levelStr[i].ToString()));
            }
        }
        else
        {
            if (levelStr.Length == 1)
            {
                OddNumberSlots[1].sprite = GetSpriteForNumber(int.Parse(levelStr[0].ToString()));
            }
            else
            {
                for (int i = 0; i < levelStr.Length; i++)
                {
                    OddNumberSlots[i].sprite = GetSpriteForNumber(int.Parse(levelStr[i].ToString()));
                }

            }
        }
    }
    Sprite GetSpriteForNumber(int number)
    {
        foreach (Sprite sprite in NumberSprites)
        {
            if (sprite.name == string.Empty + number)
            {
                return sprite;
            }
        }
        return null;
    }

    public void LightUpStar()
    {
        if (progressEffect != null)
        {

            ContainerAnimator.enabled = true;

            var numberOfStars = Assets.Account.Account.Instance.LevelStats.GetNumberOfStars(WorldMapProperites.JustPlayedLevel);
            switch (numberOfStars)
            {
                case 1:
                    StartCoroutine(PlayStarAnimation("LevelButton_OneStar", numberOfStars));
                    StartCoroutine(PlayStarSound(string.Empty, 1, 0.3f));
                    break;
                case 2:
                    StartCoroutine(PlayStarAnimation("LevelButton_TwoStars", numberOfStars));
                    StartCoroutine(PlayStarSound(string.Empty, 2, 0.3f));
                    break;
                case 3:
                    StartCoroutine(PlayStarAnimation("LevelButton_ThreeStars", numberOfStars));
                    StartCoroutine(PlayStarSound(string.Empty, 3, 0.3f));
                    break;
                default:
                    break;
            }
        }
    }
    IEnumerator PlayStarAnimation(string animation, int numberOfStars)
    {
        ContainerAnimator.Play(animation);
        yield return new WaitForSeconds(3.5f);
    }

    void InstantiateProgressEffect()
    {
        if (progressEffect == null)
        {
            progressEffect = (GameObject)Instantiate(Resources.Load("CurrentLevel"), Vector3.zero, Quaternion.identity);
            progressEffect.name = "CurrentLevel";
            progressEffect.transform.parent = Container.transform;
            progressEffect.transform.localPosition = Vector3.zero;
            progressEffect.transform.localScale = Vector3.one;
        }
    }

    void InstantiateHighlightEffect()
    {

        if (highlightEffect == null)
        {
            Debug.Log("Instantiate Highlight");
            highlightEffect = (GameObject)Instantiate(Resources.Load("HighlightButton"), Vector3.zero, Quaternion.identity);
            highlightEffect.transform.parent = Container.transform;
            highlightEffect.transform.localPosition = Vector3.zero;
            highlightEffect.transform.localScale = Vector3.one;
        }
    }

    IEnumerator PlayStarSound(string soundClip, int times,float delay)
    {
        soundClip = "ingame_star-added_1";
        for (int i = 0; i < times; i++)
        {
            CBAudioManager.Instance.PlaySound(soundClip);
            yield return new WaitForSeconds(delay);
        }
        CBAudioManager.Instance.PlaySound("general_recieving-gems");


    }

    public void LightUpNewLevel()
    {

        StartCoroutine(LightUp());

    }

    public IEnumerator LightUp()
    {
        ContainerAnimator.enabled = true;
        ContainerAnimator.Play("LevelButton_NewLevel");
        StartCoroutine(PlayNewLevelSound());
        _interactable= true;
        foreach (LevelButtonMeshContainer container in MeshContainers)
        {
            if (container.GraphicsType == levelGraphics && container.GraphicsType == levelGraphics)
            {

                ButtonRenderer.material = container.UnlockedMaterial;
            }
        }
        yield return new WaitForSeconds(2f);
        InstantiateHighlightEffect();
    }

    IEnumerator PlayNewLevelSound()
    {
        yield return new WaitForSeconds(0.5f);
        CBAudioManager.Instance.PlaySound("sm_booster-done");
    }

    public void TurnOffCurrentLevelIndicator()
    {
    }

    public void OnBtnClick()
    {
        LevelButton.OnClicked();
    }

    public void MouseDown()
    {
        if (!_interactable)
        {
            return;
        }
        _blocked = EventSystem.current.IsPointerOverGameObject();
        if (!_blocked)
        {
            ButtonAnimator.SetTrigger("Pressed");
        }
    }


    public void MouseExit()
    {
        if (!_interactable)
        {
            return;
        }
        ButtonAnimator.SetTrigger("Normal");
    }

    public void MouseEnter()
    {
        if (!_interactable)
        {
            return;
        }
        ButtonAnimator.enabled = true;
        ButtonAnimator.SetTrigger("Highlighted");
    }

    public void MouseUpAsButton()
    {
        if (!_interactable)
        {
            return;
        }
        ButtonAnimator.SetTrigger("Highlighted");
        if (_blocked)
        {
            return;
        }
        if (mousePosition > Screen.height / 7)
            LevelButton.OnClicked();
    }

    public void UpdateStars()
    {
        if (currentLevel < Assets.Account.Account.Instance.User.CurrentLevel)
        {
            switch (Assets.Account.Account.Instance.LevelStats.GetNumberOfStars(currentLevel))
            {
                case 1:
                    star1.SetActive(true);
                    break;
                case 2:
                    star1.SetActive(true);
                    star2.SetActive(true);
                    break;
                case 3:
                    star1.SetActive(true);
                    star2.SetActive(true);
                    star3.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    public void BecameVisible()
    {
        MainVisibility.SetActive(true);
        ContainerAnimator.gameObject.SetActive(true);
    }

    public void BecameInvisible()
    {
        MainVisibility.SetActive(false);
        ContainerAnimator.gameObject.SetActive(false);
        ButtonAnimator.enabled = false;
    }
}
