using UnityEngine;

/// <summary>
/// The catcher's beat: tick times in milliseconds of the current and the next catch step.
/// </summary>
public class Dots : MonoBehaviour {
	public int currentTickTime;
	public int nextTickTime;
}
