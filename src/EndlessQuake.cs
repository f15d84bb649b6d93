/*
 * Shakes the screen when a region trigger enters this collider, at most once per reset interval of
 * the linked EndlessQuakeReset, and not while the player's endless task sits at stage 110.
 */
using UnityEngine;

public class EndlessQuake : MonoBehaviour
{

    public EndlessQuakeReset resetScript;

    Task entombedTask;

    readonly string taskID = "endless";
    readonly int stageID = 110;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RegionTrigger") == true)
        {
            TriggerEarthquake();
        }
    }

    private void TriggerEarthquake()
    {
        // The readiness check comes first and uses up the slot even when the stage test below
        // holds back the shake.
        if (resetScript.CheckEarthquakeReady() == true)
        {
            if (MonoSingleton<DelusionTasks>.instance.GetPlayerTask(taskID) != null)
            {
                entombedTask = MonoSingleton<DelusionTasks>.instance.GetPlayerTask(taskID);

                if (entombedTask.activeStage.stageID != stageID)
                {
                    MonoSingleton<DelusionPlayerActions>.Instance.EarthquakeScreenShake();
                }
            }
            else
            {
                //AUTOMATICALLY TRIGGER QUAKE IF TASK INSTANCE NULL
                MonoSingleton<DelusionPlayerActions>.Instance.EarthquakeScreenShake();
            }            
        }
    }


}
