/*
 * Single on-screen message box: Awake stores the latest instance in a static field, and
 * ShowMessage activates the panel and fills its message and button labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class InterfaceMessage : MonoBehaviour
{
    public static InterfaceMessage instance;

    public RectTransform messagePanel;

    public Text messageText;
    public Text buttonText;

    private void Awake()
    {
        instance = this;
    }

    public void ShowMessage(string message, string button)
    {
        messagePanel.gameObject.SetActive(true);

        messageText.text = message;
        buttonText.text = button;
    }
}
