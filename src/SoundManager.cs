using UnityEngine;

public class SoundManager : MonoBehaviour {

	public AudioObject soundObject;
	public AudioClip money;
	public AudioClip carCrash;
	public AudioClip boost;
	
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Each call creates a separate AudioObject at pos, so sounds can overlap.
	/// </summary>
	public void addSound(Vector3 pos,AudioClip clip){
		AudioObject sound=(AudioObject)Instantiate(soundObject,pos,Quaternion.identity);
		sound.init(clip);
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
