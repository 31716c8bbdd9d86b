using UnityEngine;

/// <summary>
/// The Game scene's sounds: the background loop, the alarm loop, hits and the ship's voice warnings.
/// </summary>
public class SoundPlayer : MonoBehaviour 
{	[SerializeField] AudioSource backgroundSource;
	[SerializeField] AudioSource alarmSource;
	[SerializeField] AudioSource effectSource;
	[SerializeField] AudioClip hitClip;
	[SerializeField] AudioClip shipIntegrityLowClip;
	[SerializeField] AudioClip shipIntegrityCriticallyLowClip;
	[SerializeField] AudioClip fuelStatusLowClip;
	[SerializeField] AudioClip fuelStatusCriticallyLowClip;

	private void Start() 
	{	backgroundSource.Play(); }

	// An alarm that is already sounding is left to loop, not restarted.
	public void StartAlarm()
	{	if (!alarmSource.isPlaying)
		{	alarmSource.Play(); }
	}

	public void StopAlarm()
	{	alarmSource.Stop(); }

	public void HitSound()
	{	effectSource.PlayOneShot(hitClip); }

	public void ShipIntegrityLow()
	{	effectSource.PlayOneShot(shipIntegrityLowClip); }

	public void ShipIntegrityCriticallyLow()
	{	effectSource.PlayOneShot(shipIntegrityCriticallyLowClip); }

	public void FuelStatusLow()
	{	effectSource.PlayOneShot(fuelStatusLowClip); }

	public void FuelStatusCriticallyLow()
	{	effectSource.PlayOneShot(fuelStatusCriticallyLowClip); }

	public void StopAllSoundsForDeath()
	{	backgroundSource.Stop();
		alarmSource.Stop();
		effectSource.Stop();
	}

	public void StartSoundsAfterDeath()
	{	backgroundSource.Play(); }
}
