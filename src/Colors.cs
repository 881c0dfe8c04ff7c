/*
 * Hands out colors from one shared palette through a cursor that every call moves; InitColors must
 * run first and puts the cursor at a random index.
 */
using System;
using UnityEngine;

public static class Colors {
	
	public static Color[] EntityColors = null;
	static int lastIndex;
	
	public static void InitColors(Color[] colors){
		EntityColors = colors;
		lastIndex = UnityEngine.Random.Range(0, EntityColors.Length);
	}
	
	public static Color GetNext(){
		lastIndex = (lastIndex + 1) % EntityColors.Length;
		return EntityColors[lastIndex];
	}
	
	/// <summary>
	/// With notSameTwice the step is 1 to Length-1, so with four colors at index 2 the result is 3,
	/// 0 or 1, never 2.
	/// </summary>
	public static Color GetRandom(bool notSameTwice){
		if(notSameTwice){
			lastIndex = 
				(lastIndex + 
					UnityEngine.Random.Range(1, EntityColors.Length)) %
						EntityColors.Length;
		}else{
			lastIndex = UnityEngine.Random.Range(0, EntityColors.Length);
		}
		return EntityColors[lastIndex];
	}

	public static Color GetSteppedRandom(int minStep, int maxStep){
		lastIndex = (lastIndex + UnityEngine.Random.Range(minStep, maxStep)) % 
				EntityColors.Length;
		return EntityColors[lastIndex];
	}
}
