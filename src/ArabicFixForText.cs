/*
 * On Awake, shows rawText in the Text component after RTLFixer.Fix.
 */
using UnityEngine;
using UnityEngine.UI;
using I2;
using I2.Loc;

public class ArabicFixForText : MonoBehaviour
{
	public string rawText;
	
	public Text text;

	void Awake()
	{
		text.text = RTLFixer.Fix(rawText);
	}
}
