/*
 * A button that, on release, asks the drawer controller to check the slots, but only while the
 * controller accepts input.
 */
using UnityEngine;

public class DrawerTry : MonoBehaviour 
{
    public DrawerController Controller;

    void OnInputUp()
    {
        if (Controller.InputActive())
        {
            Controller.Test();
        }
    }
}
