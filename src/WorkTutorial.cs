using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// Steps camera stages with E and Q between MinStages and MaxStages. Actives, CameraStages and
/// TextStages are indexed by stage and need more than MaxStages entries.
/// </summary>
public class WorkTutorial : MonoBehaviour
{
    //Main Primary Stuff
    public List<bool> Actives;
    public List<GameObject> CameraStages;
    public List<GameObject> StagesObjects;
    public List<string> TextStages;
    public TextMeshProUGUI text;
    int Stage;
    public int MaxStages;
    public int MinStages;
    public Camera cam;
    public GameObject Tractor;
    public GameObject Combine;
    public GameObject Menu;
    bool MenuActive;

    void Start()
    {
        // No stage is applied until the first E or Q press, so the camera and text keep their
        // scene values until then.
        Stage = 0;
        MenuActive = false;

    }
    void Update()
    {
        SwitchStages();
        // Visibility is reapplied every frame from MenuActive, which overrides any other toggle of
        // Menu.
        Menu.SetActive(MenuActive);
    }
    //Switch Stages for when switching the camera position in the tutorial area
    private void SwitchStages()
    {
        // GetKeyUp fires once per release, so each press moves exactly one stage.
        if(Input.GetKeyUp(KeyCode.E) && Stage < MaxStages)
        {
            Stage += 1;
            SwitchFast(Stage);
        }
        if(Input.GetKeyUp(KeyCode.Q) && Stage > MinStages)
        {
            Stage -= 1;
            SwitchFast(Stage);
        } 
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MenuActive = !MenuActive;
        }
    }
    //Marks the stage as active, shows its text and moves the camera to it
    private void SwitchFast(int stage)
    {
        ResetAllActives(stage);
        WorkText(stage);
        WorkTutorialStuff(stage);
    }
    //Moves the camera to the position and rotation of the stage
    private void WorkTutorialStuff(int stage)
    {
        #region Choose Features And Move Around
        Actives[stage] = true;
        cam.transform.position = CameraStages[stage].transform.position;
        cam.transform.rotation = CameraStages[stage].transform.rotation;
        #endregion
    }
    //Turns off every stage flag, then turns on the one for the current stage
    private void ResetAllActives(int stage)
    {
        for (int i = 0; i < Actives.Count; i++)
        {
            Actives[i] = false;
        }
        Actives[stage] = true;
    }
    //Text Stage, shows the text set up for the current stage
    private void WorkText(int stage)
    {
        text.text = TextStages[stage];
    }
    public void GoHome()
    {
        // Loads build index 0.
        SceneManager.LoadScene(0);
    }
}
