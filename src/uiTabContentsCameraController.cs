/*
 * Declares a private tk2dCustomCamera field and an empty constructor, with no methods.
 */
using UnityEngine;

public class UITabContentsCameraController : MonoBehaviour
{

    private tk2dCustomCamera tk2dCamera;

    public UITabContentsCameraController(){
    }

}
