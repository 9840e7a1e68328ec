/*
 * Runs the daily bonus wheel popup. OpenPopup locks world scrolling, pushes the popup and starts
 * SetupPrices, which builds eight slices 45 degrees apart, doubles some of them by day count,
 * picks the winning slice and then shows the spin button. Spin sends the claim request and starts
 * DoSpin; a second press sets StopSpin to shorten the spin. DoSpin decelerates the wheel onto the
 * chosen slice and Unlock reveals the reward, after which Spin closes the popup. The static flags
 * isClaimed, isSpining and hasOpenThisSession are shared by every instance and keep their values
 * between openings.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Assets.WelnoNix;

public class DailyBonus : MonoBehaviour
{
	private int currentDay;
	private SpinnerPriceContainer selectedWin;
	public Transform Wheel;
	public GameObject MainPanel;
	private List<SpinnerPriceContainer> prices;
	private List<GameObject> pricesClone;
	public GameObject SpinButtonObject;
	public Button CloseButton;
	public Button SpinButton;
	public Text spinButtonText;
	public SpinnerPriceContainer PriceContainerBase;
	public Transform UpPointerRelay;
	public AnimationCurve SpinEndCurve;
	public bool ForceShow;
	public GameObject BG;
	public Transform DailyBonusText;
	public GameObject WonPanel;
	public GameObject WonX2;
	
	public static bool hasOpenThisSession;
	
	bool StopSpin;
	/// <summary>
	/// Degree offsets added to the target so the wheel stops slightly off the slice's centre rather
	/// than exactly on it.
	/// </summary>
	private float[] randomOffsets = new float[] { -8, -5, -11, 21, 19, -12, 14, 23 };
	
	public Transform Pointer;
	Transform currentSliceTransform;
	public static bool isSpining = false;
	bool claim;
	
	/// <summary>
	/// Runs from 0 to 1 after each slice tick and drives the pointer's fading wobble in Rotate.
	/// </summary>
	float wobbleLerp = 1;
	int soundIndex = 1;
	private int winIndex;
	private bool showFacebookPromptOnClose;
	static bool isClaimed = false;
	
	// Checks if DailyBonus can be opened.
	public static bool ShouldOpen()
	{
		// All four must hold: unclaimed in this session, spins left on the user's DailyBonus,
		// network available, not yet opened this session, and the intro tutorial not running.
		return !isClaimed && AdventureFrameworkGrandWizard.Instance.user.DailyBonus > 0 && //Can still be spun
			Application.internetReachability != NetworkReachability.NotReachable && //Has network
			!hasOpenThisSession && //Has not been opened yet this session
			!TutorialManager.Instance.IntroductionToGameTutorialIsPlaying; //Not during the tutorial
	}
	
	// Called at Start
	void Start()
	{
		if (ForceShow)
			OpenPopup();
	}
	
	//Open main popup
	public void OpenPopup()	
	{
		GetComponent<Animator>().Play("menu_in");
		WonPanel.SetActive(false);
		WorldMediator.Instance.WorldScrollLocked = true;
		hasOpenThisSession = true;
		MainPanel.transform.localPosition = Vector3.zero;
		MainPanel.gameObject.SetActive(true);
		BG.SetActive(true);
		CBPopupStack.Instance.Push(this.gameObject);
		Wheel.gameObject.SetActive(false);
		SpinButtonObject.SetActive(false);
		currentDay = AdventureFrameworkGrandWizard.Instance.user.DailyBonus;
		StartCoroutine(SetupPrices());
	}
	
	//Server respons for claim request. Called in SendClaimRequest()
	private void OnClaimSuccess(HTTP.Request request)
	{
		if (request.response.status == 200)
		{
			if (isClaimed)
				return;
			
			isClaimed = true;		
		}
	}
	
	//Spin the pointer
	IEnumerator DoSpin()
	{
		// One second of full-speed spinning before the slowdown may begin.
		float LockTimeTarget = Time.time + 1f;
		CBAudioManager.Instance.PlaySound("ingame_cherry", 0, 0.5f);
		Wheel.GetComponent<Animator>().enabled = false;
		
		// The relay's z angle is the wheel rotation that brings the winning slice to the top, plus
		// a random offset.
		UpPointerRelay.transform.localEulerAngles = Vector3.forward * (-selectedWin.transform.localEulerAngles.z + randomOffsets[UnityEngine.Random.Range(0, randomOffsets.Length)]);
		
		float mod = 0;
		// A successful claim ends this phase early; the next loop still spins until the second is
		// up unless Stop was pressed.
		while (!isClaimed && Time.time < LockTimeTarget) 
		{
			yield return null;
			mod += Time.deltaTime * 5f;
			mod = Mathf.Clamp01(mod);
			
			Rotate(800);
		}
		
		while (Time.time < LockTimeTarget && !StopSpin) 
		{
			yield return null;
			Rotate(800);
		}
		
		// LockTimeTarget is reused as 0-to-1 progress: speed drops from 800 to 360 degrees per
		// second over 0.25 seconds after Stop, otherwise over 2 seconds.
		LockTimeTarget = 0;
		while (LockTimeTarget < 1f) 
		{
			LockTimeTarget += StopSpin ? Time.deltaTime * 4 : Time.deltaTime / 2;
			float s = Mathf.Lerp(800, 360, LockTimeTarget);
			Rotate(s);
			yield return null;
		}
		
		float startSpeed = 360f;
		float targetZRot = UpPointerRelay.localEulerAngles.z % 360f;
		float curZRot = Wheel.localEulerAngles.z % 360f;
		// Adds whole turns so the wheel lands on the target; e.g. target 90 and current 300 give
		// 150 degrees after Stop, otherwise 870.
		float anglesToTurn = StopSpin ? (360 + targetZRot - curZRot) : (1080 + targetZRot - curZRot);
		
		float curSpeed = startSpeed;
		float rotated = 0f;
		while(rotated < anglesToTurn) 
		{
			
			float frameRotation = curSpeed;
			Rotate(frameRotation);
			// Mirrors the deltaTime scaling inside Rotate, so rotated tracks the actual degrees
			// turned.
			rotated += frameRotation * Time.deltaTime;
			
			float l = Mathf.InverseLerp(0f, anglesToTurn, rotated);
			
			l = SpinEndCurve.Evaluate(l);
			
			curSpeed = Mathf.Lerp(startSpeed, 0f, l);
			
			// Ends once the curve-eased progress is nearly done, since the speed is then near
			// zero.
			if (l > 0.995) 
			{
				break;
			}
			
			yield return null;
		}
		
		yield return new WaitForSeconds(0.475f);
		
		StartCoroutine(Unlock(selectedWin));
	}
	
	//Rotate and down pointer
	void Rotate(float speed)
	{
		Wheel.Rotate(0, 0, Time.deltaTime * speed);
		
		// With eight slices this is 31.5 degrees: once the current slice is that far from the top,
		// the next slice takes over.
		float snapTo = (360f / prices.Count) * 0.7f;
		
		float angle = Vector2.Angle(currentSliceTransform.up, Vector3.up);
		
		// The pointer is fully down when the slice is within 18.9 degrees of the top and fully up
		// beyond 31.5.
		float downPointerLerp = Mathf.InverseLerp(snapTo, snapTo * 0.6f, angle);
		
		if (Vector2.Dot(currentSliceTransform.up, -Vector2.right) < 0.05f) //Special case for the extreme last angles
			downPointerLerp = 1;
		
		// Wobble of up to 18 degrees each way that fades to zero as wobbleLerp reaches 1, about
		// 0.4 seconds after a tick.
		float tick = Mathf.Lerp(Mathf.Lerp(18, -18, Mathf.PingPong(wobbleLerp * 5, 1)), 0, wobbleLerp);
		
		wobbleLerp += Time.deltaTime * 2.5f;
		
		float zAngle = Mathf.Lerp(117f,180f + tick, downPointerLerp );
		
		// Eases quickly while the pointer is raised and slowly near its resting angle.
		Pointer.transform.localEulerAngles = Vector3.Lerp(Pointer.transform.localEulerAngles, Vector3.forward * zAngle, zAngle < 170f? 0.9f : 0.2f);
		
		
		if (Mathf.Abs(angle) > snapTo) 
		{
			
			CBAudioManager.Instance.PlaySound("spinner_spin", 0, 0.5f);
			
			CBAudioManager.Instance.PlaySound("spinner_spin", 0, 0.5f);
			CBAudioManager.Instance.PlaySound("spinner_spin", 0.06f, 0.5f);
			
			wobbleLerp = 0;
			DetermineNextSlice();
		}	
	}
	
	//Determines next slice
	void DetermineNextSlice()
	{
		Transform nextTransform = null;
		
		foreach (SpinnerPriceContainer price in prices) 
		{
			// Picks the slice whose up direction points closest to straight up.
			if (nextTransform == null || (Vector2.Dot(price.transform.up, Vector2.up) > Vector2.Dot(nextTransform.transform.up, Vector2.up)))
			{
				nextTransform = price.transform;
			}
		}
		
		currentSliceTransform = nextTransform;
	}
	
	//Unlock winning reward
	IEnumerator Unlock(SpinnerPriceContainer spinnerPriceContainer)
	{
		CBAudioManager.Instance.PlaySound("spinner_stop_win", 0, 0.5f);
		yield return new WaitForSeconds(0.1f);
		
		Animator wheelAnimator = Wheel.GetComponent<Animator>();
		wheelAnimator.enabled = true;
		// Re-enables the animator that DoSpin turned off, so the despawn animation can play.
		wheelAnimator.SetTrigger("despawn");
		
		Pointer.gameObject.SetActive(false);
		DailyBonusText.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(1f);
		
		CBAudioManager.Instance.PlaySound("ingame_mind-blowing", 0, 0.5f);
		CBAudioManager.Instance.PlaySound("booster_5newmoves", 0, 0.5f);
		CBAudioManager.Instance.PlaySound("bakery_ingrediense-to-bowl", 0, 0.5f);
		
		spinnerPriceContainer.Win();
		
		WonX2.SetActive(spinnerPriceContainer.IsX2);
		WonPanel.SetActive(true);
		CloseButton.enabled = true;
		spinButtonText.text = LocalizationManager.GetString("spin_button_claim");
		// Makes the next Spin press close the popup.
		claim = true;
	}
	
	//Fires on "Spin" button click.
	public void Spin()
	{		
		// After the reward is shown a press closes the popup; while spinning a press only requests
		// the faster stop.
		if (claim) { Close(); }
		if (isSpining)
		{
			StopSpin = true;
			return;
		}
		
		spinButtonText.text = LocalizationManager.GetString("spin_button_stop");
		CloseButton.enabled = false;
		isSpining = true;
		// The claim request is sent as the spin starts; its result only sets isClaimed, and the
		// landing slice is already fixed by DetermineWin.
		SendClaimRequest();
		StartCoroutine(DoSpin());
	}
	
	void WrapSoundIndex()
	{
		// Cycles 1, 2, 3 for the sound names used while slices appear.
		soundIndex ++;
		if (soundIndex > 3)
			soundIndex = 1;
	}
	
	IEnumerator SetupPrices()
	{
		yield return new WaitForSeconds(0.5f);
		
		// On reopening, the earlier clones are destroyed while the base slice at index 0 is kept
		// and reused.
		if (prices != null)
		{
			for (int i = 1; i < prices.Count ; i++)
			{
				Destroy(prices[i].gameObject);
			}

			prices.Clear();
		}
		
		CBAudioManager.Instance.PlaySound("booster_5newmoves", 0, 0.5f);
		yield return new WaitForSeconds(0.1f);
		
		Wheel.gameObject.SetActive(true);
		prices = new List<SpinnerPriceContainer>();
		
		prices.Add(PriceContainerBase);
		PriceContainerBase.Init(SpinnerPriceContainer.PriceType.RandomBooster);
		
		CBAudioManager.Instance.PlaySound("ingame_bridge-into-place", 0, 0.5f);
		
		for (int i = 1; i < 8; i++) 
		{		
			GameObject newContainerObject = (GameObject)Instantiate(PriceContainerBase.gameObject, PriceContainerBase.transform.position, Quaternion.identity);
			newContainerObject.transform.SetParent(PriceContainerBase.transform.parent);
			
			SpinnerPriceContainer newContainer = newContainerObject.GetComponent<SpinnerPriceContainer>();
			
			// Clone i sits at 45 * i degrees; slices 0 and 3 are random boosters, 1, 4 and 6
			// random ingredients, 2, 5 and 7 fixed ingredients.
			newContainerObject.transform.localEulerAngles = new Vector3(0, 0, 45 * i);
			newContainerObject.transform.localPosition = PriceContainerBase.transform.localPosition;
			
			if (i == 1 || i == 4 || i == 6) 
			{
				newContainer.Init(SpinnerPriceContainer.PriceType.RandomIngredient);
			}
			else if (i == 2 || i == 5 || i == 7) 
			{
				newContainer.Init(SpinnerPriceContainer.PriceType.NonRandomIngredient);	
			} 
			else 
			{
				newContainer.Init(SpinnerPriceContainer.PriceType.RandomBooster);
			}
			
			CBAudioManager.Instance.PlaySound("ingame_double-rainbow-column_" + soundIndex, 0, 0.5f);
			WrapSoundIndex();
			
			yield return new WaitForSeconds(0.11f);
			
			prices.Add(newContainer);
		}
		
		DetermineNextSlice();
		List<int> multiplierIndices = new List<int>();
		// Marks currentDay - 1 distinct slices as x2, so day 1 gives none and day 3 gives two;
		// distinct draws need that count to be at most the eight slices.
		for (int i = 1; i < currentDay; i++) 
		{
			int random = UnityEngine.Random.Range(0, prices.Count);
			
			while (multiplierIndices.Contains(random))					
				random = UnityEngine.Random.Range(0, prices.Count);
			
			multiplierIndices.Add(random);
		}
		
		foreach (int index in multiplierIndices) 
		{
			prices[index].SetX2();
			
			yield return new WaitForSeconds(0.4f);
		}
		
		DetermineWin();
		
		SpinButtonObject.SetActive(true);
		spinButtonText.text = LocalizationManager.GetString("spin_button_spin");
	}
	
	//Determines win
	void DetermineWin()
	{
		SpinnerPriceContainer.PriceType price = SpinnerPriceContainer.GetWinning();
		
		var l = prices.Where(s => s.Price == price).ToList();
		// A random slice among those of the winning type is chosen.
		selectedWin = l[UnityEngine.Random.Range(0, l.Count)];
	}
	
	//Called after spin succeded. Sends request to claim the Daily Bonus.
	public void SendClaimRequest()
	{		
		var headers = new Hashtable(1) { { "Token", AdventureFrameworkGrandWizard.Instance.AuthToken } };
		
		var request = new HTTP.Request( "POST", AdventureFrameworkGrandWizard.Endpoint + "User/ClaimDailyBonus/", headers) {
			maximumRetryCount = 2
		};
		// Up to two retries; OnClaimSuccess runs with the response.
		request.Send(OnClaimSuccess, 15000);
	}
	
	//Used to keep the spinner button down.
	public bool ShowDailyBonusIcon()
	{
		return !isSpining && hasOpenThisSession;
	}
	
	//Fires on "Done" button or fully won reward.
	public void Close()
	{
		if (claim) { CBAudioManager.Instance.PlaySound("booster_5newmoves", 0, 0.5f); }
		if (!isSpining) { WorldMapUI.Instance.ShowDailyBonusIcon(); }
		
		CBPopupStack.Instance.Pop();
		WorldMediator.Instance.WorldScrollLocked = false;
		GetComponent<Animator>().Play("menu_out");
		
		// The Facebook prompt appears after closing only if the promo was never shown, the network
		// is up, and Facebook is neither enabled nor connected.
		if (!FacebookPromoPopup.HasShown() && Application.internetReachability != NetworkReachability.NotReachable && !Assets.Account.Account.Instance.Facebook.IsEnabled && !Assets.Account.Account.Instance.Facebook.IsConnected)
		{
			showFacebookPromptOnClose = true;
		}
		else
		{
			showFacebookPromptOnClose = false;
		}
	}
	
	//Animation event - called in "menu_out" animation
	public void OnAnimationRemove()
	{		
		// Runs from the menu_out animation; the popup is hidden rather than destroyed, so
		// OpenPopup can show it again.
		if (showFacebookPromptOnClose)
			Instantiate(Resources.Load("popups/ConnectToFacebookCanvas"));
		
		StopAllCoroutines();
		BG.SetActive(false);
		MainPanel.SetActive(false);
	}
}
