/*
 * WorkFieldStuff subclass whose Start and Update methods do nothing.
 */
using UnityEngine;

public class FieldMove : WorkFieldStuff
{
  
    void Start()
    {

    }

    void Update()
    {
        
    }

    
}
