using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Carries its own object, and once the Main scene is active the first Canvas found, across scene
/// loads.
/// </summary>
public class WorkCanvas : MonoBehaviour
{
    bool GetCanvas;
    // Start is called before the first frame update
    void Start()
    {
        GetCanvas = true;
        DontDestroyOnLoad(this.gameObject); //Canvas
    }

    // Update is called once per frame
    void Update()
    {
        if (SceneManager.GetActiveScene().name == "Main" && GetCanvas == true)
        {
            // Done only once, guarded by GetCanvas, so the first Canvas found in Main is the one
            // that persists.
            DontDestroyOnLoad(FindAnyObjectByType<Canvas>());
            GetCanvas = false;
        }
    }

}
