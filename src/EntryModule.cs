using UnityEngine;

//==============   
//Entry Module: An archetype class for usage with the EntriesModule.cs yet to be used
//==============

public class EntryModule : MonoBehaviour
{

}
