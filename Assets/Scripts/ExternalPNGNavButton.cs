/*
 * Forwards a press to the linked controller as PreviousPage or NextPage according to m_navType,
 * and the controller loads the new image in its next Update.
 */
using UnityEngine;

public class ExternalPNGNavButton : MonoBehaviour
{
    public NavType m_navType;
    
    [SerializeField] private ExternalPNGController m_controller;
    
    public enum NavType
    {
        Back,
        Next,
    }
    
    private void OnInputDown (Vector2 position) 
    {
        if (m_navType == NavType.Back)
        {
            m_controller.PreviousPage();
        }
        else if (m_navType == NavType.Next)
        {
            m_controller.NextPage();
        }
    }
}
