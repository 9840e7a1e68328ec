/*
 * Builds the in-game collection targets. Each SetupTargets overload copies childTarget once per
 * entry, puts the copy into the next container from TargetContainers and stores its UITarget in
 * Targets. TargetContainerSetUp scales and positions the containers for one- and two-target
 * layouts. UpdateTarget passes a collected colour or special object to the first matching target.
 * An empty CollectObjectInfo list sets dontShow, which keeps later Show calls hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITargets : MonoBehaviour
{
    public GameObject childTarget;
    [SerializeField]
    public List<Transform> TargetContainers;
    public List<UITarget> Targets = new List<UITarget>();
    /// <summary>
    /// Set only by an empty CollectObjectInfo list; once it is true, Show deactivates the panel.
    /// </summary>
    bool dontShow;

    public void Show()
    {
        if(!dontShow)
        {
            gameObject.SetActive(true);
            // childTarget is the template that gets copied, so the template itself stays hidden.
            childTarget.SetActive(false);
        }
        else
            gameObject.SetActive(false);
    }

    public void SetupTargets(List<CollectObjectInfo> collectList)
    {
        if (collectList.Count == 0)
        {
            dontShow = true;
            return;
        }
        // Every container starts hidden; only those that receive a target are turned back on in
        // TargetContainerSetUp.
        foreach (var targetObj in TargetContainers)
        {
            targetObj.gameObject.SetActive(false);
        }
        var colorIndex = 0;
        foreach (var collectObjectInfo in collectList)
        {
            var targetObj = (GameObject) Instantiate(childTarget);
            targetObj.SetActive(true); 
            // colorIndex indexes TargetContainers directly, so the list must not be longer than
            // the number of containers.
            TargetContainerSetUp(colorIndex, collectList.Count);
            var rect = targetObj.transform as RectTransform;
            // Passing false keeps the copy's local layout instead of its world position.
            rect.SetParent(TargetContainers[colorIndex], false);
            var targetScript = targetObj.GetComponent<UITarget>();
            if(collectObjectInfo.IsColor)
                targetScript.AddTarget(collectObjectInfo.Color, collectObjectInfo.ToCollect);
            else
            {
                targetScript.AddTarget(collectObjectInfo.SpecialObjectType, collectObjectInfo.ToCollect);
            }
            Targets.Add(targetScript);
            colorIndex++;
        }
    }

    /// <summary>
    /// Each spawn's chance value is passed as the target amount; an empty list leaves dontShow as
    /// it is.
    /// </summary>
    public void SetupTargets(List<M3ObjectSpawn> collectList)
    {
        foreach (var targetObj in TargetContainers)
        {
            targetObj.gameObject.SetActive(false);
        }

        var colorIndex = 0;
        foreach (var objective in collectList)
        {
            var targetObj = (GameObject)Instantiate(childTarget);
            targetObj.SetActive(true);
            TargetContainerSetUp(colorIndex, collectList.Count);
            var rect = targetObj.transform as RectTransform;
            rect.SetParent(TargetContainers[colorIndex], false);
            var targetScript = targetObj.GetComponent<UITarget>();
            targetScript.AddTarget(objective.color, objective.chance);
            Targets.Add(targetScript);
            colorIndex++;
        }
    }

    void TargetContainerSetUp(int targetNumber, int switchNumber)
    {
        
        TargetContainers[targetNumber].gameObject.SetActive(true);
        // One target is scaled to 1.4 near (-5, -100). Two targets are scaled to 1.2 at x -100 and
        // 75. Three or more keep their editor scale and position.
        switch(switchNumber)
        {
            case 1 :
                TargetContainers[targetNumber].transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
                var rect = TargetContainers[targetNumber].transform as RectTransform;
                rect.anchoredPosition = new Vector2(-5, -100);
                break;
            case 2 :
                if (targetNumber == 0)
                {
                    TargetContainers[targetNumber].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    var rect3 = TargetContainers[targetNumber].transform as RectTransform;
                    rect3.anchoredPosition = new Vector2(-100, -100);    
                }
                if (targetNumber == 1)
                {
                    TargetContainers[targetNumber].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    var rect2 = TargetContainers[targetNumber].transform as RectTransform;
                    rect2.anchoredPosition = new Vector2(75, -100);
                }
                break;
            default :
                break;
        }
    }

    public void UpdateTarget(M3Color color)
    {
        foreach (var target in Targets)
        {
            if (target.targetColor == color)
            {
                target.UpdateNumLeft();
                return;
            }
        }
    }

    public void UpdateTarget(SpecialObjectType type)
    {
        foreach (var target in Targets)
        {
            // Needs IsSpecialObject as well as a matching type; only the first match is updated.
            if (target.IsSpecialObject && target.SpecialObjectType == type)
            {
                target.UpdateNumLeft();
                return;
            }
        }
    }

    public void HideObject()
    {
        gameObject.SetActive(false);
    }
}
