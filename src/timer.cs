using UnityEngine;

/// <summary>
/// Lap timer of a truck: while running it measures the current lap from Time.time.
/// </summary>
public class timer : MonoBehaviour
{
	private main_car_controller callback; // its alarmDone is called when an alarm runs out
	private float startTime;
	private float stoppedTime;
	private bool running;

	public void SetCallback(main_car_controller aCallback)
	{
		callback = aCallback;
	}

	public void StartTimer()
	{
		startTime = Time.time;
		running = true;
	}

	public void ResetTimer()
	{
		startTime = Time.time;
		stoppedTime = 0;
	}

	public void StopTimer()
	{
		stoppedTime = lapTime();
		running = false;
	}

	private float lapTime()
	{
		if (running) {
			return Time.time - startTime;
		}
		return stoppedTime;
	}

	/// <summary>
	/// The lap's whole milliseconds; the half adds back what the float subtraction loses.
	/// </summary>
	public int GetTime()
	{
		return (int)(lapTime() * 1000 + 0.5f);
	}

	/// <summary>
	/// Minutes:seconds with that many decimals of the second: 65.25 s with 3 gives 1:05.250.
	/// </summary>
	public string GetFormattedTime(int decimals)
	{
		float t = lapTime();
		int minutes = (int)(t / 60);
		string seconds = (t - minutes * 60).ToString("F" + decimals);
		return minutes + ":" + seconds.PadLeft(decimals > 0 ? decimals + 3 : 2, '0');
	}
}
