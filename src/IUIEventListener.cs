/*
 * Receiver of UI events: the UI components send their events ("Click", "Change", "Down", "Up" ...)
 * to the nearest receiver on their object or its parents.
 */
using UnityEngine.EventSystems;

public interface IUIEventListener
{
    void HandleEvent(UIBehaviour sender, string type, UIEventData eventData);
}
