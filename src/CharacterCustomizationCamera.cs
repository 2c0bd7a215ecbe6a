using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

/// <summary>
/// Orbits and zooms an orthographic camera around the player, but only while the canvas group is
/// visible; drag, scroll and button input all funnel into the same Y clamp.
/// </summary>
public class CharacterCustomizationCamera : MonoBehaviour
{
    public RawImage rawImage; // RawImage used for the customization screen
    public CanvasGroup canvasGroup; // Canvas Group to track visibility
    public Transform playerObject; // Player character in the scene
    public Camera camera; // Camera that targets the player
    public float cameraOffset = 10f; // Offset for the camera distance from the player
    public float zoomSpeed = 2f; // Speed for zooming in/out
    public float rotationSpeed = 100f; // Speed of rotation when dragging
    public float zoomMin = 2f; // Minimum zoom value (closer to the character)
    public float zoomMax = 10f; // Maximum zoom value (farthest from the character)

    // Fields for button-based zooming
    public float buttonZoomAmount = 1f; // How much to zoom in/out with the buttons

    // Fields for toggle rotation by clicking buttons
    public float rotationAmount = 45f; // Degrees to rotate per button click

    // Fields for toggling invert drag
    public bool invertDrag = false;
    public bool invertVerticalDrag = false; // Toggle for vertical drag inversion


    // Vertical movement speed
    public float verticalMoveSpeed = 0.1f;

    // GameObjects to serve as the upper and lower limits
    public Transform topLimitObject;    // GameObject marking the upper limit
    public Transform bottomLimitObject; // GameObject marking the lower limit

    private bool isDragging = false;
    private Vector2 previousMousePosition;
    private int zoomCount; // counts started zooms; an earlier one stops when a later one starts

    /// <summary>
    /// Clamps once at start so a camera placed outside the limits in the scene snaps inside before
    /// any input.
    /// </summary>
    void Start()
    {
        // Clamp the camera's initial Y position
        ClampCameraY();
    }

    void Update()
    {
        // Check if the RawImage is visible (alpha > 0)
        if (!IsRawImageVisible())
        {
            return; // Skip input handling if RawImage is invisible
        }

        // Detect left-click to start dragging (only if clicking over the RawImage and no UI elements are in the way)
        if (Input.GetMouseButtonDown(0) && IsPointerOverRawImage() && !EventSystem.current.IsPointerOverGameObject())
        {
            isDragging = true;
            previousMousePosition = Input.mousePosition;
        }

        // Detect for when the mouse is released
        if (Input.GetMouseButtonUp(0))
        {
            // Release is checked every frame regardless of pointer position, so letting go outside
            // the RawImage still ends the drag.
            isDragging = false;
        }

        // Rotate the camera around the player while dragging
        if (isDragging)
        {
            Vector2 currentMousePosition = Input.mousePosition;
            RotateAndMoveCamera(currentMousePosition);
        }

        // Zoom in and out using the scroll wheel, tracking the player (only if over the RawImage)
        if (Input.mouseScrollDelta.y != 0 && IsPointerOverRawImage())
        {
            float scroll = Input.mouseScrollDelta.y;
            // A scroll of +1 with zoomSpeed 2 and size 6 gives target 4; the clamp keeps it in
            // zoomMin..zoomMax, here 2..10.
            float targetZoom = Mathf.Clamp(camera.orthographicSize - (scroll * zoomSpeed), zoomMin, zoomMax);
            // Each scroll tick starts a new zoom, which stops the one still running.
            StartCoroutine(SmoothZoom(targetZoom)); // Animate zoom over time
        }
    }

    // Clamps the camera's Y position between the two GameObjects
    void ClampCameraY()
    {
        // With either limit unassigned the camera Y is left unclamped.
        if (topLimitObject && bottomLimitObject)
        {
            float maxY = topLimitObject.position.y;
            // The lower bound is raised by orthographicSize so the view's bottom edge stays at or
            // above the bottom marker; the upper bound is lowered by the same amount so the top
            // edge stays at or below the top marker.
            float minY = bottomLimitObject.position.y + camera.orthographicSize;

            float upperY = maxY - camera.orthographicSize;

            // Clamp the camera's Y position between these two values
            Vector3 clampedPosition = camera.transform.position;
            // If the limits are closer than twice orthographicSize, minY exceeds upperY and
            // Mathf.Clamp returns the upper bound value regardless of input.
            clampedPosition.y = Mathf.Clamp(clampedPosition.y, minY, upperY);
            camera.transform.position = clampedPosition;
        }
    }

    // Method to check if the RawImage is visible based on its alpha value
    bool IsRawImageVisible()
    {
        // Only the group alpha is checked, not interactable or blocksRaycasts; alpha 0 fully
        // disables input here.
        return canvasGroup.alpha > 0f;
    }

