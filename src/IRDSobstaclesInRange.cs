/*
 * One opponent in range of an AI car: its index and script, how far ahead it is (distanceWeight),
 * its sideways offset (sideWeight) and whether there is room to pass it on either side. A struct,
 * since IRDSCarControllerAI copies it out of its list, changes it and writes it back.
 */
public struct IRDSobstaclesInRange {
	public int obstacleIndex;
	public IRDSCarControllerAI car;
	public float distanceWeight;
	public float sideWeight;
	public bool freeSpaceOnLeft;
	public bool freeSpaceOnRight;
}
