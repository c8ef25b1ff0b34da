/*
 * Holds a panel's clip region still on screen while the panel's transform moves, by shifting
 * clipRange against how far the panel has moved from a recorded base position. Awake records the
 * base clip and position; the switch callbacks re-record the base position or restore the clip,
 * and LateUpdate applies the offset every frame. While Desactivate is true, the base, clip and
 * per-frame offset are left alone.
 */
using UnityEngine;

/// <summary>
/// Keeps a panel's clip region fixed on screen while the panel moves during transitions.
/// </summary>
public class StaticClippingDuringTransitions : MonoBehaviour 
{
    Vector3 initial = new Vector3(0, 0, 0);
    Vector4 initialClip = new Vector4( 0, 0, 0, 0 );
    bool desactivate;
    public bool Desactivate
    {
        get { return desactivate; }
        set{ desactivate = value; }
    }
    UIPanel Panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// The clip is captured only here, so every later restore returns to this Awake value.
    /// </summary>
    void Awake()
    {
        initialClip = Panel.clipRange;
        initial = transform.localPosition;
    }

    void onSwitchStartExit()
    {
        if(!desactivate)
            initial = transform.localPosition;
    }

    void onSwitchFinishExit()
    {
        var clipping = GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>();
        foreach(var clip in clipping)
        {
            clip.DoUpdate();
        }
        if(!desactivate)
            Panel.clipRange = initialClip;
    }

    void onSwitchMiddle()
    {
        var clipping = GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>();
        foreach(var clip in clipping)
        {
            clip.DoUpdate();
        }
        // Re-basing at the midpoint makes the panel's new position a zero offset for LateUpdate.
        if(!desactivate)
            initial = transform.localPosition;
    }

    void onSwitchFinished()
    {
        if(!desactivate)
            Panel.clipRange = initialClip;
    }

    void LateUpdate()
    {
        if(!desactivate)
        {
            // Shifts the clip opposite to the panel's offset, e.g. a move of 100 on x subtracts
            // 100 from the clip's x.
            Vector3 offset = transform.localPosition - initial;
            Panel.clipRange = initialClip - new Vector4( offset.x, offset.y, 0, 0 );

            var clipping = GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>();
            foreach(var clip in clipping)
            {
                clip.DoUpdate();
            }
        }
    }
}
