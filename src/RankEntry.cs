/*
 * Shows one rank's icon and, when the pointer enters, asks the ad module to display that rank.
 * Update copies hovering to the animator and the rank's sprite to the icon every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RankEntry : EntryModule, IPointerEnterHandler, IPointerExitHandler
{
    public Image icon;
    public PatronAdModule adModule;

    public Ranks.Entry rank;
    public Animator animator;
    public bool hovering;
    public void OnPointerEnter(PointerEventData eventData)
    {
        adModule.Display(rank.RankIndex);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        
    }

    void Start()
    {

    }

    void Update()
    {
        animator.SetBool("hovering", hovering);
        icon.sprite = rank.sprite;
    }
}
