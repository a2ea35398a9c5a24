/*
 * Returns one argument picked uniformly; the int Random.Range excludes its upper bound.
 */
using UnityEngine;

public class StringUtils
{
	public static string randomString( params string[] args ) {
		return args[ Random.Range( 0, args.Length ) ];
	}
}
