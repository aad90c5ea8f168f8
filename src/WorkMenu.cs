/*
 * Handles the title menu, the Escape pause menu and a sensitivity slider. Build index 0 is the
 * title scene, where pausing is not offered. Escape frees the cursor and sets timeScale to 0; a
 * second Escape restores the cursor through GUIThings.WorkMouseStartStuff and resets the menu
 * panels. The state field tracks whether an options panel is shown, in both the title and pause
 * menus.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorkMenu : MonoBehaviour
{
    public GameObject MainMenu;
    public GameObject OptionsMenu;
    GUIThings gui;
    public GameObject Menu;
    public GameObject OptionsOptionsMenu;
    public GameObject StopStopMenu;
    bool StopMenu;
    public Slider sensSlider;
    bool state;
    bool cachedMoveSceneActive;

   void Start()
    {
        GetReferences();
        if(SceneManager.GetActiveScene() != SceneManager.GetSceneByBuildIndex(0))
        {
            sensSlider.value = CamLook.sensX;
            // The second assignment overwrites the first, so the slider starts at sensY.
            sensSlider.value = CamLook.sensY;
        }
    }
    void Update()
    {
       WorkStartSens();
        if(SceneManager.GetActiveScene() != SceneManager.GetSceneByBuildIndex(0))
        {
            WorkAfterStart();
        }
        
    }

    private void WorkAfterStart()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && StopMenu == false)
        {
            // Saved before Escape clears MoveSceneActive, and given back on resume.
            cachedMoveSceneActive = gui.MoveSceneActive;
            gui.MoveSceneActive = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Menu.SetActive(true);
            StopMenu = true;
            Time.timeScale = 0;
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && StopMenu == true)
        {
            gui.WorkMouseStartStuff();
            gui.MoveSceneActive = cachedMoveSceneActive;
            Menu.SetActive(false);
            StopMenu = false;
            Time.timeScale = 1;
            OptionsOptionsMenu.SetActive(false);
            StopStopMenu.SetActive(true);
            state = false;
        }
    }

    /// <summary>
    /// Called by GUIThings.SetStuffFalse before a scene change; it does not restore the cursor or
    /// MoveSceneActive.
    /// </summary>
    public void ResetStuff()
    {
        Menu.SetActive(false);
        StopMenu = false;
        Time.timeScale = 1;
        OptionsOptionsMenu.SetActive(false);
        StopStopMenu.SetActive(true);
        state = false;
    }
    /// <summary>
    /// Runs every frame in every scene, so both CamLook axes always equal the slider value.
    /// </summary>
    private void WorkStartSens()
    {
        CamLook.sensX = sensSlider.value;
        CamLook.sensY = sensSlider.value;
    }
    public void StartGame()
    {
        SceneManager.LoadScene(1);
    }
    /// <summary>
    /// Toggles the title panels when not paused and the pause panels when paused.
    /// </summary>
    public void Options()
    {
        if (StopMenu == false)
        {
            state = !state;
            MainMenu.SetActive(!state);
            OptionsMenu.SetActive(state);
        }
        else
        {
            state = !state;
            StopStopMenu.SetActive(!state);
            OptionsOptionsMenu.SetActive(state);
        }
 

    }
    public void Exit()
    {
        Application.Quit();
    }

    private void GetReferences()
    {
        gui = GetComponent<GUIThings>();
    }
}
