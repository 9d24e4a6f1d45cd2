/*
 * Lets the user drag a UI panel around inside its canvas. The panel is the parent of the object
 * that carries this component. Start looks up the canvas and the panel once; if no canvas is
 * found, both stay null and OnDrag does nothing. A press raises the panel and records where on it
 * the pointer landed. Each drag moves the panel so that point stays under the pointer, which is
 * kept inside the canvas corners.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragPanel : MonoBehaviour, IPointerDownHandler, IDragHandler {
    private Vector2 pointerOffset;
    private RectTransform canvasRectTransform;
    private RectTransform panelRectTransform;

    private void Start() {
        Canvas canvas = GetComponentInParent<Canvas>();

        if (canvas != null) {
            canvasRectTransform = canvas.transform as RectTransform;
            panelRectTransform = transform.parent as RectTransform;
        } else {
            Debug.Log("Warning from DragPanel: Canvas not found");
        }
    }

    public void OnPointerDown(PointerEventData data) {
        panelRectTransform.SetAsLastSibling();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(panelRectTransform, data.position,
            data.pressEventCamera,
            out pointerOffset);
    }

    public void OnDrag(PointerEventData data) {
        if (panelRectTransform == null)
            return;

        Vector2 position = ClampToWindow(data);

        Vector2 newPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, position,
            data.pressEventCamera,
            out newPosition)) {
            // Subtracting the press offset keeps the grabbed point under the pointer: pressed at
            // panel-local (20, -10) and dragged to canvas-local (300, 200), the panel's local
            // position becomes (280, 210).
            panelRectTransform.localPosition = newPosition - pointerOffset;
        }
    }

    private Vector2 ClampToWindow(PointerEventData data) {
        Vector2 rawPos = data.position;
        Vector3[] canvasCorners = new Vector3[4];
        canvasRectTransform.GetWorldCorners(canvasCorners);

        float clampedX = Mathf.Clamp(rawPos.x, canvasCorners[0].x, canvasCorners[2].x);
        float clampedY = Mathf.Clamp(rawPos.y, canvasCorners[0].y, canvasCorners[2].y);

        Vector2 newPos = new Vector2(clampedX, clampedY);
        return newPos;
    }
}
