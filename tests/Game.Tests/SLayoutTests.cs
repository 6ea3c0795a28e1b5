/*
 * Checks SLayout's tweening. Animate runs the given block to set target values, then moves the
 * panel from its old values to those targets over the duration, even with Time.timeScale at 0, and
 * calls the completion once. CancelAnimations freezes the values where they are and drops the
 * completion. The constructor resets the engine because xUnit makes a new instance for every test.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SLayoutTests
{
    public SLayoutTests() => Engine.Reset();

    static SLayout MakePanel()
    {
        var go = new GameObject("Panel");
        // The Image gives SLayout's color a graphic to act on; the cancel test reads alpha back
        // from it.
        go.AddComponent<Image>();
        return go.AddComponent<SLayout>();
    }

    [Fact]
    public void AnimateMovesScaleAndPositionOverItsDurationWhilePausedAndCompletesOnce()
    {
        var panel = MakePanel();
        panel.scale = 0f;
        panel.position = Vector2.zero;
        // With time scale 0 the animation still advances, so its progress does not depend on
        // scaled time.
        Time.timeScale = 0f;
        int completed = 0;

        panel.Animate(0.5f, () =>
        {
            panel.scale = 1f;
            panel.position = new Vector2(100f, 50f);
        }, () => completed++);

        // Right after Animate the targets are not yet applied: scale still reads 0.
        Assert.Equal(0f, panel.scale);
        Assert.True(panel.isAnimating);
        Engine.Run(0.25f);
        // Halfway through 0.5 s, scale 0→1 and x 0→100 should be near 0.5 and 50; the ranges allow
        // for easing.
        Assert.InRange(panel.scale, 0.4f, 0.6f);
        Assert.InRange(panel.position.x, 40f, 60f);
        // The scale property is mirrored on the transform's localScale.
        Assert.InRange(panel.transform.localScale.y, 0.4f, 0.6f);
        Assert.Equal(0, completed);

        Engine.Run(0.25f);
        Assert.Equal(1f, panel.scale, 4);
        // position ends up as the RectTransform's anchoredPosition.
        var anchored = ((RectTransform)panel.transform).anchoredPosition;
        Assert.Equal(100f, anchored.x, 3);
        Assert.Equal(50f, anchored.y, 3);
        Assert.Equal(1, completed);
        Assert.False(panel.isAnimating);

        // Running on past the end does not call the completion a second time.
        Engine.Run(0.5f);
        Assert.Equal(1, completed);
    }

    [Fact]
    public void CancelAnimationsStopsWhereItIsAndTheCompletionNeverRuns()
    {
        var panel = MakePanel();
        panel.color = new Color(1f, 1f, 1f, 0f);
        int completed = 0;

        panel.Animate(0.4f, () =>
        {
            panel.scale = 0f;
            panel.color = Color.white;
        }, () => completed++);
        Engine.Run(0.2f);
        float alpha = panel.GetComponent<Image>().color.a;
        // Alpha goes from 0 to 1 over 0.4 s, so at 0.2 s it is about 0.5.
        Assert.InRange(alpha, 0.4f, 0.6f);

        panel.CancelAnimations();
        float scale = panel.scale;
        Assert.False(panel.isAnimating);
        Engine.Run(1f);

        // A further second changes neither scale nor alpha after the cancel.
        Assert.Equal(scale, panel.scale);
        Assert.Equal(alpha, panel.color.a);
        Assert.Equal(0, completed);
    }
}
