using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.core.text;

// Basic loading and values validation class for missions on class and gui level.
public class TestObjective : BaseObjectiveMissionBehaviour
{
	// base functions
	public TestObjective()
	{

	}

	/// <summary>
	/// Waits for a manual pass, then opens the exit door with no options.
	/// </summary>
	public override IEnumerator OnDoObjectives()
	{
		Debug.Log("MissionMain");

		// wait to pass level
		do
		{
			yield return new WaitForFixedUpdate();
			// press right mouse to pass level
			if (Input.GetMouseButton(1))
			{
				break;
			}
		}
		while (true);




		// open the exit door
		StartCoroutine(OpenExitDoor(null));

		yield break;
	}

}
