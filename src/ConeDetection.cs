/*
 * Runs a sequence of child trigger areas, narrowest first and one per timer tick, and reports each
 * Hittable only the first time any area catches it. StartDetection resets the state and starts the
 * timer, and Detect triggers the next area. DetectionDone collects that area's hits, adds them to
 * a reject list handed to later areas, and raises the finish event after the last area.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class ConeDetection : MonoBehaviour
{
    private List<Hittable> _rejectedsHittables = new List<Hittable>();
    private List<TriggersAreaDetection> _detectors = new List<TriggersAreaDetection>();
    private GameplayLoopTimer _timer = new GameplayLoopTimer();
    private int _currentDetector;

    public event HittableHasBeenHitHandler hittableHasBeenHitEvent;
    public delegate void HittableHasBeenHitHandler(TriggersAreaDetection sender, Hittable hitted);

    public event HasFinishDetectionHandler hasFinishDetectionEvent;
    public delegate void HasFinishDetectionHandler(ConeDetection sender);

    /// <summary>
    /// Detect is added once per run, even when a run restarts one still going, and removes itself
    /// after the last detector fires.
    /// </summary>
    public void StartDetection(float detectionInterval)
    {
        // Restarting clears the earlier hits, so a new run can report the same targets again.
        _currentDetector = 0;
        _rejectedsHittables.Clear();
        
        _timer.TimerDuration = detectionInterval;
        _timer.timerEndedEvent -= Detect;
        _timer.timerEndedEvent += Detect;
        _timer.Stop();
        _timer.StartTimer();
    }

    private void Start()
    {
        foreach (TriggersAreaDetection triggerDetection in GetComponentsInChildren<TriggersAreaDetection>())
            _detectors.Add(triggerDetection);

        // Sorted by BoxCollider width, ascending, so each tick checks a wider area than the one
        // before.
        _detectors.Sort((TriggersAreaDetection x, TriggersAreaDetection y) => x.GetComponent<BoxCollider>().size.x < y.GetComponent<BoxCollider>().size.x ? -1 : 1);
    }

    private void Update()
    {
        if (InGameScene.Paused)
            return;

        _timer.Update();
    }

    private void Detect()
    {
        TriggersAreaDetection detector = _detectors[_currentDetector];

        // Targets already reported are rejected, so a wider area does not report them a second
        // time.
        foreach (Hittable hitable in _rejectedsHittables)
            detector.AddRejected(hitable);

        Vector3 currentDetectorPos = detector.transform.localPosition;
        detector.transform.localPosition = Vector3.up * 10000f;
        detector.transform.localPosition = currentDetectorPos;

        detector.StartTrigger(DetectionDone);

        // After the last area the handler is removed, so further ticks start nothing.
        _currentDetector++;
        if (_currentDetector >= _detectors.Count)
            _timer.timerEndedEvent -= Detect;
    }

    private void DetectionDone(TriggersAreaDetection sender)
    {
        IList<Hittable> hitableList = sender.Detect();

        foreach (Hittable hitted in hitableList)
        {
            _rejectedsHittables.Add(hitted);

            if (hittableHasBeenHitEvent != null)
                hittableHasBeenHitEvent(sender, hitted);
        }

        sender.StopTrigger();

        // Fires only for a completion that arrives after Detect has moved past the last area.
        if (_currentDetector >= _detectors.Count)
            if (hasFinishDetectionEvent != null)
                hasFinishDetectionEvent(this);
    }
}
