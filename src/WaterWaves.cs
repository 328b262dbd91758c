/*
 * Plays each child wave sprite once, then has finished waves swap home positions in pairs and
 * replay at a random offset after a random delay. Start wraps each child in a Wave, stops its
 * animator, and spreads the distance checks over three frames using a counter shared by all
 * WaterWaves instances. Each frame, waves whose check frame matches have their animator enabled
 * only inside the camera's visible circle. Finished waves are collected, and once two or more are
 * waiting they are repositioned in pairs.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterWaves : MonoBehaviour
{

	public float radius = 0.5f;
	public float maxTimeBetweenLoops = 3f;

	Wave[] waves;

	List<Wave> stoppedWaves = new List<Wave>();
	static int distanceCheckFrameCounter = 0;
	static readonly int distanceCheckFrameCount = 3;

	void Start()
	{
		waves = new Wave[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			waves[i] = new Wave(transform.GetChild(i));
			// The counter is static, so a second instance carries on the count. If it starts at 5,
			// its children get check frames 2, 0, 1 and so on.
			waves [i].distanceCheckFrame = distanceCheckFrameCounter % distanceCheckFrameCount;
			distanceCheckFrameCounter ++;
		}

		stoppedWaves.AddRange(waves);
		RepositionStoppedWaves();
	}


	void Update()
	{
		for (int i = 0; i < waves.Length; i++)
		{
			if (Time.frameCount % distanceCheckFrameCount == waves[i].distanceCheckFrame)
			{
				// Compares squared distances, so visibleCircleSqrd must be a squared radius.
				waves[i].SetActive((Vector2.SqrMagnitude((Vector2)(CameraControls.cameraPosition - waves[i].position)) < CameraControls.visibleCircleSqrd));
			}
			if (waves[i].checkStop && !waves[i].animator.playing)
			{
				stoppedWaves.Add(waves[i]);
				waves[i].checkStop = false;
			}
		}

		// A single stopped wave waits until another one stops, so it always has a partner.
		if(stoppedWaves.Count > 1)
		{
			RepositionStoppedWaves();
		}
	}

	void RepositionStoppedWaves()
	{
		//swap positions of stopped waves in pairs and restart them
		for (int i = stoppedWaves.Count - 1; i > 0; i-=2)
		{
			// The upper bound is exclusive, so rInd is below i. When i is 1, the range is empty
			// and the result is 0.
			int rInd = Random.Range(0, i - 1);
			Vector3 tmpPos = stoppedWaves[i].position;
			stoppedWaves[i].position = stoppedWaves[rInd].position;
			stoppedWaves[rInd].position = tmpPos;

			//restart waves and delay their highlight loop
			stoppedWaves[i].RepositionAndRestart(radius, Random.value * maxTimeBetweenLoops);
			stoppedWaves[rInd].RepositionAndRestart(radius, Random.value * maxTimeBetweenLoops);

			//remove restarted waves
			stoppedWaves.RemoveAt(i);
			// Index i is removed first; since rInd is lower, it still points at the same wave.
			stoppedWaves.RemoveAt(rInd);
		}
	}

	class Wave
    {
		Transform transform;
		public SpriteSwapAnimator animator;
		public bool checkStop;
		public int distanceCheckFrame;

		public bool enabled = true;

		/// <summary>
		/// The home position. The transform is placed within radius of it, and swaps exchange these
		/// values, not the transforms.
		/// </summary>
		public Vector3 position = Vector3.zero;

		public Wave(Transform t)
		{
			transform = t;
			animator = transform.GetComponent<SpriteSwapAnimator>();
			// Plays once and shows an empty sprite when stopped, so a finished wave stays
			// invisible until it restarts.
			animator.emptySpriteOnStop = true;
			animator.loop = false;
			animator.Stop();
			position = transform.position;
		}

		public void SetActive(bool active)
        {
			if(active && !enabled)
            {
				animator.enabled = true;
				enabled = true;
            }
            else if(!active && enabled)
            {
				animator.enabled = false;
				enabled = false;
            }
        }

		public void RepositionAndRestart(float positionRadius, float startDelay)
		{
			transform.position = position + (Vector3)(Random.insideUnitCircle * positionRadius);

			animator.PlayWithDelay(startDelay);
			// Tells Update to collect this wave once its animator stops playing.
			checkStop = true;
		}

	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;

		for(int i = 0; i < transform.childCount; i++)
		{

			// In play mode the gizmos show the stored home positions rather than the offset
			// transforms.
			if(!Application.isPlaying)
				Gizmos.DrawWireSphere(transform.GetChild(i).position, radius);
			else
				Gizmos.DrawWireSphere(waves[i].position, radius);
		}
	}



}
