/*
 * Keeps a bar's width in step with a stored fraction. SetPercentageComplete clamps the input to
 * 0–1, so 1.4 shows a full bar. On each OnGui update the front bar's width becomes maxWidth times
 * that fraction, with its height unchanged.
 */
using UpdateManager;
using UnityEngine;

public class ProgressBar : UpdatableObject {
    protected float maxWidth;
    protected float percentageComplete;
    protected RectTransform frontBar;

    public ProgressBar(RectTransform progressBarFront, int barMaxWidth) {
        frontBar = progressBarFront;
        maxWidth = barMaxWidth;
    }

    protected override void Subscribe() {
        SubscribeSingle(UpdateType.OnGui, OnGUI);
    }

    public void SetPercentageComplete(float percentage) {
        percentageComplete = Mathf.Clamp01(percentage);
    }

    public void OnGUI() {
        frontBar.sizeDelta = new Vector2(maxWidth * percentageComplete, frontBar.sizeDelta.y);
    }
}
