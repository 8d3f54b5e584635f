/*
 * Holds a unit number and z position, both set by its constructor.
 */
using UnityEngine;

public struct ExampleInfo {
	public int	unitNum;
	public float	unitPosZ;
	
	public ExampleInfo(int num, float posZ) {
		unitNum		= num;
		unitPosZ	= posZ;
	}
}
