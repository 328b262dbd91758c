/*
 * Base component whose Attach hook does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class Attachable : ValueBehaviour
{
	public virtual void Attach( Transform obj )
	{

	}
}
