/*
 * Controls which character the avatar panel displays. Awake shows Ellie. ShowBoss hides Ellie and
 * spawns the CandyKing prefab from Resources under the panel. ShowMarshall and HideMarshall toggle
 * the Marshall object, and ShowMarshall stores the requested state before Marshall.Show runs.
 */
using UnityEngine;

public class AvatarPanel : MonoBehaviour
{
    public Transform Ellie;
    public GameObject Boss;

    public GameObject Marshall;
    public GameObject MarshallWayPoints;
    public Animator EllieAnimator;

    public MarshallStates MarshallState
    {
        get;
        set;
    }

    void Awake()
    {
        Ellie.gameObject.SetActive(true);
    }

    public void ShowBoss()
    {
        Ellie.gameObject.SetActive(false);
        GameObject boss = (GameObject)Resources.Load("characters/CandyKing");       

        Boss = (GameObject)Instantiate(boss);
        // Parenting to the panel makes the local scale set below apply relative to it.
        Boss.transform.SetParent(transform);

        Boss.transform.localScale = new Vector3(12.6014f, 12.6014f, 12.6014f);            
    }

    public void ShowMarshall(MarshallStates marshallState)
    {
        MarshallState = marshallState;
        
        Marshall.SetActive(true);
        Marshall.GetComponent<Marshall>().Show();

    }

    public void HideMarshall()
    {
        Marshall.SetActive(false);
    }
}
