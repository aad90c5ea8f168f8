/*
 * Caches the Select component on the same object at Start; Update is empty.
 */
using UnityEngine;

public class WorkPlacing : MonoBehaviour
{
    private Select select;
    void Start()
    {
        GetReferences();
    }
    void Update()
    {

    }
    void GetReferences()
    {
        select = GetComponent<Select>();
    }
}
