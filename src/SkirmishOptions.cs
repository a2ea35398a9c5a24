using UnityEngine;

/// <summary>
/// Round settings for skirmish mode.
/// </summary>
public class SkirmishOptions  {
	
	
	//START OF DEFAULT VALUES
	
		public float levelCompleteTime = 0.0f;
		
		//-----------------
		//Target zombie count Waves
		public int roundId = 0; //the current round we are on
		public int lastObjectiveTargetCount = 0; //we want to trigger when the objective target count < this value
		
		/// <summary>
		/// The targets grow 5% per round.
		/// </summary>
		public float targetZombiesPerRoundMultiplier = 1.05f;
		public int targetZombiesPerRound = 10;
		
		public bool enabled = true;
		public bool enabledPortals = true;
		
		//-----------------
		//Target civilian count Waves
		public float targetCivPerRoundMultiplier = 1.05f;
		
		//-----------------
		//Mines
		public int minesStartRoundId = 3; //the round that mines will begin to drop from zombie deaths
		/// <summary>
		/// Chance in 100 for a mine to be picked over a civilian.
		/// </summary>
		public int mineToCivRandChance = 20;
		public int mineDropsPerRound = 2;
	
}
