/*
 * Asset wrapping one serialized reference to any Unity object.
 */
using UnityEngine;

public class tk2dResource : ScriptableObject
{
    public Object objectReference;
}
