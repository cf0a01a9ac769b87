/*
 * Plays the hover clip on pointer enter and the click clip on pointer down, through the
 * AudioManager singleton.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonAudio : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler
{
    public AudioClip hoverSound;
    public AudioClip clickSound;

    public void OnPointerDown(PointerEventData eventData)
    {
        AudioManager.instance.PlayClip(clickSound);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioManager.instance.PlayClip(hoverSound);
    }
}
