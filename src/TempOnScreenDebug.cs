/*
 * Points every canvas at the main camera through CanvasHelper when the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TempOnScreenDebug : MonoBehaviour
{
	public Text debugText;

	void Start()
	{
		CanvasHelper.SetAllCanvasCamera(Camera.main);

	}

	public void UpdateLog()
	{
	}
}
