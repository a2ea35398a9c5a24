/*
 * Picks an index with probability proportional to its weight; an empty input gives -1.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomUtils
{
	public static int randomWeightedId( List< float > weights ) 
	{
		if ( weights.Count == 0 ) {
			return -1;
		}

		float totalWeight = 0.0f;
		for (int wi = 0; wi < weights.Count; wi++) {
			totalWeight += weights[ wi ];
		}
		
		// The float Random.Range includes both ends. Example: weights 1 and 3 with needle 2.5
		// leave 1.5 after subtracting 1, which is below 3, so index 1 is chosen. A needle equal to
		// the total falls through to 0.
		float needle = Random.Range( 0, totalWeight );
		
		for (int wi = 0; wi < weights.Count; wi++) {
			if ( needle < weights[ wi ] ) {
				return wi;
			}
			needle -= weights[ wi ];
		}
		return 0;
	}
	
	public static int randomWeightedId( float[] weights ) 
	{
		if ( weights.Length == 0 ) {
			return -1;
		}

		float totalWeight = 0.0f;
		for (int wi = 0; wi < weights.Length; wi++) {
			totalWeight += weights[ wi ];
		}
		
		float needle = Random.Range( 0, totalWeight );
		
		for (int wi = 0; wi < weights.Length; wi++) {
			if ( needle < weights[ wi ] ) {
				return wi;
			}
			needle -= weights[ wi ];
		}
		return 0;
	}
	
	public static float randomWeightedDict( Dictionary< float, float > data  ) 
	{
		// Keys and their weights are gathered in one pass, so the drawn index lines up with its
		// key.
		var weights = new List<float>();
		var variants = new List<float>();
		foreach ( float v in data.Keys ) {
			variants.Add( v );
			weights.Add( data[ v ] );
		}
		
		int wID = randomWeightedId( weights );
		return  variants[ wID ];
	}
	
}
