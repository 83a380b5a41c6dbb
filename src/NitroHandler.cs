/*
 * Boost pad: on Start it adds itself to the game screen's nitros list. When an armed pad is hit by
 * the Player, it plays a sound, starts the jump animation and keeps the car on the guide transform
 * for the length of jumpClip. It then launches the car along the guide and either re-arms or turns
 * off its collider.
 */
using UnityEngine;

public class NitroHandler : MonoBehaviour {

	public GameObject guide;
	public GameObject icon;
	
	
	public Animator anim;
	public AnimationClip jumpClip;
	
	private float animTimer;
	
	public float forcePower=30;
	public float upPower=10;
	
	public float forceTimer=0.5f;//this is the duration in sec to apply power
	
	public bool isRepeat=true;
	
	// Use this for initialization
	void Start () {
		
		Main.instance.gameScreen.nitros.Add(this);
		
		
		// The car is held on the guide for this many seconds.
		animTimer=jumpClip.length;
		
		init();
	}
	
	public void init(){
		
		icon.SetActive(true);
		
		canBoost=true;
		boostMode=false;
		anim.SetTrigger("init");
		
	}
	
	private bool canBoost=true;
	private bool boostMode=false;
	void OnTriggerEnter(Collider col){
		
		
		
		// canBoost blocks a second trigger while a boost is running.
		if(canBoost && col.tag=="Player"){
			
			Main.instance.soundManager.addSound(
				
					Main.instance.carControl.transform.position,
					Main.instance.soundManager.boost
					
				);
			
			boostMode=true;
			canBoost=false;
			anim.SetTrigger("startJump");
			
			timer=animTimer;
			
			icon.SetActive(false);
		}


		
	}
	
	
	float timer=0;
	void Update(){
		
		if(boostMode){
			
			//redirect car
			Main.instance.carControl.transform.position=guide.transform.position;
			Main.instance.carControl.transform.rotation=guide.transform.rotation;
			
			timer-=Time.deltaTime;
			
			if(timer<=0){    
				
				Vector3 vec=guide.transform.forward*forcePower;
				// The vertical part is replaced, not added: forward (0,0,1) with forcePower 30 and
				// upPower 10 gives (0,10,30).
				vec.y=upPower;
			
				Main.instance.carControl.applyForce(forceTimer,vec);
			
				
				boostMode=false;
				
				if(isRepeat){
					init();	
				}
				else{
					collider.enabled=false;
				}
				
				
			}
			
			
		}
		
		
	}
	
	
	
	
}
