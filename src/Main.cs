/*
 * Acts as the game's central hub, reachable through the static instance set in Awake. Start sets
 * up ads, loads saved progress from PlayerPrefs into the garage cars, picks the current car and
 * opens the main menu. Buttons send string IDs to registerPress, registerDown and registerUp,
 * which route them to the garage, the game screen, the menu screens or the car controls. saveData
 * writes the same keys that loadData reads, and Update keeps retrying an interstitial ad while
 * showAdvert is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RacingGameKit;
using System;
using System.Xml.Serialization;
/// <summary>
/// ExecuteInEditMode also runs Awake, Start and Update in the editor, so the PlayerPrefs load and
/// the ad calls happen there as well.
/// </summary>
[ExecuteInEditMode]
public class Main : MonoBehaviour {

	public GameObject sparks;
	/// <summary>
	/// Replaced by the set_tilt, set_keypad and set_wheel presses.
	/// </summary>
	public int controlType=GamePadControl.WHEEL;

	/// <summary>
	/// Indexed by car: vehicleCost[i] is saved under "carPrice"+i and becomes car i's price, and
	/// vehicleSkin[i] is saved under "carTexture"+i and becomes its textureID.
	/// </summary>
	public int[] vehicleCost;
	public int[] vehicleSkin;

	/// <summary>
	/// Per-skin prices for cars 0 to 6; vehicle0[h] is stored under key "car0Skin"+h, and so on for
	/// the other cars.
	/// </summary>
	public int[] vehicle0;
	public int[] vehicle1;
	public int[] vehicle2;
	public int[] vehicle3;
	public int[] vehicle4;
	public int[] vehicle5;
	public int[] vehicle6;




	public carController vehicle;
	public GameObject level;

	public static Main instance;
	public GameInterface gameScreen;
	public GarageHandler garage;
	public screens otherScreen;

	public int currentCar;
	public int currentTexture;
	public carController carControl;

	public Race_Camera raceCam;
	public tk2dCamera UICam;


	public int money;

	public AudioClip gameMusic;
	public AudioSource musicChannel;

	public SoundManager soundManager;








	

	/// <summary>
	/// Seconds left before the next check for a ready interstitial.
	/// </summary>
	private float retryTimer;
	
	/// <summary>
	/// Awake has already set instance by now, and loadData must run before the current car is
	/// chosen because currentCar comes from the save.
	/// </summary>
	void Start()
	{
		AVAdMobManager.Instance.CreateAdMobInterstitials();
		AVAdMobManager.Instance.SetBannerConfiguration(AVAdPositionConfiguration.eAdConfigTopCenter);
		AVAdMobManager.Instance.ShowBanner();

		loadData();
		
		// currentCar must be a valid index into garage.carSelection.
		vehicle=garage.carSelection[currentCar];
		vehicle.textureID=currentTexture;

		this.registerPress("mainmenu");


	}


	void Awake(){

		instance=this;

	}







	private void loadData(){

		// saveData sets haveSave to 1; a value of 0 means there is no save, so the inspector
		// values are left as they are.
		int hasData=PlayerPrefs.GetInt("haveSave",0);


		if(hasData==1){


			rate=PlayerPrefs.GetInt("rate",0);//rate game is show yes/no?

			// With no default given, any missing key reads as 0.
			money=PlayerPrefs.GetInt ("money");
			currentCar=PlayerPrefs.GetInt ("currentCar");
			currentTexture=PlayerPrefs.GetInt ("currentTexture");

			for(int i=0;i<vehicleCost.Length;i++){

				vehicleCost[i]=PlayerPrefs.GetInt("carPrice"+i);
				vehicleSkin[i]=PlayerPrefs.GetInt("carTexture"+i);

			}

			for(int i=0;i<vehicle0.Length;i++){
				vehicle0[i]=PlayerPrefs.GetInt("car0Skin"+i);
			}

			for(int i=0;i<vehicle1.Length;i++){
				vehicle1[i]=PlayerPrefs.GetInt("car1Skin"+i);
			}

			for(int i=0;i<vehicle2.Length;i++){
				vehicle2[i]=PlayerPrefs.GetInt("car2Skin"+i);
			}

			for(int i=0;i<vehicle3.Length;i++){
				vehicle3[i]=PlayerPrefs.GetInt("car3Skin"+i);
			}

			for(int i=0;i<vehicle4.Length;i++){
				vehicle4[i]=PlayerPrefs.GetInt("car4Skin"+i);
			}

			for(int i=0;i<vehicle5.Length;i++){
				vehicle5[i]=PlayerPrefs.GetInt("car5Skin"+i);
			}

			for(int i=0;i<vehicle6.Length;i++){
				vehicle6[i]=PlayerPrefs.GetInt("car6Skin"+i);
			}




		}
		else{
			
		}


		// Runs with or without a save, so the inspector values reach the garage on a first run;
		// vehicleCost and vehicleSkin need at least as many entries as carSelection.
		for(int i=0;i<garage.carSelection.Length;i++){

			garage.carSelection[i].price=vehicleCost[i];
			garage.carSelection[i].textureID=vehicleSkin[i];

		}
		
		
		// Cars 0 to 6 are fixed here, so carSelection needs at least seven cars and each vehicleN
		// array needs at least as many entries as that car's textures.
		for(int i=0;i<garage.carSelection[0].textures.Length;i++){
			garage.carSelection[0].textures[i].price=vehicle0[i];
		}
		
		for(int i=0;i<garage.carSelection[1].textures.Length;i++){
			garage.carSelection[1].textures[i].price=vehicle1[i];
		}
		
		for(int i=0;i<garage.carSelection[2].textures.Length;i++){
			garage.carSelection[2].textures[i].price=vehicle2[i];
		}
		
		for(int i=0;i<garage.carSelection[3].textures.Length;i++){
			garage.carSelection[3].textures[i].price=vehicle3[i];
		}
		
		for(int i=0;i<garage.carSelection[4].textures.Length;i++){
			garage.carSelection[4].textures[i].price=vehicle4[i];
		}
		
		for(int i=0;i<garage.carSelection[5].textures.Length;i++){
			garage.carSelection[5].textures[i].price=vehicle5[i];
		}
		
		for(int i=0;i<garage.carSelection[6].textures.Length;i++){
			garage.carSelection[6].textures[i].price=vehicle6[i];
		}



	}
	
	
	
	
	/// <summary>
	/// Reads the live values from the garage rather than from the arrays.
	/// </summary>
	public void saveData(){
		
		PlayerPrefs.SetInt("haveSave",1);

		
		//rate menu
		PlayerPrefs.SetInt("rate",rate);


		//money
		PlayerPrefs.SetInt("money",money);
			
		//car set
		PlayerPrefs.SetInt("currentCar",currentCar);
		PlayerPrefs.SetInt("currentTexture",currentTexture);
		
		
		
		//buy car cost
		
		
		
		
		for(int i=0;i<garage.carSelection.Length;i++){
			
			PlayerPrefs.SetInt("carPrice"+i,garage.carSelection[i].price);
			PlayerPrefs.SetInt("carTexture"+i,garage.carSelection[i].textureID);
			
			for(int h=0;h<garage.carSelection[i].textures.Length;h++){
				// For car 2 and skin 3 the key is "car2Skin3", the same key loadData reads into
				// vehicle2[3].
				PlayerPrefs.SetInt("car"+i+"Skin"+h,garage.carSelection[i].textures[h].price);
			}
			
		}
		

		
	}


	/// <summary>
	/// Releases the input that registerDown pressed; any other ID is ignored.
	/// </summary>
	public void registerUp(string buttonID){
		
		switch(buttonID){
		case "accel":	
			carControl.setAccel(false);
			break;
			
		case "brake":	
			carControl.setBrake(false);
			break;
			
		case "steer_left":
			carControl.setSteerLeft(false);
			break;
			
		case "steer_right":
			carControl.setSteerRight(false);
			break;
			
		}
		
	}
	
	
	/// <summary>
	/// Starts as true, so Update tries to show an interstitial right after launch.
	/// </summary>
	public static bool showAdvert=true;
	/// <summary>
	/// resetNum counts restart_top presses in pairs, while totalReset counts every restart.
	/// </summary>
	int resetNum=0;
	int totalReset=0;
	int rate=0;

	
	

	
	public void registerPress(string buttonID){
		switch(buttonID){
			
		// Every second press asks for an ad. On the third restart overall, if the rate prompt has
		// not been shown yet, the prompt appears instead of a new race.
		case "restart_top":
			resetNum++;
			totalReset++;
			if(resetNum==2){
				showAdvert=true;
				resetNum=0;
			}
			if(rate==0 && totalReset==3){
				registerPress("init_rate");
			}
			else{
				gameScreen.init();
			}


			break;
		case "restart":	
			totalReset++;
			gameScreen.init();
			break;
		
		case "nextCp":	
			// Wraps around: with 4 checkpoints, index 3 moves to 4, which is reset to 0.
			selectedCp++;
			
			if(selectedCp==gameScreen.checkpoints.Length){
				
				selectedCp=0;
			}
			updateCpText(selectedCp);
			
			break;
		
		case "prevCp":	
			
			// Index 0 moves to -1 and wraps to the last checkpoint.
			selectedCp--;
			
			if(selectedCp<0){
				
				selectedCp=gameScreen.checkpoints.Length-1;
			}
			
			updateCpText(selectedCp);
			
			break;
		
		//garage
		
		case "garage_next_car":	
			garage.getNextCar();
			break;
		
		
		case "garage_prev_car":	
			garage.getPrevCar();
			break;
		
			
		case "garage_next_paint":	
			garage.getNextSkin();
			break;
			
		case "garage_prev_paint":	
			garage.getPrevSkin();
			break;
			
		case "purchase":	
			garage.purchase();
			break;
			
		case "selectCar":
			garage.selectCar();
			break;
			
			
		case "initGame":	
			// Done as a coroutine so the loading UI can show before the game screen is built.
			StartCoroutine(initGamescreen());
			
			
			break;
			
			
			
		case "mainmenu":	
			disableScreens();
			otherScreen.showMenu(otherScreen.mainmenu);
			break;
			
		case "quit":	
			// Asks for an interstitial while the close prompt is showing.
			showAdvert=true;

			disableScreens();
			otherScreen.showMenu(otherScreen.closePrompt);
			break;
			
		case "controls":	
			disableScreens();
			otherScreen.showMenu(otherScreen.controls);
			break;
			
		case "quit_app":
			Application.Quit();
			break;
			
		case "view_garage":
			
			disableScreens();
			garage.init();
			
			break;
			
		// Each control choice sets controlType and then opens the garage.
		case "set_tilt":	
			controlType=GamePadControl.ACCELEROMETER;
			registerPress("view_garage");
			break;
			
		case "set_keypad":	
			controlType=GamePadControl.BUTTON;
			registerPress("view_garage");
			break;
			
		case "set_wheel":	
			controlType=GamePadControl.WHEEL;
			registerPress("view_garage");
			break;
			
			
		case "exit_gamescreen_garage":	
			// The game screen is shut down before the garage opens.
			gameScreen.quit();
			
			registerPress("view_garage");
			
			break;
			
		case "exit_gamescreen":	
			gameScreen.quit();
			
			registerPress("mainmenu");
			
			break;

		//init show rate at end screen
		case "init_rate":	
			
			// Stops the prompt from being offered again, and saveData saves this flag.
			rate=1;
			gameScreen.initRate();
			break;

		//rate - send to market
		case "sendToRate":	
			
			Application.OpenURL("market://details?id=com.evratro.stuntdrift");
			
			gameScreen.initEndRate();
			
			break;

		//rate - cancel
		case "init_end_rate":	
			
			gameScreen.initEndRate();
			
			break;

		//more games
		case "more games":	
			
			Application.OpenURL("market://search?q=pub:EVRATRO.COM");
		
			break;
			

		
		}
		
		
	}
	
	
	
	/// <summary>
	/// Hides all three screen roots, so the caller then turns on the one it needs.
	/// </summary>
	void disableScreens(){
		
		
		otherScreen.gameObject.SetActive(false);
		garage.gameObject.SetActive(false);
		gameScreen.gameObject.SetActive(false);

		
	}




	int selectedCp=0;
	public tk2dTextMesh timerCP;
	/// <summary>
	/// Shows a checkpoint's entry time; for example, id 0 with enterTime 12.3456 gives
	/// "#1:_12.35s". Nothing happens when there are no checkpoints.
	/// </summary>
	public void updateCpText(int id){


		if(gameScreen.checkpoints.Length>0){

			id=Mathf.Clamp(id,0,gameScreen.checkpoints.Length);

			timerCP.text="#"+(id+1)+":_"+System.Math.Round(gameScreen.checkpoints[id].enterTime,2)+"s";

			// Stores the shown id so the next or previous press starts from it.
			selectedCp=id;

		}



		
	}
	
	
	IEnumerator initGamescreen(){
		
		garage.loadingUI.SetActive(true);
		
		// Waits 0.3 seconds of scaled game time.
		yield return new WaitForSeconds(0.3f);
		disableScreens();
		gameScreen.init();
		
	}
	
	
	
	/// <summary>
	/// Turns on the input that registerUp later turns off.
	/// </summary>
	public void registerDown(string buttonID){
		
		switch(buttonID){
		case "accel":	
			carControl.setAccel(true);
			break;
			
		case "brake":	
			carControl.setBrake(true);
			break;
			
		case "steer_left":
			carControl.setSteerLeft(true);
			break;
			
		case "steer_right":
			carControl.setSteerRight(true);
			break;
			
		}
		
	}
	
	
	
	/// <summary>
	/// When the ad isn't ready, the check waits 1.5 seconds before trying again; showAdvert is
	/// cleared only after an ad is shown, so each request keeps retrying until one appears.
	/// </summary>
	void Update () {

		if(showAdvert){

			if(retryTimer<=0){
				if(AVAdMobManager.Instance.IsAdMobInterstitialReady()){
					
					AVAdMobManager.Instance.ShowAbMobIntersitial();
					showAdvert=false;
				}
				else{
					retryTimer=1.5f;
				}
			}
			else{
				retryTimer-=Time.deltaTime;
			}
		}
		
	}
	
}
