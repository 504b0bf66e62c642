/*
 * Returns the world position of the top or bottom anchor, or Vector3.zero when that anchor is
 * unassigned or the value is outside the enum.
 */
using UnityEngine;

public class UILocator: MonoBehaviour
{

	[SerializeField] private Transform top; 
	[SerializeField] private Transform bottom;
	
	public enum Locator { Bottom, Top }

	public Vector3 GetPosition(Locator locator)
	{
		switch (locator)
		{
			case Locator.Bottom when bottom:
				return bottom.position;
			case Locator.Top when top:
				return top.position;
			default:
				return Vector3.zero;
		}
	}
}
