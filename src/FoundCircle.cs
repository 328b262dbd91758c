/*
 * Shows a popup circle over a findable that was just found, with its localized name, a preview
 * copy and a checkmark, then flips everything away and destroys itself. FoundFeedback spawns it
 * and calls PlayFoundAnimation, which stores the findable, builds the preview, and starts the
 * animation and a per-frame layout coroutine. The animation plays sounds, waits for the found
 * sound, then marks the findable's interface preview as found. Layout maps the findable's world
 * centre to canvas coordinates, scales the parts from the camera's orthographic size, and holds
 * the last recorded position while the findable is inactive.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using MiniatureTools;

public class FoundCircle : MonoBehaviour
{
    public RectTransform panelToPosition;
    public RectTransform namePlate;
    public Localize targetName;
    public RectTransform circleTransform;
    public RectTransform checkmark;
    public RectTransform findableLocator;

    private Findable connectedFindable;
    private Vector3 lastKnownPosition = Vector3.zero;
    private GameObject findableInInterface;
    private bool revertToLastKnownPosition;


    private void LateUpdate() {
        
        // Stays idle until PlayFoundAnimation assigns a findable.
        if(connectedFindable){
            UpdatePositionAndSize();
        }
    }


    IEnumerator UpdatePositionAndSizeAfterInterface()
    {
        while(true)
        {
            yield return new WaitForEndOfFrame();
            UpdatePositionAndSize();
        }
    }


    public void PlayFoundAnimation(Findable findable)
    {
        connectedFindable = findable;
        lastKnownPosition = connectedFindable.transform.TransformPoint(connectedFindable.localCenter);
        targetName.SetTerm(connectedFindable.GetLocalisationKey("name"));
        findableInInterface = InterfaceTools.CreateInterfaceFindable(findableLocator, connectedFindable, false);
        UpdatePositionAndSize();
        



        StartCoroutine(PlayFoundAnimationRoutine());
        StartCoroutine(UpdatePositionAndSizeAfterInterface());
    }

    IEnumerator PlayFoundAnimationRoutine()
    {
        Quaternion flat = Quaternion.Euler(90, 0, 0);
        namePlate.rotation = flat;
        circleTransform.rotation = flat;
        checkmark.rotation = Quaternion.identity;
        checkmark.gameObject.SetActive(false);
        SoundManager.PlayInterfaceSound(new Sound("PrePling"));

        // Waits one frame after laying everything flat before the circle starts opening.
        yield return null;

        StartCoroutine(AnimateRectRotation(circleTransform, flat, Quaternion.identity, 0.5f));
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(AnimateRectRotation(namePlate, flat, Quaternion.identity, 0.3f));
        yield return new WaitForSeconds(0.3f);
        
        AudioClip clip = SoundManager.PlayInterfaceSound(connectedFindable.foundSound);
        // Waits for the longer of 0.5 s and the found clip, plus 0.2 s: a 1.2 s clip gives 1.4 s,
        // and no clip gives 0.7 s.
        float wait = 0.5f;
        if(clip)
        {
            if(clip.length > wait)
            {
                wait = clip.length;
            }
        }
        else
        {
            Debug.Log("This findable doesn't have a valid found sound.", connectedFindable.gameObject);
        }
        wait += 0.2f;
        yield return new WaitForSeconds(wait);

        // Only at this point is the findable flagged as found in its interface preview, together
        // with the checkmark and the Pling sound.
        connectedFindable.interfacePreview.SetFound(true);
        checkmark.gameObject.SetActive(true);
        SoundManager.PlayInterfaceSound(new Sound("Pling"));

        yield return new WaitForSeconds(2.5f);
        // Fold-out: the name plate goes first, then 0.1 s later the circle, preview and checkmark,
        // with destruction 0.4 s after that.
        StartCoroutine(AnimateRectRotation(namePlate, Quaternion.identity, flat, 0.3f));
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(AnimateRectRotation(circleTransform, Quaternion.identity, flat, 0.4f));
        StartCoroutine(AnimateRectRotation(findableInInterface.transform, findableInInterface.transform.rotation, flat, 0.3f));

        // If there's an animation attached to the character, playback should be destroyed.
        // We replicate this in the interface by uploading the last pose of the character's animation.
        if(connectedFindable.character != null)
        {
            findableInInterface.GetComponent<Animator>().enabled = false;
            OverrideAnimatedTransforms overrideTransforms = findableInInterface.GetComponent<OverrideAnimatedTransforms>();
            if(overrideTransforms != null) overrideTransforms.enabled = false;
        }

        StartCoroutine(AnimateRectRotation(checkmark, Quaternion.identity, flat, 0.2f));
        yield return new WaitForSeconds(0.4f);
        Destroy(gameObject);
    }

    IEnumerator AnimateRectRotation(Transform rect, Quaternion from, Quaternion to, float length)
    {
        float t = 0f;
        while(t<1f)
        {
            // The double SmoothStep eases in and out more sharply than a single one; the closing
            // assignment lands exactly on the target, because the loop stops before t reaches 1.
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
        // While the findable is inactive, the circle stays at the last centre recorded while it
        // was active.
        if(!(connectedFindable.gameObject.activeInHierarchy)){
            revertToLastKnownPosition = true;
        }else{
            revertToLastKnownPosition = false;
        }


        Vector3 connectionPoint = connectedFindable.transform.TransformPoint(connectedFindable.localCenter);

        if(revertToLastKnownPosition){
            connectionPoint = lastKnownPosition;
        }else{
            lastKnownPosition = connectionPoint;
        }

        Vector3 screenPoint = Camera.main.WorldToViewportPoint(connectionPoint);

        // Converts to centred canvas units: viewport (0.5, 0.5) maps to anchored (0, 0), and on a
        // 1080-high canvas viewport y 0.25 gives -270.
        Vector3 proper = new Vector3(
                CanvasHelper.CanvasSize().x * (screenPoint.x - 0.5f),
                CanvasHelper.CanvasSize().y * (screenPoint.y - 0.5f),
                0
        );
        panelToPosition.anchoredPosition = proper;
        findableInInterface.transform.position = findableLocator.position - (connectedFindable.localCenter);
    }

    void UpdateSizes()
    {
        float interfaceWidth = 4f;
        float referenceWidth = CanvasHelper.GetReferenceResolution().x/2f/interfaceWidth;
        float referenceToPixel = referenceWidth/256f;
        // Square or portrait cameras use 1; landscape cameras divide by their aspect, so wider
        // screens draw the circle smaller.
        float cameraAmountForTarget = Camera.main.aspect > 1f ? Camera.main.aspect : 1f;
        float localScale = (1f/Camera.main.orthographicSize/cameraAmountForTarget)*interfaceWidth;
        
        
        circleTransform.sizeDelta = Vector2.one * localScale * referenceWidth;
        namePlate.anchoredPosition = new Vector2(0,-111f*localScale*referenceToPixel);
        // The checkmark keeps a 42:32 shape scaled like the name plate. With localScale 0.45 and
        // referenceToPixel 0.9375, it is about 17.7 by 13.5 and sits about 31.6 below centre.
        checkmark.sizeDelta = new Vector2(42f*localScale*referenceToPixel, 32f*localScale*referenceToPixel);
        checkmark.anchoredPosition = new Vector2(2.8f, -75f*localScale*referenceToPixel);
        // Copies only the sign of the findable's x scale, so a mirrored findable stays mirrored in
        // the preview while the size comes from the interface scale.
        Vector3 invert = new Vector3(Mathf.Sign(connectedFindable.transform.localScale.x), 1f, 1f);
        findableInInterface.transform.localScale = invert * localScale * referenceWidth;
        findableInInterface.transform.position = findableLocator.position - connectedFindable.localCenter;
    }
}
