/*
 * Shows a popup circle over a credits character with its name and localized role, flips it in,
 * holds it, flips it out and then destroys itself. CreditsFeedback spawns it and calls
 * PlayFoundAnimation, which stores the trigger, links itself through trigger.circle, builds a
 * preview copy of the character inside the circle and starts two coroutines. Layout is recomputed
 * in LateUpdate and again at the end of every frame. It maps the character's world centre to
 * canvas coordinates and scales the circle and preview from the camera's orthographic size,
 * holding the last recorded position while the character's object is inactive.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using MiniatureTools;

public class CreditsCircle : MonoBehaviour
{
    public RectTransform panelToPosition;
    public RectTransform namePanel;
    public Text targetName;
    public RectTransform rolePanel;
    public Localize targetRole;
    public RectTransform circleTransform;
    public RectTransform characterLocator;

    private TriggerCredits connectedCharacter;
    private Vector3 lastKnownPosition = Vector3.zero;
    private GameObject characterInInterface;
    private bool revertToLastKnownPosition;


    private void LateUpdate() {
        
        // Skips frames until PlayFoundAnimation assigns a character; Unity's object check also
        // turns false once the trigger's object is destroyed.
        if(connectedCharacter){
            UpdatePositionAndSize();
        }
    }


    /// <summary>
    /// Repeats the layout after rendering ends each frame, on top of LateUpdate, and keeps running
    /// until this GameObject is destroyed.
    /// </summary>
    IEnumerator UpdatePositionAndSizeAfterInterface()
    {
        while(true)
        {
            yield return new WaitForEndOfFrame();
            UpdatePositionAndSize();
        }
    }


    public void PlayFoundAnimation(TriggerCredits trigger)
    {
        connectedCharacter = trigger;
        trigger.circle = this;
        lastKnownPosition = connectedCharacter.transform.TransformPoint(connectedCharacter.localCenter);
        targetName.text = connectedCharacter.GetName();
        // The role goes through localization under the Interface/ prefix, while the name is
        // written as plain text.
        targetRole.SetTerm("Interface/"+connectedCharacter.GetRole());
        characterInInterface = InterfaceTools.CreateInterfaceCredits(characterLocator, connectedCharacter);
        UpdatePositionAndSize();
        
        StartCoroutine(PlayFoundAnimationRoutine());
        StartCoroutine(UpdatePositionAndSizeAfterInterface());
    }

    IEnumerator PlayFoundAnimationRoutine()
    {
        Quaternion flat = Quaternion.Euler(90, 0, 0);
        namePanel.rotation = flat;
        rolePanel.rotation = flat;
        circleTransform.rotation = flat;

        yield return new WaitForEndOfFrame();

        // Timeline: the circle opens over 0.5 s, the panels open 0.3 s later, everything holds for
        // 3 s, the panels fold, and 0.1 s later the circle and preview fold.
        StartCoroutine(AnimateRectRotation(circleTransform, flat, Quaternion.identity, 0.5f));
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(AnimateRectRotation(namePanel, flat, Quaternion.identity, 0.3f));
        StartCoroutine(AnimateRectRotation(rolePanel, flat, Quaternion.identity, 0.3f));
        yield return new WaitForSeconds(3);
        StartCoroutine(AnimateRectRotation(namePanel, Quaternion.identity, flat, 0.3f));
        StartCoroutine(AnimateRectRotation(rolePanel, Quaternion.identity, flat, 0.3f));
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(AnimateRectRotation(circleTransform, Quaternion.identity, flat, 0.4f));
        StartCoroutine(AnimateRectRotation(characterInInterface.transform, characterInInterface.transform.rotation, flat, 0.3f));

        // If there's an animation attached to the character, playback should be destroyed.
        // We replicate this in the interface by uploading the last pose of the character's animation.
        if(connectedCharacter.character != null)
        {
            characterInInterface.GetComponent<Animator>().enabled = false;
            OverrideAnimatedTransforms overrideTransforms = characterInInterface.GetComponent<OverrideAnimatedTransforms>();
            if(overrideTransforms != null) overrideTransforms.enabled = false;
        }

        yield return new WaitForSeconds(0.4f);
        // Clears the back-reference set in PlayFoundAnimation before the circle destroys itself.
        connectedCharacter.circle = null;
        Destroy(gameObject);
    }

    IEnumerator AnimateRectRotation(Transform rect, Quaternion from, Quaternion to, float length)
    {
        float t = 0f;
        // t goes from 0 to 1 over length seconds, and the nested SmoothStep gives a stronger ease
        // at both ends; the last rotation inside the loop uses a t below 1, so the final
        // assignment snaps exactly to the target.
        while(t<1f)
        {
            rect.rotation = Quaternion.Slerp(from, to, Mathf.SmoothStep(0.0f, 1.0f, Mathf.SmoothStep(0.0f, 1.0f, t)));
            t += Time.deltaTime/length;
            yield return new WaitForEndOfFrame();
        }
        rect.rotation = to;
    }



    void UpdatePositionAndSize()
    {
        UpdatePosition();
        UpdateSizes();
    }

    void UpdatePosition()
    {
        if(!(connectedCharacter.gameObject.activeInHierarchy)){
            revertToLastKnownPosition = true;
        }else{
            revertToLastKnownPosition = false;
        }


        Vector3 connectionPoint = connectedCharacter.transform.TransformPoint(connectedCharacter.localCenter);

        if(revertToLastKnownPosition){
            connectionPoint = lastKnownPosition;
        }else{
            lastKnownPosition = connectionPoint;
        }

        Vector3 screenPoint = Camera.main.WorldToViewportPoint(connectionPoint);

        // Viewport coordinates run from 0 to 1 starting at the bottom-left, so subtracting 0.5
        // centres them: on a 1920-wide canvas, viewport x 0.75 gives anchored x 480.
        Vector3 proper = new Vector3(
                CreditsFeedback.instance.canvasRect.sizeDelta.x * (screenPoint.x - 0.5f),
                CreditsFeedback.instance.canvasRect.sizeDelta.y * (screenPoint.y - 0.5f),
                0
        );
        panelToPosition.anchoredPosition = proper;
        characterInInterface.transform.position = characterLocator.position - (connectedCharacter.localCenter);
    }

    void UpdateSizes()
    {
        float interfaceWidth = 4f;
        // Example with a 1920 reference width, orthographic size 5 and a 16:9 aspect:
        // referenceWidth is 240, referenceToPixel 0.9375 and localScale about 0.45. The circle is
        // then about 108 units wide, and the name panel sits about 47 below centre.
        float referenceWidth = CanvasHelper.GetReferenceResolution().x/2f/interfaceWidth;
        float referenceToPixel = referenceWidth/256f;
        // Portrait or square screens use 1, so only the extra width of landscape views shrinks the
        // scale.
        float cameraAmountForTarget = Camera.main.aspect > 1f ? Camera.main.aspect : 1f;
        float localScale = (1f/Camera.main.orthographicSize/cameraAmountForTarget)*interfaceWidth;
        
        
        circleTransform.sizeDelta = Vector2.one * localScale * referenceWidth;
        namePanel.anchoredPosition = new Vector2(0,-111f*localScale*referenceToPixel);
        rolePanel.anchoredPosition = namePanel.anchoredPosition + new Vector2(0,30f);
        characterInInterface.transform.localScale = Vector3.one * localScale * referenceWidth;
        characterInInterface.transform.position = characterLocator.position - connectedCharacter.localCenter;
    }
}
