/*
 * Empty MonoBehaviour whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class SceneActiveController : MonoBehaviour {

    public SceneActiveController()
    {

    }

    void Start()
    {
    }

    void Update()
    {

    }
}
