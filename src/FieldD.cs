/*
 * FieldMain subtype with no members of its own.
 */
using UnityEngine;

public class FieldD : FieldMain
{
    
}
