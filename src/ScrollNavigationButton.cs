/*
 * Animates a ScrollRect one step in a chosen direction when its button is clicked: OnButtonClick
 * starts a coroutine that computes a clamped target normalizedPosition and interpolates to it over
 * scrollSpeed seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollNavigationButton : MonoBehaviour
{
    public enum ScrollDirection { Left, Right, Up, Down }
    public ScrollDirection direction;
    public ScrollRect scrollRect;
    /// <summary>
    /// Fraction of the normalized 0–1 range moved per click.
    /// </summary>
    public float scrollAmount = 0.1f;
    /// <summary>
    /// Length of the animation in seconds, not a rate.
    /// </summary>
    public float scrollSpeed = 0.2f;

    public void OnButtonClick()
    {
        StartCoroutine(SmoothScroll());
    }

    private System.Collections.IEnumerator SmoothScroll()
    {
        float elapsedTime = 0f;
        float targetTime = scrollSpeed;
        Vector2 startPos = scrollRect.normalizedPosition;
        Vector2 targetPos = startPos;

        // Only one axis changes, and Up raises y because normalized y of 1 is the top; x at 0.95
        // scrolled Right by 0.1 clamps to 1.
        switch (direction)
        {
            case ScrollDirection.Left:
                targetPos.x = Mathf.Clamp01(startPos.x - scrollAmount);
                break;
            case ScrollDirection.Right:
                targetPos.x = Mathf.Clamp01(startPos.x + scrollAmount);
                break;
            case ScrollDirection.Up:
                targetPos.y = Mathf.Clamp01(startPos.y + scrollAmount);
                break;
            case ScrollDirection.Down:
                targetPos.y = Mathf.Clamp01(startPos.y - scrollAmount);
                break;
        }


        // Vector2.Lerp clamps t at 1, so the last frame cannot overshoot; with scrollSpeed 0 or
        // less the loop is skipped.
        while (elapsedTime < targetTime)
        {
            elapsedTime += Time.deltaTime;
            scrollRect.normalizedPosition = Vector2.Lerp(startPos, targetPos, elapsedTime / targetTime);
            yield return null;
        }

        // Snaps exactly onto the target once the loop ends.
        scrollRect.normalizedPosition = targetPos;
    }
}
