/*
 * Shows one booster's icon and owned count. Set stores the boost, reads the count and picks the
 * sprite; boosts outside the three cases keep the current sprite. Update polls the count each
 * frame. When it differs and CBBoostManager isn't holding updates back, the count is stored, the
 * spawn animation plays and the text refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PreGameBoostersUI : MonoBehaviour
{
	public Text Amount;

	public Sprite TwoExtraMoves;

	public Sprite CherryBomb;

	public Sprite ColorBomb;

	public Image Image;

	public Animator Animator;

	private IngameBoosts boost;

	private int amount;

	public void Set(IngameBoosts boost)
	{
		this.boost = boost;
		amount = Assets.Account.Account.Instance.User.GetBoostCount(boost.Id());
		Amount.text = amount.ToString();
		Image image = Image;
		switch (boost)
		{
		case IngameBoosts.ColorBomb:
			image.sprite = ColorBomb;
			break;
		case IngameBoosts.CherryBomb:
			image.sprite = CherryBomb;
			break;
		case IngameBoosts.TwoExtraMoves:
			image.sprite = TwoExtraMoves;
			break;
		}
	}

	public void Update()
	{
		if (Assets.Account.Account.Instance.User.GetBoostCount(boost.Id()) != amount && !CBBoostManager.Instance.WaitWithUpdateOfBooster)
		{
			amount = Assets.Account.Account.Instance.User.GetBoostCount(boost.Id());
			DoAnimation();
			Amount.text = amount.ToString();
		}
	}

	public void DoAnimation()
	{
		Animator.SetTrigger("AnimationSpawn");
	}
}
