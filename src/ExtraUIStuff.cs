/*
 * Holds three GameObject lists and one Transform set in the inspector, and has no behavior of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtraUIStuff : MonoBehaviour
{
    public List<GameObject> ShutDownList;
    public List<GameObject> ShutDownListDos;
    public List<GameObject> ShutDownListTres;
    public Transform moveObject;
}
