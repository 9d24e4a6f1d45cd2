/*
 * Checks the UI scripts on objects built by hand, since no scene runs their start-up messages.
 * UiObject makes a named object with the given scripts and a RectTransform of the given size,
 * optionally under a parent. The progress bar resizes its front only on GUI passes, a drag on a
 * title bar moves the parent panel within the canvas, and a click on a focus panel moves it to the
 * front of its siblings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class UiTests {
    private static GameObject UiObject(string name, GameObject parent, Vector2 position, Vector2 size,
        params System.Type[] scripts) {
        // A RectTransform is always added to the requested scripts.
        GameObject uiObject = new GameObject(name, scripts.Append(typeof(RectTransform)).ToArray());
        uiObject.transform.position = position;
        if (parent != null) {
            uiObject.transform.parent = parent.transform;
        }
        uiObject.GetComponent<RectTransform>().sizeDelta = size;
        return uiObject;
    }

    [Fact]
    public void ProgressBarShowsTheClampedShareOnEachGuiPass() {
        RectTransform front = UiObject("Front", null, new Vector2(), new Vector2(0, 20)).GetComponent<RectTransform>();
        ProgressBar bar = new ProgressBar(front, 200);
        bar.SetPercentageComplete(0.25f);
        // Setting the share alone leaves the width at 0; only a GUI pass applies it.
        Assert.Equal(0, front.sizeDelta.x);
        Scene.GuiPass();
        // A quarter of 200 is 50, and the height 20 is kept.
        Assert.Equal(new Vector2(50, 20), front.sizeDelta);

        bar.SetPercentageComplete(1.5f);
        Scene.GuiPass();
        // 1.5 is clamped to the full 200.
        Assert.Equal(new Vector2(200, 20), front.sizeDelta);
        // Unsubscribed so GUI passes in later tests leave this bar alone.
        bar.Unsubscribe();
    }

    [Fact]
    public void DragMovesTheParentPanelAndClampsToTheCanvas() {
        GameObject canvas = UiObject("Canvas", null, new Vector2(400, 300), new Vector2(800, 600), typeof(Canvas));
        GameObject panel = UiObject("Window", canvas, new Vector2(300, 300), new Vector2(300, 200));
        GameObject titleBar = UiObject("Title", panel, new Vector2(300, 390), new Vector2(300, 20), typeof(DragPanel));
        titleBar.SendMessage("Start");
        DragPanel drag = titleBar.GetComponent<DragPanel>();

        drag.OnPointerDown(new PointerEventData { position = new Vector2(310, 392) });
        // The grip offset (10, 92) from the panel's centre (300, 300) is kept: 410 - 10 and 342 -
        // 92 give (400, 250).
        drag.OnDrag(new PointerEventData { position = new Vector2(410, 342) });
        // The grip point, 10 right of and 92 above the panel's centre, stays under the pointer.
        Assert.Equal(new Vector3(400, 250, 0), panel.transform.position);
        // The title bar moves with its parent and stays 90 above its centre.
        Assert.Equal(new Vector3(400, 340, 0), titleBar.transform.position);

        drag.OnDrag(new PointerEventData { position = new Vector2(-50, 900) });
        // Unclamped, the grip offset would put the panel at (-60, 808); the test expects it held
        // at (-10, 508).
        Assert.Equal(new Vector3(-10, 508, 0), panel.transform.position);
    }

    [Fact]
    public void ClickBringsThePanelInFrontOfItsSiblings() {
        GameObject canvas = UiObject("Canvas", null, new Vector2(), new Vector2(800, 600), typeof(Canvas));
        GameObject back = UiObject("Back", canvas, new Vector2(), new Vector2(100, 100), typeof(FocusPanel));
        UiObject("Front", canvas, new Vector2(), new Vector2(100, 100), typeof(FocusPanel));
        back.SendMessage("Awake");

        back.GetComponent<FocusPanel>().OnPointerDown(new PointerEventData());
        // Back started at index 0 and moves after Front, to the last index, 1.
        Assert.Equal(1, back.transform.GetSiblingIndex());
    }
}
