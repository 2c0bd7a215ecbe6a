/*
 * Shows a chosen webcam's feed in a RawImage and on this object's material, driven by a toggle and
 * a device dropdown. Start hides the dropdown and display, wires the toggle and lists every camera
 * by name. Turning the toggle on starts the camera at index, picking in the dropdown restarts on
 * that camera, and turning it off stops the feed and hides both.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebCamCont : MonoBehaviour
{
    public Toggle webcamToggle;
    public Dropdown webcamDropdown;
    public RawImage webCamDisplay;
    private WebCamTexture webCamTexture;
    /// <summary>
    /// Index into WebCamTexture.devices of the camera last started; 0 until one is picked, so the
    /// first toggle opens camera 0.
    /// </summary>
    int index;

    void Start()
    {
        webcamDropdown.gameObject.SetActive(false);
        webCamDisplay.gameObject.SetActive(false);
        webcamToggle.onValueChanged.AddListener(OnToggleChanged);
        PopulateWebcamDropdown();
    }

    private void PopulateWebcamDropdown()
    {
        var devices = WebCamTexture.devices;
        webcamDropdown.ClearOptions();
        foreach (var device in devices)
        {
            webcamDropdown.options.Add(new Dropdown.OptionData(device.name));
        }
        webcamDropdown.onValueChanged.AddListener(val => StartWebcam(webcamDropdown.value));
    }

    private void OnToggleChanged(bool isOn)
    {
        if (isOn)
        {
            StartWebcam(index);
        }
        else
        {
            StopWebcam();
            webcamDropdown.gameObject.SetActive(false);
            webCamDisplay.gameObject.SetActive(false);
            webCamDisplay.texture = null;
        }
    }

    private void StartWebcam(int _index)
    {
        // Stopping first keeps at most one WebCamTexture held and playing at a time.
        StopWebcam();
        webcamDropdown.gameObject.SetActive(true);
        webCamDisplay.gameObject.SetActive(true);

        index = _index;
        WebCamDevice device = WebCamTexture.devices[index];
        // Needs a Renderer on this object and at least index + 1 cameras attached.
        Renderer renderer = GetComponent<Renderer>();

        webCamTexture = new WebCamTexture(device.name);
        renderer.material.mainTexture = webCamTexture;
        webCamDisplay.texture = webCamTexture;
        webCamTexture.Play();
    }

    private void StopWebcam()
    {
        // Any texture, playing or not, is stopped and cleared.
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
            webCamTexture = null;
        }
    }
    /// <summary>
    /// Releases the camera when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        StopWebcam();
    }
}