    // Method to check if the mouse/pointer is over the RawImage
    bool IsPointerOverRawImage()
    {
        // Get the local position of the mouse pointer relative to the RawImage
        Vector2 localMousePos = rawImage.rectTransform.InverseTransformPoint(Input.mousePosition);

        // Check if the mouse is inside the RawImage bounds
        return rawImage.rectTransform.rect.Contains(localMousePos);
    }

    // Rotates the camera around the player and moves it up or down based on the mouse drag
    void RotateAndMoveCamera(Vector2 currentMousePosition)
    {
        // Calculate the difference between the previous and current mouse positions
        Vector2 deltaMousePosition = currentMousePosition - previousMousePosition;

        // Check if invert drag is enabled and adjust the direction of rotation accordingly
        float directionMultiplier = invertDrag ? 1 : -1; // Invert or not based on the toggle

        // Horizontal rotation (left-right)
        float rotateX = deltaMousePosition.x * rotationSpeed * directionMultiplier * Time.deltaTime;
        // Rotate around the player's position on the Y axis (horizontal)
        camera.transform.RotateAround(playerObject.position, Vector3.up, rotateX);

        // Check if vertical invert is enabled and calculate vertical drag direction
        float verticalDirectionMultiplier = invertVerticalDrag ? -1 : 1;

        // Vertical movement (up-down)
        float moveY = deltaMousePosition.y * verticalMoveSpeed * verticalDirectionMultiplier * Time.deltaTime;
        camera.transform.position += new Vector3(0, moveY, 0); // Move up or down based on mouse movement

        // Clamp the camera's Y position after moving
        ClampCameraY();

        // Store the current mouse position for the next frame
        previousMousePosition = currentMousePosition;
    }

    // Zoom in by decreasing the camera's orthographic size
    public void ZoomIn()
    {
        float targetZoom = Mathf.Clamp(camera.orthographicSize - buttonZoomAmount, zoomMin, zoomMax);
        StartCoroutine(SmoothZoom(targetZoom)); // Use smooth zoom
    }

    // Zoom out by increasing the camera's orthographic size
    public void ZoomOut()
    {
        float targetZoom = Mathf.Clamp(camera.orthographicSize + buttonZoomAmount, zoomMin, zoomMax);
        StartCoroutine(SmoothZoom(targetZoom)); // Use smooth zoom
    }

    // Smoothly zooms the camera over time (for both buttons and scroll)
    private IEnumerator SmoothZoom(float targetSize)
    {
        // Captured once, so the Lerp runs from the size at coroutine start; a later zoom takes over
        // from the size reached.
        int zoom = ++zoomCount;
        float initialSize = camera.orthographicSize;
        float elapsedTime = 0f;
        // About 0.3 seconds; a final assignment after the loop guarantees the exact target since
        // the last Lerp step is below 1.
        float duration = 0.3f; // Duration of the zoom transition

        while (elapsedTime < duration)
        {
            // Interpolate between the current and target zoom size over time
            camera.orthographicSize = Mathf.Lerp(initialSize, targetSize, elapsedTime / duration);

            // Clamp the camera's Y position during zoom
            ClampCameraY();

            // Increase the time passed and wait for the next frame
            elapsedTime += Time.deltaTime;
            yield return null;
            if (zoom != zoomCount) yield break; // a later zoom took over
        }

        // Ensure the final size is set to the target
        camera.orthographicSize = targetSize;

        // Clamp the camera's final Y position
        ClampCameraY();
    }

    // Rotate the camera left by a fixed angle (with smooth transition)
    public void RotateLeft()
    {
        StartCoroutine(RotateCameraSmoothly(-rotationAmount));
    }

    // Rotate the camera right by a fixed angle (with smooth transition)
    public void RotateRight()
    {
        StartCoroutine(RotateCameraSmoothly(rotationAmount));
    }

    // Smoothly rotates the camera by a given angle over time
    public IEnumerator RotateCameraSmoothly(float angleY)
    {
        float elapsedTime = 0f;
        float initialAngle = camera.transform.eulerAngles.y;
        float targetAngle = initialAngle + angleY;

        float duration = 0.3f; // Duration of rotation transition

        // Ensure the target angle stays between 0-360 degrees
        if(targetAngle > 360 ) targetAngle -= 360;
        else if(targetAngle < 0) targetAngle += 360;

        while (elapsedTime < duration)
        {
            // Interpolate between the current and target rotation angle over time
            float t = elapsedTime / duration;
            // LerpAngle takes the shortest way, so a wrapped target such as 350 from 10 still
            // interpolates through 0 rather than 340 degrees backwards.
            float currentRotation = Mathf.LerpAngle(initialAngle, targetAngle, t);

            // Set the new rotation angle of the camera around the target object
            camera.transform.RotateAround(playerObject.position, Vector3.up, (currentRotation - camera.transform.eulerAngles.y));

            // Increase the time passed and wait for the next frame
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Ensure the final rotation is set to the target angle
        camera.transform.RotateAround(playerObject.position, Vector3.up, (targetAngle - camera.transform.eulerAngles.y));
    }
}
