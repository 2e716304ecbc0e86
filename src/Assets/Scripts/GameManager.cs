/*
 * Loads the listed scenes additively on start and adds three life points. Each frame it then tries
 * to move the object named player to the object named by EntryPoint, until this succeeds once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{

    public string[] LoadScenes;
    public string EntryPoint;

    bool setPlayer = false;

    // Use this for initialization
    void Start()
    {
        setPlayer = false;
        foreach (string sname in LoadScenes)
        {
            SceneManager.LoadScene(sname, LoadSceneMode.Additive);
        }
        GameSystem.Instance.lifeBar.Increase(1);
        GameSystem.Instance.lifeBar.Increase(1);
        GameSystem.Instance.lifeBar.Increase(1);
    }

    // Update is called once per frame
    void Update()
    {
        // Objects from additively loaded scenes are not present right away, so the lookup repeats
        // every frame; an empty EntryPoint leaves the player where it is.
        if (!setPlayer)
        {
            GameObject player = GameObject.Find("player");
            if (player != null && EntryPoint.Length > 0)
            {
                GameObject start = GameObject.Find(EntryPoint);
                if (start != null)
                {
                    Debug.Log("set player to:" + start.transform.position);
                    player.transform.localPosition = start.transform.position;
                    setPlayer = true;
                }
            }
        }
    }
}
