using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Turns gravity on one second after the given build-index scene becomes active and off in other
/// scenes.
/// </summary>
public class StopGravity : MonoBehaviour
{
    public int Scene;
    float timer;
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {

        // Compares with the scene at build index Scene; any other active scene resets the delay.
        if (SceneManager.GetActiveScene() == SceneManager.GetSceneByBuildIndex(Scene))
        {
            timer += Time.deltaTime;
            if (timer >= 1)
            {
                gameObject.GetComponent<Rigidbody>().useGravity = true;
            }
        }
        else
        {
            gameObject.GetComponent<Rigidbody>().useGravity = false;
            timer = 0;
        }
    }
}
