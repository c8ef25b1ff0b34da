// The studio's looping gameplay timer: reports the end of every period until it is stopped.
using System;
using UnityEngine;

[Serializable]
public class GameplayLoopTimer : GameplayTimer
{
	// At most one period ends per Update, and the time past its end carries into the next period.
	public override void Update()
	{
		if (!inTimer)
		{
			return;
		}
		timerTime += Time.deltaTime;
		if (timerTime >= TimerDuration)
		{
			timerTime -= TimerDuration;
			RaiseTimerEnded();
		}
	}
}
