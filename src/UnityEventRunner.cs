/*
 * Invokes the serialized UnityEvent whenever ExecuteUnityEvent is called.
 */
using UnityEngine;

public class UnityEventRunner : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent unityEvent;

    public void ExecuteUnityEvent()
    {
        unityEvent.Invoke();
    }
}
