/*
 * Saves a screenshot when Ctrl or Command plus Alt plus S is pressed, and names it after the app
 * version, the active scene and the local time.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;

public class ScreenshotHelper : MonoBehaviour 
{
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.LeftControl))
		{
			if(Input.GetKey(KeyCode.LeftAlt))
			{
				if(Input.GetKeyDown(KeyCode.S))
				{
					MakeAndStoreScreenshot();
				}
			}
		}

	}

	public void MakeAndStoreScreenshot()
	{
		string folderPath = Application.persistentDataPath + "/Screenshots/";
		if(!Directory.Exists(folderPath))
		{
			Directory.CreateDirectory(folderPath);
		}	

		// The time part is the date, a literal -at-, then 24-hour hours.minutes.seconds.
		string fileName = "HiddenFolks-v" + Application.version + "-" 
			              + SceneManager.GetActiveScene().name + "-" 
						  + System.DateTime.Now.ToString("yyyy-MM-dd'-at-'HH.mm.ss") + ".png";

		string filePath = folderPath + fileName;
		// On mobile only the file name is passed, which leaves the target folder to ScreenCapture.
		if(Application.isMobilePlatform)
		{
			filePath = fileName;
		}

		Debug.Log("Saving screenshot to: " + filePath);
		ScreenCapture.CaptureScreenshot(filePath, 1);
	}
}
