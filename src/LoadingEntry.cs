using UnityEngine;

public class LoadingEntry : EntryModule
{
    public Animation animation;

	void Start()
    {
        //Set animation times from the sibling index, so in perfect sync :)
        animation["Loading"].time = transform.GetSiblingIndex() * -0.5f;
	}
}
