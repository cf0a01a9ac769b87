using System.Threading.Tasks;
using UnityEngine;

//==============   
//Networked Module: An archetype for module class for usage with the server handler
//==============

public class NetworkedModule : MonoBehaviour
{
    [HideInInspector]
    public float lastUpdateTime;

    public bool NeedsUpdate()
    {
        // lastUpdateTime is the next time an update is allowed, not the last time one ran.
        if (Time.unscaledTime >= lastUpdateTime) return true;
        return false;
    }

    public virtual async Task ProcessNetwork()
    {
        if (!NeedsUpdate()) return;

        // Waits for the launcher config before any module goes to the network.
        while (!LauncherManager.instance.loadedConfig)
        {
            await Task.Delay(1);
        }

        // Modules refresh at most every 400 seconds of unscaled time.
        lastUpdateTime = Time.unscaledTime + 400;
    }
}
