/*
 * Declares property attributes that only carry inspector settings. HideWhenFalse and HideWhenTrue
 * store the name of a boolean field as a string, MinMax stores a float range, InspectorButton may
 * only be placed on methods, and ReadOnly carries no data.
 */
using UnityEngine;

public class HideWhenFalse : PropertyAttribute
{
	public readonly string hideBoolean;

	public HideWhenFalse(string booleanName)
	{
		this.hideBoolean = booleanName;
	}
}



public class HideWhenTrue : PropertyAttribute
{
	public readonly string hideBoolean;

	public HideWhenTrue(string booleanName)
	{
		this.hideBoolean = booleanName;
	}
}


[System.AttributeUsage(System.AttributeTargets.Method)]
public class InspectorButton : PropertyAttribute
{
		
}

public class MinMax : PropertyAttribute
{
	public readonly float min, max;

	public MinMax(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
}

public class ReadOnly : PropertyAttribute
{
	public ReadOnly()
	{
		
	}
}
