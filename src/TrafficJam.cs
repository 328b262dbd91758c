/*
 * Moves child vehicles one at a time in the direction from the red point to the green point. Start
 * wraps each child transform in a JamVehicle that holds its combined sprite bounds. Only the
 * vehicle at index drivableVehicle may start; once it does, the index moves on and wraps around.
 * Each drive is a coroutine that translates the vehicle every frame by the drive curve. When the
 * vehicle's left edge ends up past the green point's x, it is shifted back by the whole
 * red-to-green vector and driven again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniatureTools;



public class TrafficJam: MonoBehaviour
{

	public Vector2 redPointInWorldSpace, greenPointInWorldSpace;
	public int drivableVehicle;

	private Vector3 redToGreen, dirRedToGreen;
	private List<JamVehicle> vehicles = new List<JamVehicle>();

	private Vector3[] offsetToLine;
	public AnimationCurve driveCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	public float speed = 1f;

	bool allowDriving = true;


	void Start()
	{
		// The Vector2 difference is cast to Vector3 with z set to 0, so all movement stays in the
		// x-y plane.
		redToGreen = (Vector3)(greenPointInWorldSpace - redPointInWorldSpace);
		dirRedToGreen = redToGreen.normalized;

		//add children
		for(int i= 0; i < transform.childCount; i++)
		{
			vehicles.Add(new JamVehicle(transform.GetChild(i)));
		}
	}

	public void SetAllowDriving(bool allow)
	{
		allowDriving = allow;
	}

	public void DriveNextVehicle()
	{
		// drivableVehicle must be a valid index, so this throws when there are no children.
		DriveJamVehicle(vehicles[drivableVehicle]);
	}

	public void DriveVehicle(Transform vehicle)
	{
		JamVehicle v =  null;
		for(int i = 0; i < vehicles.Count; i++)
		{
			if(vehicles[i].transform == vehicle)
			{
				v = vehicles[i];
				break;
			}
		}

		if(v != null)
			DriveJamVehicle(v);
	}



	void DriveJamVehicle(JamVehicle v)
	{
		if(!allowDriving)
			return;

		// Requests for any other vehicle are ignored, so vehicles leave in child order. With three
		// vehicles, driving index 2 wraps the index back to 0.
		if(vehicles.IndexOf(v) == drivableVehicle)
		{
			drivableVehicle ++;
			if(drivableVehicle >= vehicles.Count)
				drivableVehicle = 0;

			StartCoroutine(DoDriveVehicle(v));
		}
	}

	IEnumerator DoDriveVehicle(JamVehicle vehicle)
	{
		//drive from red to green
		//move to green

		vehicle.transform.Translate(driveCurve.Evaluate(0) * dirRedToGreen * speed * Time.deltaTime);
		yield return new WaitForEndOfFrame();
		float t = 0;
		// Runs until t passes the time of the last key. Each frame moves curve value × speed ×
		// deltaTime, so the default ease-in-out curve covers about half of speed in units.
		while(t < driveCurve[driveCurve.length - 1].time)
		{
			t += Time.deltaTime;
			vehicle.transform.Translate(driveCurve.Evaluate(t) * dirRedToGreen * speed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}

		//check if inside green
		//move by red to green if not
		if(vehicle.transform.position.x - vehicle.bounds.extents.x > greenPointInWorldSpace.x)
		{
			// Translate with no Space argument works in the vehicle's local axes, like the moves
			// above.
			vehicle.transform.Translate(- redToGreen);
			StartCoroutine(DoDriveVehicle(vehicle));
		}
	}

	public class JamVehicle
	{
		public Transform transform;
		public Bounds bounds;

		public JamVehicle(Transform t)
		{
			transform = t;

			SpriteRenderer[] srs = transform.GetComponentsInChildren<SpriteRenderer>();
			// Each child needs at least one SpriteRenderer in its hierarchy, or srs[0] throws.
			bounds = srs[0].sprite.bounds;
			for(int i = 0; i < srs.Length; i++)
			{
				bounds.Encapsulate(srs[i].sprite.bounds);
			}
		}
	}

}
