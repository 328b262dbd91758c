/*
 * Gates startup on a TapTap license check. Awake hides the prompt button and starts a coroutine
 * that polls the Android plugin each frame until its check is ready, then reads the result. A
 * valid license loads the first scene, and any other result shows the overlay with a message and
 * button caption for that case.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Collections;

public class TapTapImplementation : MonoBehaviour {

	public Canvas TapTapOverlay;
	public Button TapTapButton;
	public Text TapTapLabel;

	public Text DebugText;
	bool startedTapTapCheck = false;
	/// <summary>
	/// These values must match the integers the plugin returns, because the result is cast straight
	/// to this enum.
	/// </summary>
	enum LicenseResult {
		LicenseOk = 0,
		TapTapNotInstalled = 1,
		LicenseNo = 2,
		LicenseServiceUnavailable = 3
	};

	LicenseResult tapTapLicenseResult;

	void Awake()
	{
		if(startedTapTapCheck == false) 
		{

			TapTapButton.gameObject.SetActive(false);
			TapTapLabel.text = "";

			DebugText.text = "Starting TapTap license check";
			StartCoroutine(DoTapTapCheck());

			startedTapTapCheck = true;
		}
		else
		{
			if(TapTapOverlay != null)
			{
				Destroy(TapTapOverlay.gameObject);
			}
		}
		TapTapButton.onClick.AddListener(()=>{TapTapButtonAction();});
	}

	void ProcessTapTapResult()
	{
		DebugText.text = "TapTap license result: " + tapTapLicenseResult;

		if(tapTapLicenseResult == LicenseResult.LicenseOk)
		{
			// Continue with the game
			SceneManager.LoadScene("JungleTutorial");
		}
		else
		{
			TapTapOverlay.gameObject.SetActive(true);
			TapTapButton.gameObject.SetActive(true);

			Text text;
			// The first Text found on the button or its children holds the caption that each
			// branch replaces.
			text = TapTapButton.gameObject.GetComponentInChildren<Text>();
			
			// A result outside the four enum values matches no branch, which leaves the overlay
			// shown with an empty label.
			if(tapTapLicenseResult == LicenseResult.TapTapNotInstalled)
			{
				TapTapLabel.text = "本游戏需要最新版TapTap服务支持， 请下载最新版本TapTap";
				text.text = "下载TapTap";
			}
			else if(tapTapLicenseResult == LicenseResult.LicenseServiceUnavailable)
			{
				TapTapLabel.text = "TapTap服务启动失败， 请打开TapTap并从TapTap中重新启动游戏";
				text.text = "打开TapTap";
			}	
			else if(tapTapLicenseResult == LicenseResult.LicenseNo)
			{
				TapTapLabel.text = "游戏未激活， 请前往TapTap购买此游戏";
				text.text = "打开TapTap";
			}	
		}
	}

	IEnumerator DoTapTapCheck()
	{
		while(true) 
		{
			bool ready;
			using(AndroidJavaClass cls = new AndroidJavaClass("com.dorvatra.taptapplugin.TapTapActivityProxy"))
			{
				// Polled once per frame until the plugin reports ready, with a new Java class
				// handle created and disposed each time.
				ready = cls.CallStatic<bool>("IsLicenseCheckReady");
				DebugText.text = "Waiting for license check..";
			}	

			if(ready == true) 
			{
				break;
			}

			yield return null;
		}

		using(AndroidJavaClass cls = new AndroidJavaClass("com.dorvatra.taptapplugin.TapTapActivityProxy"))
		{
			// We typecast in two steps, because Unity was giving an error trying to typecast the arbitrary object directly to an enum.
			int licenseResult = cls.CallStatic<int>("GetLicenseCheckResult");
			tapTapLicenseResult = (LicenseResult)licenseResult;
			ProcessTapTapResult();
		}
	}

	public void TapTapButtonAction()
	{
	}
}
