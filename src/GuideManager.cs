/*
 * Builds an on-screen controls guide from the current input bindings when the object starts, then
 * fades it out. Start fills the text once and launches AutoHide, which waits ten seconds and
 * lowers the CanvasGroup alpha from 1 to 0 over one second.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;
using TMPro;

public class GuideManager : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI guideText;
    [SerializeField] CanvasGroup group;

    void Start()
    {
        ConstructGuideMessage();

        StartCoroutine(AutoHide());
    }
    
    void ConstructGuideMessage()
    {
        PlayerControls playerControls = new PlayerControls();
        string moveKey = playerControls.Player.Move.GetBindingDisplayString();
        string lookKey = playerControls.Player.Look.GetBindingDisplayString();
        // DontOmitDevice keeps the device name in each binding's display text, which then sits
        // between the color tags.
        string speakKey = playerControls.Player.TapToSpeak.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontOmitDevice);
        string jumpKey = playerControls.Player.StandUp.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontOmitDevice);
        string switchCameraKey = playerControls.Player.PerspectiveSwitch.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontOmitDevice);
        string menuKey = playerControls.Player.OpenMenu.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontOmitDevice);
        string chatKey = playerControls.Player.ToggleChat.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontOmitDevice);

        guideText.text = 
            $"<color=#3669ED>WASD</color>: Movement\n" +
            $"<color=#3669ED>Mouse</color>: Look\n" +
            $"<color=#3669ED>{speakKey}</color>: Speak\n" +
            $"<color=#3669ED>{jumpKey}</color>: Jump\n" +
            $"<color=#3669ED>{switchCameraKey}</color>: Switch Perspective\n" +
            $"<color=#3669ED>{menuKey}</color>: Pause\n" +
            $"<color=#3669ED>{chatKey}</color>: Toggle Chat";

    }
    IEnumerator AutoHide()
    {
        // Without a CanvasGroup the guide stays fully visible and the coroutine ends at once.
        if (group == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(10f);
        float fadeDuration = 1f;
        float elapsed = 0f;

        // Alpha follows 1 - elapsed/1, so after 0.25 seconds it is 0.75; Lerp clamps its factor,
        // so a late frame past one second still gives 0.
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            group.alpha = Mathf.Lerp(1f, 0f, elapsed / fadeDuration);
            yield return null;
        }
        // Pins the alpha at exactly zero once the loop has ended.
        group.alpha = 0f;
    }
    
}
