// Stand-in for the game's main class, from the game's own code outside this project.
using UnityEngine;

public class GameMain : MonoBehaviour
{
    private void Start()
    {
        Debug.Log("game started: " + GetType().Assembly.GetName().Name);
    }
}
