using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This script is required for the selected object 
/// in the hierarchy to be null on mouse up.
/// </summary>
public class SelectNullOnMouseUp : MonoBehaviour
{

    void Update()
    {
        if (UnityEngine.InputSystem.Mouse.current != null)
        { // just in case we're playing the game with another type of control

            // Clears UI selection on left release, so a clicked slot does not stay highlighted.
            if (EventSystem.current.currentSelectedGameObject != null && UnityEngine.InputSystem.Mouse.current.leftButton.wasReleasedThisFrame)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

    }

}
