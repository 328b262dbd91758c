/*
 * Adds frame time to a timer and, once it passes TimeToShow seconds (3 by default), loads the
 * JungleTutorial scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AntiAddictionStatementImplementation : MonoBehaviour {

    public float TimeToShow = 3;
    private float timer;

    // Update is called once per frame
    void Update () {
        timer += Time.deltaTime;
        if(timer > TimeToShow)
        {
            SceneManager.LoadScene("JungleTutorial");
        }
	}
}
