/*
 * Animates rain drops that start as children of this object. Awake detaches them into world space,
 * keeps their horizontal offsets and mirrors each at random. Each Update, while the cloud is
 * within the camera's visible circle, the drops fall, and any drop below the destroy height
 * respawns at the spawn height with a new mirror.
 */
using UnityEngine;

public class RainCloud : MonoBehaviour {
	private class RainDrop {
		public Transform transform;
		public float xOffset;
	}
	private RainDrop[] rain;
	public float fallSpeed = -0.2f;
	public float spawnHeight;
	private float localSpawnHeight;
	public float destroyHeight = -1f;
	private float localDestroyHeight = -1f;

	private void Awake() {
		rain = new RainDrop[transform.childCount];
		// Iterating from the last child keeps the lower child indices valid while each drop is
		// detached.
		for (int i = transform.childCount - 1; i >= 0; i--) {
			rain[i] = new RainDrop();
			rain[i].transform = transform.GetChild(i);
			rain[i].transform.parent = null;
			rain[i].xOffset = rain[i].transform.position.x - transform.position.x;
			rain[i].transform.localScale = new Vector3(Random.value > 0.5f ? 1f : -1f, Random.value > 0.5f ? 1f : -1f, 1f);
		}
	}

	private void Start() {
		// The heights are fixed from the cloud's position at Start, so moving the cloud later
		// leaves them in place, while the respawn x still follows the cloud.
		localSpawnHeight = transform.position.y + spawnHeight;
		localDestroyHeight = transform.position.y + destroyHeight;
	}

	private void Update() {
		if (Vector2.SqrMagnitude((Vector2)(CameraControls.cameraPosition - transform.position)) > CameraControls.visibleCircleSqrd) {
			return;
		}
		for (int i = 0; i < rain.Length; i++) {
			rain[i].transform.Translate(fallSpeed * Vector3.up * Time.deltaTime, Space.World);
			if (rain[i].transform.position.y < localDestroyHeight) {
				rain[i].transform.position = new Vector3(transform.position.x + rain[i].xOffset, localSpawnHeight, 0f);
				rain[i].transform.localScale = new Vector3(Random.value > 0.5f ? 1f : -1f, Random.value > 0.5f ? 1f : -1f, 1f);
			}
		}
	}

	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position + Vector3.up * spawnHeight + Vector3.left * 0.5f, transform.position + Vector3.up * spawnHeight + Vector3.right * 0.5f);
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position + Vector3.up * destroyHeight + Vector3.left * 0.5f, transform.position + Vector3.up * destroyHeight + Vector3.right * 0.5f);
	}
}
