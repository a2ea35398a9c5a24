/*
 * Records the last pickup passed to OnPickup, using it first when usePickups is true, and keeps
 * pickedUp and pickupName until reset clears them.
 */
using UnityEngine;
using pumpkin.events;


public class TutorialPickupListener : MonoBehaviour
{
    public bool pickedUp;
    public string pickupName = string.Empty;
    public bool usePickups = true;

    public TutorialPickupListener()
    {
    }

    public void reset()
    {
        pickupName = string.Empty;
        pickedUp = false;
    }

    void OnPickup(PickupBehaviour pickup)
    {
        if (usePickups)
            pickup.use(true);

        pickedUp = true;
        pickupName = pickup.name;
    }
}
