/*
 * Holds a reference to a tutorial button object in the world scene.
 */
using Assets.Account;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialOnWorld : MonoBehaviour
{
    public GameObject TutorialButton;
}
