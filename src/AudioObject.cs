using UnityEngine;

/// <summary>
/// A one-shot sound: plays its clip and removes itself once the clip has ended.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioObject : MonoBehaviour {

	public void init(AudioClip clip){
		this.audio.clip=clip;
		this.audio.Play();
		Destroy(this.gameObject,clip.length);
	}
}
