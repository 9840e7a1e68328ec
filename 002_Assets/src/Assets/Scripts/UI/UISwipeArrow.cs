/*
 * Places a swipe-hint arrow over a grid tile and turns it toward a drag direction. Awake stores
 * the image's starting rotation and hides the arrow until Show is called.
 */
using UnityEngine;

public class UISwipeArrow : MonoBehaviour
{
    public Transform ImageTransform;

    private Quaternion imageDefaultRotation;

    public void Awake()
    {
        imageDefaultRotation = ImageTransform.localRotation;
        gameObject.SetActive(false);
    }

    public void Show(M3BaseTile tile, DragDirection dragDirection)
    {
        // The tile's world position is converted to screen space with the main camera, then back
        // to world space with the UI camera, so the arrow lands over the tile on the UI.
        Vector3 worldPos = Camera.main.WorldToScreenPoint(tile.transform.position);
        Vector3 uiPos = UIIngame.Instance.UICamera.ScreenToWorldPoint(worldPos);
        transform.position = uiPos;
        transform.localScale = Vector3.one;

        // Each case turns the root toward the direction (0° right, 90° up, 180° left, -90° down)
        // and sets the image's own tilt and a local offset. Each case also sets z to -10. RIGHT
        // restores the image rotation saved in Awake.
        switch (dragDirection)
        {
            case DragDirection.LEFT:
                transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
                ImageTransform.localRotation = Quaternion.Euler(0, 0, 210);
                transform.localPosition = new Vector3(transform.localPosition.x + 40, transform.localPosition.y - 50, -10);
                break;

            case DragDirection.RIGHT:
                transform.localRotation = Quaternion.identity;
                ImageTransform.localRotation = imageDefaultRotation;
                transform.localPosition = new Vector3(transform.localPosition.x + 20, transform.localPosition.y - 50, -10);
                break;

            case DragDirection.UP:
                transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
                ImageTransform.localRotation = Quaternion.Euler(0, 0, 310);
                transform.localPosition = new Vector3(transform.localPosition.x + 40, transform.localPosition.y - 40, -10);
                break;

            case DragDirection.DOWN:
                transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                ImageTransform.localRotation = Quaternion.Euler(0, 0, 120);
                transform.localPosition = new Vector3(transform.localPosition.x + 40, transform.localPosition.y - 30, -10);
                break;


            // For any other value the assert fires, but the arrow is still shown at the tile with
            // its previous rotations.
            default:
                SweetDebug.Assert(false, "invalid drag direction");
                break;
        }

        gameObject.SetActive(true);
    }
}
