/*
 * Runs one mission inside a level scene, chosen by the index in
 * GlobalInfo.MainGameInfo.currentMission. Awake sets the weapon, ammo, timer, cameras and level
 * objects for that index and starts a timed briefing. Either MissionBriefing's wait or OnSkip ends
 * the briefing by handing control to the touch UI. After that, while play is not paused, Update
 * turns touch axes into look and move speeds, aims a ray from the screen centre, fires rounds
 * while the fire button is held, refreshes the ammo, health and time labels, and about once a
 * second checks objectives and failure. The handlers for shooting, aiming, sitting, reloading,
 * grenades, melee and weapon switching all read and write shared flags in GlobalInfo.MainGameInfo
 * (pauseFlag, shotPeriod, reloading, aimFlag, sitFlag, animActionFlag), and these flags gate one
 * another. Completion or failure pauses play and fades in a result panel whose buttons save
 * progress under the MaxLevels key and load another scene.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour 
{
	/// <summary>
	/// Every axis and button read in this class comes from this controller. Its GameObject is
	/// switched off whenever play is paused or ended, and switched on again when control is handed
	/// back.
	/// </summary>
	public TouchController	myTouchController;

	/// <summary>
	/// Receives the character messages for shooting, reloading, sitting, grenades, melee and weapon
	/// switching. Awake deactivates it in missions 1 and 12, and mission 12 sends its shot messages
	/// to helicopter instead.
	/// </summary>
	public  Transform	mainCharacter;
	/// <summary>
	/// These trail and particle objects stay active for as long as a shot is held and are switched
	/// off on release. The plain pair is used for most weapons, the aoc pair for the Aoc weapon,
	/// and the heli pair only in mission 12.
	/// </summary>
	public  GameObject	bulletTrail;
	public  GameObject	bulletParticle;
    public  GameObject  aocBulletTrail;
    public  GameObject  aocBulletParticle;

    public GameObject heliBulletTrail;
    public GameObject heliBulletParticle;


    /// <summary>
    /// Impact prefabs are instantiated just above the hit point, one for each surface tag. The
    /// concrete prefab is the one used for colliders tagged Sand.
    /// </summary>
    public	GameObject	concreteImpactParticle;
	public	GameObject	metalImpactParticle;
	public	GameObject	woodImpactParticle;
    public GameObject railwaystationImpactParticle;
    public	GameObject	cameraHandler;



	/// <summary>
	/// Both arrays are indexed by mission number, so each must have an entry at every index that a
	/// mission's case touches. CheckLevelObjectives treats an entry in levelMembers as cleared once
	/// it has no children left.
	/// </summary>
	public	GameObject[]	levelMembers;
	public	GameObject[]	levelEnvironment;
	public  GameObject	level1_finalObjective;
	public  GameObject	level1_finalObjectiveLabel;
	public  GameObject	Pointer;
	public	GameObject	level3_Camera;
	public	GameObject	level4_Camera;
	public  GameObject level13_player;

	/// <summary>
	/// Entries 0, 1 and 2 are the start poses that Awake gives the character in missions 7, 8 and
	/// 9.
	/// </summary>
	public	Transform[]	tankInitPos;


    public GameObject helicopter;


    /// <summary>
    /// In mission 12 the main camera becomes a child of this transform, so the camera follows it.
    /// </summary>
    public Transform heliCamPos;



    public GameObject   miniMap;
    public	GameObject	aimSprite;
    public  GameObject aocAimSprite;

    public GameObject   objectiveCompleteLabel;

	public	GameObject	mainUIPanel;
	/// <summary>
	/// Element 0 is the pause panel that fades in and out. Element 1 holds the
	/// UnityEngine.UI.Slider that edits the saved sensitivity.
	/// </summary>
	public	GameObject[]	pausePanel;
	public	GameObject	clearPanel;
	public	GameObject	failPanel;
	public	GameObject	backgroundPanel;
    public	GameObject	comingSoonPanel;

	/// <summary>
	/// Indexed by mission number. Awake activates only the label for the current mission.
	/// </summary>
	public	GameObject[] missionObjectiveLabels;

	public	GameObject bottomRightPanel;
    public UILabel bulletAmmo_Label;
	public UILabel grenadeAmmo_Label;
	public UILabel time_Label;
	public UILabel level_Fails_no_Health;
	public UILabel level_Fails_no_Time;
     
    public UISlider healthBar;
    public UISprite emptyAim;
    public UISprite fillAim;

    public GameObject switchWeaponButton;

    /// <summary>
    /// Counts the seconds since the last single shot in missions 7, 8, 9 and 13. Update raises
    /// readyToShot once this count passes shot_Range.
    /// </summary>
    private	float	shotTimeCount;
	/// <summary>
	/// Serves two timers: the seconds between rounds while a shot is held, and the shortest gap
	/// allowed between single shots.
	/// </summary>
	public float shot_Range		= 0.3f;

	/// <summary>
	/// Counts time within a held burst. It is reset to zero each time it reaches shot_Range and a
	/// round is handled.
	/// </summary>
	private	float	shotDelay_Time;
	/// <summary>
	/// Adds up frame time so that objective and failure checks run about once a second instead of
	/// every frame.
	/// </summary>
	private	float	checkLevelTime;

	private	float	uiDisplayValue;
	private	float	uiTimeValue;


	public 	GameObject	blackPanel;

	/// <summary>
	/// Holds the value saved under the Sensitivity key. The pause slider shows it divided by ten,
	/// and resuming stores the slider value multiplied by ten.
	/// </summary>
	private float		Sensitivity;
	/// <summary>
	/// Set when CheckLevelObjectives completes the mission. OnReplayButtonPressed reads it to undo
	/// LevelCleared's increment of currentMission.
	/// </summary>
	private bool		missionSuccess;
	private Ray 		tpCenterScreenRay;
	/// <summary>
	/// After Awake this mask covers every physics layer except layer 10, so the aim ray passes
	/// through objects on that layer.
	/// </summary>
	private int			layerMask;
	private RaycastHit 	hitInfo;
	/// <summary>
	/// True when this frame's aim ray hit a collider. Only then does hitInfo describe the current
	/// target.
	/// </summary>
	private bool 		raycastFlag;
	private Vector2		crossHairPos;
	private Vector3		meleePos		= Vector3.zero;

	Collider[] 			findColliders;

	public Texture2D aimCross;

	public  GameObject	actionCamera;
	public  GameObject[]	missionBriefingsCam;
	public  GameObject[]	missionBriefingsUI;
	/// <summary>
	/// Stays false until the briefing ends, either on its own or through OnSkip. Update does
	/// nothing while it is false, even when pauseFlag is clear.
	/// </summary>
	private bool		briefingFinishFlag;

	public AudioClip		human_m16_singleShot;
	public AudioClip		human_ak47_singleShot;
	public AudioClip		human_greande_Attacking;
	public AudioClip		human_running_Sound;
	public AudioClip		human_meleeAttacking;
	public AudioClip		human_reloading;
	public AudioClip		human_gattlingSound;

	public AudioClip		heli_running_Sound;
	public AudioClip		tank_running_Sound;
	public AudioClip 		train_running_Sound;
    public	AudioClip		militaryVehcileSound;
	public  AudioClip 		levelSuccess;
	public  AudioClip 		levelFailure;

	/// <summary>
	/// These flags stop each ad sequence from being requested more than once per scene. Start
	/// resets both.
	/// </summary>
	private bool			levelfailFlag;
	private	bool			levelpassFlag;
	/// <summary>
	/// The main camera's AudioSource. It plays looping-style clips such as running and vehicle
	/// sounds, and also the one-shot effects for shots, reloads and results.
	/// </summary>
	private AudioSource 	mainAudioSource;
	/// <summary>
	/// Multiplies the look axes in Update. Start replaces this default with a value derived from
	/// the saved sensitivity.
	/// </summary>
	private float 			touchInterpolation = 10.0f;
	void Awake()
	{
		// The camera's FxPro component is switched on only when the device supports image effects,
		// and off when it does not. If the component is absent, nothing changes.
		if (SystemInfo.supportsImageEffects && Camera.main.GetComponent<FxPro> () != null) {
			Camera.main.GetComponent<FxPro>().enabled	= true;
		} else if (!SystemInfo.supportsImageEffects && Camera.main.GetComponent<FxPro> () != null) {
			Camera.main.GetComponent<FxPro>().enabled	= false;
		}

		// The scene starts paused, with the touch controls hidden and the action camera showing,
		// until the briefing hands over control.
		mainUIPanel.SetActive (false);
		GlobalInfo.MainGameInfo.pauseFlag						= true;
		this.myTouchController.gameObject.SetActive (false);
		actionCamera.SetActive (true);
		briefingFinishFlag						= false;

		// The source is cached only when the camera has one. Later calls use mainAudioSource
		// without checking it.
		if (Camera.main.GetComponent<AudioSource>() != null) {
			mainAudioSource	= Camera.main.GetComponent<AudioSource> ();
		}

		// Each case sets the starting weapon, magazine, time limit in seconds and level objects
		// for its mission. Missions without a case keep whatever GlobalInfo already holds.
		switch (GlobalInfo.MainGameInfo.currentMission) {
		case 0:
			// Only mission 0 hides the switch weapon button. It starts with an M4 holding 30
			// rounds and 2 grenades.
			switchWeaponButton.SetActive( false );
			GlobalInfo.MainGameInfo.currentBulletCount				= 30;
			GlobalInfo.MainGameInfo.currentGrenadeCount				= 2;
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.M4;
			GlobalInfo.MainGameInfo.gameTime						= 150.0f;
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			levelEnvironment [GlobalInfo.MainGameInfo.currentMission].SetActive (true);

			break;

		case 1:
			// Mission 1 hides the on-foot character and fire zone. It detaches the main camera and
			// lets its VehicleCamera component drive it.
			this.myTouchController.GetZone( "Fire" ).DisableGUI();
			mainCharacter.gameObject.SetActive (false);
			Camera.main.transform.parent							= null;
			Camera.main.GetComponent<VehicleCamera>().enabled		= true;
			cameraHandler.SetActive (false);
			GlobalInfo.MainGameInfo.gameTime						= 100.0f;
			bottomRightPanel.SetActive( false );
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			levelEnvironment [GlobalInfo.MainGameInfo.currentMission].SetActive (true);

			if (this.Pointer != null) {
				this.Pointer.SetActive(false);
			}

			break;

		case 2:
			GlobalInfo.MainGameInfo.gameTime						= 120.0f;
			// Gattling missions start with 500 rounds and have the left stick's GUI disabled,
			// which suits a fixed gun position.
			GlobalInfo.MainGameInfo.currentBulletCount				= 500;
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.Gattling;
			bottomRightPanel.SetActive( false );
			this.myTouchController.GetStick( 0 ).DisableGUI();


			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			levelEnvironment [GlobalInfo.MainGameInfo.currentMission].SetActive (true);

			level3_Camera.SetActive (true);

			break;

		case 3:
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			GlobalInfo.MainGameInfo.gameTime						= 165.0f;
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.M4;
			GlobalInfo.MainGameInfo.currentBulletCount				= 30;
			GlobalInfo.MainGameInfo.currentGrenadeCount				= 0;
			break;

		case 4:
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.Gattling;
			bottomRightPanel.SetActive( false );
			this.myTouchController.GetStick( 0 ).DisableGUI();
			GlobalInfo.MainGameInfo.currentBulletCount = 500;
			GlobalInfo.MainGameInfo.gameTime = 180.0f;
			break;

		case 5:
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.Gattling;
			bottomRightPanel.SetActive( false );
			this.myTouchController.GetStick( 0 ).DisableGUI();
			GlobalInfo.MainGameInfo.currentBulletCount = 500;
			GlobalInfo.MainGameInfo.gameTime = 180.0f;

			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			break;

		case 6:
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.Ak47;
			GlobalInfo.MainGameInfo.currentBulletCount				= 35;
			GlobalInfo.MainGameInfo.gameTime						= 120.0f;
			GlobalInfo.MainGameInfo.currentGrenadeCount				= 1;

			break;

		case 7:
			// Missions 7, 8 and 9 start with 5, 6 and 10 rounds. Each hides the aim sprite and
			// places the character at tankInitPos 0, 1 or 2.
			GlobalInfo.MainGameInfo.currentBulletCount = 5;
			this.aimSprite.SetActive(false);
			bottomRightPanel.SetActive( false );
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			levelEnvironment [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			GlobalInfo.MainGameInfo.gameTime = 90.0f;
			mainCharacter.transform.position = this.tankInitPos [0].position;
			mainCharacter.transform.rotation = this.tankInitPos [0].rotation;
			break;

		case 8:
			GlobalInfo.MainGameInfo.currentBulletCount = 6;
			this.aimSprite.SetActive(false);
			bottomRightPanel.SetActive( false );
			GlobalInfo.MainGameInfo.gameTime = 240.0f;
			levelEnvironment [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			mainCharacter.transform.position = this.tankInitPos [1].position;
			mainCharacter.transform.rotation = this.tankInitPos [1].rotation;

			break;

		case 9:
			GlobalInfo.MainGameInfo.currentBulletCount = 10;
			this.myTouchController.GetStick( 0 ).DisableGUI();
			this.aimSprite.SetActive(false);
			bottomRightPanel.SetActive( false );
			levelEnvironment [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			GlobalInfo.MainGameInfo.gameTime = 300.0f;
			mainCharacter.transform.position = this.tankInitPos [2].position;
			mainCharacter.transform.rotation = this.tankInitPos [2].rotation;
			break;

		case 10:
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			GlobalInfo.MainGameInfo.gameTime						= 120.0f;
			GlobalInfo.MainGameInfo.currentBulletCount				= 30;
			// Mission 10 is the only case here that gives the Aoc weapon, which uses aocAimSprite
			// and the aoc trail and particle.
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.Aoc;
			aimSprite.SetActive(false);

			break;

		case 11:
			bottomRightPanel.SetActive( false );
			this.myTouchController.GetStick( 0 ).DisableGUI();
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			GlobalInfo.MainGameInfo.gameTime = 180.0f;
			GlobalInfo.MainGameInfo.currentBulletCount = 500;
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.Gattling;
			aimSprite.SetActive(false);
			break;

		case 12:
			this.myTouchController.GetStick( 0 ).DisableGUI();
			this.level13_player.SetActive(true);
			bottomRightPanel.SetActive( false );
			GlobalInfo.MainGameInfo.currentBulletCount = 500;
			GlobalInfo.MainGameInfo.gameTime = 180.0f;
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.Gattling;

			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);

			// The camera is detached from its current parent first, then moved and parented to
			// heliCamPos. The identity local rotation makes it look along heliCamPos's forward
			// axis.
			Camera.main.transform.parent = null;
			cameraHandler.SetActive (false);

			Camera.main.transform.position = this.heliCamPos.position;
			Camera.main.transform.parent = this.heliCamPos;
			Camera.main.transform.localRotation = Quaternion.identity;
	
			mainCharacter.gameObject.SetActive (false);
			break;

		case 13:
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			GlobalInfo.MainGameInfo.gameTime = 300.0f;
			GlobalInfo.MainGameInfo.currentBulletCount = 30;
			bottomRightPanel.SetActive( false );
			break;

		case 14:
			levelMembers [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.M4;
			GlobalInfo.MainGameInfo.gameTime = 300.0f;
			GlobalInfo.MainGameInfo.currentBulletCount = 30;
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.M4;
			break;


		default:
			break;

		}

		// The coroutine is started by name because OnSkip stops it with
		// StopCoroutine("MissionBriefing"). Unity can only stop a coroutine that way if it was
		// started by name.
		StartCoroutine ("MissionBriefing");

		// Mission 4 starts the crosshair at the screen centre. Every other mission starts it
		// horizontally centred and 128 pixels down, in the top-down coordinates that OnGUI uses
		// for drawing.
		if (GlobalInfo.MainGameInfo.currentMission == 4) {
			GlobalInfo.MainGameInfo.crossHair_Pos					= new Vector2 (Screen.width * 0.5f, Screen.height * 0.5f);
		} else {
			GlobalInfo.MainGameInfo.crossHair_Pos					= new Vector2 (Screen.width * 0.5f, 128.0f);
		}
		missionObjectiveLabels [GlobalInfo.MainGameInfo.currentMission].SetActive (true);
		// 1 << 10 is 1024, and inverting it sets every bit except bit 10. That gives the
		// all-but-layer-10 mask used by the aim raycast.
		layerMask												= 1 << 10;
		layerMask												= ~layerMask;
	}

	IEnumerator MissionBriefing()
	{
		// Shows the current mission's briefing UI and camera. MissionBriefing and OnSkip both hide
		// them again.
		missionBriefingsUI[GlobalInfo.MainGameInfo.currentMission].SetActive (true);
		missionBriefingsCam [GlobalInfo.MainGameInfo.currentMission].SetActive (true);

		// The briefing lasts 10.5 seconds unless OnSkip stops this coroutine during the wait.
		yield return new WaitForSeconds (10.5f);

		missionBriefingsUI[GlobalInfo.MainGameInfo.currentMission].SetActive (false);
		missionBriefingsCam [GlobalInfo.MainGameInfo.currentMission].SetActive (false);

		this.miniMap.SetActive (true);

		switch (GlobalInfo.MainGameInfo.currentMission) {
		// Mission 0 has its character controller and camera rig components switched on only now,
		// so the character cannot move during the briefing.
		case 0:
			mainCharacter.GetComponent<com.ootii.AI.Controllers.AdventureController> ().enabled		= true;
			cameraHandler.GetComponent<com.ootii.Cameras.AdventureRig> ().enabled					= true;
			mainCharacter.gameObject.SetActive (true);
			break;

		case 1:
			// Mission 1 starts the vehicle sound at volume 0.7 through the shared source.
			mainAudioSource.volume																	= 0.7f;
			mainAudioSource.clip																	= militaryVehcileSound;
			mainAudioSource.Play ();
			break;
		}

		// Control is handed back in this order: camera off, UI and touch controls on, then pause
		// cleared and briefingFinishFlag set, which lets Update run. OnSkip repeats these same
		// steps and must be kept in step with this block.
		this.actionCamera.SetActive (false);
		this.mainUIPanel.SetActive (true);
		this.myTouchController.gameObject.SetActive (true);
		GlobalInfo.MainGameInfo.pauseFlag						= false;
		briefingFinishFlag										= true;
	}

	IEnumerator Start()
	{
		// Missions 7, 8 and 9 multiply the saved sensitivity by 50, so a saved 5 gives 250. Other
		// missions use the saved value as it is. GetFloat returns 0 when nothing is saved, and
		// that stops look movement.
		if (GlobalInfo.MainGameInfo.currentMission == 7 || GlobalInfo.MainGameInfo.currentMission == 8 || GlobalInfo.MainGameInfo.currentMission == 9) {
            touchInterpolation		= PlayerPrefs.GetFloat("Sensitivity") * 50.0f;
		} else if (GlobalInfo.MainGameInfo.currentMission == 7) {
            touchInterpolation		= PlayerPrefs.GetFloat("Sensitivity") / 10.0f;
        } else {
            touchInterpolation		= PlayerPrefs.GetFloat("Sensitivity");
		}
		// Both ad flags start clear for each scene load.
		levelpassFlag																				= false;
		levelfailFlag																				= false;

		yield return new WaitForSeconds(0.1f);
	}

	void Update() 
	{
		// Nothing below runs while paused or before the briefing ends. That includes the timer,
		// the shooting and the level checks.
		if( GlobalInfo.MainGameInfo.pauseFlag || !briefingFinishFlag )
			return;

		// This count is only reset by a single shot in OnShotPressed. Otherwise it keeps growing,
		// so readyToShot stays true.
		shotTimeCount				+= Time.deltaTime;

		if( shotTimeCount > shot_Range )
		{
			GlobalInfo.MainGameInfo.readyToShot	= true;
		}

		// Look speed is the axis value times frame time times touchInterpolation. For example, an
		// axis of 2 with a 0.02 second frame and an interpolation of 10 moves by 0.4.
		GlobalInfo.MainGameInfo.scrHor_Speed	= myTouchController.GetAxis( "Mouse X" ) * Time.deltaTime * touchInterpolation;
		GlobalInfo.MainGameInfo.scrVer_Speed	= myTouchController.GetAxis( "Mouse Y" ) * Time.deltaTime * touchInterpolation;

		// Move speeds are half the raw stick axes and do not depend on frame time.
		GlobalInfo.MainGameInfo.chVer_Speed		= myTouchController.GetAxis( "Vertical" ) * 0.5f;
		GlobalInfo.MainGameInfo.chHor_Speed		= myTouchController.GetAxis( "Horizontal" ) * 0.5f;


		// The running sound starts when either move axis is not zero, which only applies to the
		// on-foot missions, and pauses when both are zero.
		if (GlobalInfo.MainGameInfo.chVer_Speed != 0 || GlobalInfo.MainGameInfo.chHor_Speed != 0) {
			if (GlobalInfo.MainGameInfo.currentMission == 0 ||
				GlobalInfo.MainGameInfo.currentMission == 3 ||
				GlobalInfo.MainGameInfo.currentMission == 6 ||
				GlobalInfo.MainGameInfo.currentMission == 10 ||
				GlobalInfo.MainGameInfo.currentMission == 14) {
				if (!mainAudioSource.isPlaying) {
					mainAudioSource.volume = 1.0f;
					mainAudioSource.clip = human_running_Sound;
					mainAudioSource.Play ();
				}
			}
		} else {
			if (GlobalInfo.MainGameInfo.currentMission == 0 ||
				GlobalInfo.MainGameInfo.currentMission == 3 ||
				GlobalInfo.MainGameInfo.currentMission == 6 ||
				GlobalInfo.MainGameInfo.currentMission == 10 ||
				GlobalInfo.MainGameInfo.currentMission == 14) {
				mainAudioSource.Pause ();
			}
		}

		// Pressing the fire button starts shooting and releasing it ends shooting. Releases that
		// happen while paused are not seen here.
		if (myTouchController.GetButtonDown ("FireButton"))
		{
			this.OnShotPressed ();
		}

		if( myTouchController.GetButtonUp( "FireButton" ) )
		{
			this.OnShotReleased();
		}

		// Horizontal look moves the crosshair right, while vertical look is subtracted because the
		// crosshair's y grows downward. The result is clamped to the screen. For example,
		// (400,128) with speeds (3,2) becomes (403,126).
		crossHairPos		= GlobalInfo.MainGameInfo.crossHair_Pos;

		crossHairPos		+= new Vector2( GlobalInfo.MainGameInfo.scrHor_Speed, -GlobalInfo.MainGameInfo.scrVer_Speed );
		crossHairPos.x		= Mathf.Clamp( crossHairPos.x, 0, Screen.width );
		crossHairPos.y		= Mathf.Clamp( crossHairPos.y, 0, Screen.height );
		GlobalInfo.MainGameInfo.crossHair_Pos	= crossHairPos;

		// The aim ray is cast from the screen centre, not from the crosshair. A miss puts the
		// target 200 units along the ray.
		if (!GlobalInfo.MainGameInfo.sitFlag) {
			tpCenterScreenRay	 = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
			if (Physics.Raycast (tpCenterScreenRay, out hitInfo, Mathf.Infinity, layerMask)) {
				GlobalInfo.MainGameInfo.targetPos = hitInfo.point;
				raycastFlag = true;
			} else {
				GlobalInfo.MainGameInfo.targetPos = tpCenterScreenRay.GetPoint (200.0f);
				raycastFlag = false;
			}
			// aimedPos always lies 200 units along the centre ray, whether the ray hit anything or
			// not.
			GlobalInfo.MainGameInfo.aimedPos	= tpCenterScreenRay.GetPoint( 200.0f );
			// The aim sprite turns red over an AIPlayer collider and white over anything else or
			// over nothing.
			if( raycastFlag )
			{
				if( hitInfo.collider.CompareTag( "AIPlayer" ) )
				{
					aimSprite.GetComponent<UISprite>().color = new Color( 0.8f, 0.1f, 0.1f, 1.0f );
				}
				else
				{
					aimSprite.GetComponent<UISprite>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
				}
			}
			else
			{
				aimSprite.GetComponent<UISprite>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			}
		}

		// While a shot is held and no reload is running, one round is handled each time shot_Range
		// elapses. With 0.3 seconds, a 30-round magazine lasts about 9 seconds.
		if( GlobalInfo.MainGameInfo.shotPeriod && !GlobalInfo.MainGameInfo.reloading )
		{
			shotDelay_Time		+= Time.deltaTime;

			if( shotDelay_Time >= shot_Range )
			{
				shotDelay_Time		= 0.0f;
				// An empty magazine fires nothing on this tick. Instead it ends the burst, refills
				// the magazine for the current weapon and starts the reload animation.
				if( GlobalInfo.MainGameInfo.currentBulletCount > 0 )
				{
					GlobalInfo.MainGameInfo.currentBulletCount--;
					// Shot sounds play at volume 0.7, one clip for each of M4, Ak47 and Gattling.
					// Other weapons use up rounds silently.
					if( GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.Ak47 || GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.M4 
						|| GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.Aoc
						|| GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.Gattling )
					{
						mainAudioSource.volume			= 0.7f;
						if( GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.M4 )
						{
							mainAudioSource.PlayOneShot( human_m16_singleShot );
						}
						else if( GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.Ak47 )
						{
							mainAudioSource.PlayOneShot( human_ak47_singleShot );
						}
						else if( GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.Gattling )
						{
							mainAudioSource.PlayOneShot( human_gattlingSound );
						}
					}
				}

				else
				{
					// OnShotReleased ends the effects and messages. shotPeriod is cleared again
					// here as well, because OnShotReleased returns early while animActionFlag is
					// set.
					this.OnShotReleased();
					GlobalInfo.MainGameInfo.shotPeriod					= false;
					// The magazine refills to 30 for M4, 7 for White_Eage, 35 for Ak47 and 30 for
					// Aoc. Any other weapon, Gattling included, is not refilled and stays at 0.
					switch( GlobalInfo.MainGameInfo.currentWeaponType )
					{
						case GlobalInfo.WeaponType.M4:
							GlobalInfo.MainGameInfo.currentBulletCount = 30;
							mainAudioSource.PlayOneShot( human_reloading );
						break;

						case GlobalInfo.WeaponType.White_Eage:
							GlobalInfo.MainGameInfo.currentBulletCount = 7;
						break;

						case GlobalInfo.WeaponType.Ak47 :
							mainAudioSource.PlayOneShot( human_reloading );
							GlobalInfo.MainGameInfo.currentBulletCount = 35;
						break;

						case GlobalInfo.WeaponType.Aoc:
							mainAudioSource.PlayOneShot( human_reloading );
							GlobalInfo.MainGameInfo.currentBulletCount = 30;
						break;

						default:

						break;
					}
					// This class never clears reloading. While it is true, the burst loop,
					// sitting, reloading, grenades, melee, weapon switching and held fire are all
					// blocked.
					GlobalInfo.MainGameInfo.reloading = true;
					mainCharacter.SendMessage( "OnCharacterReload", SendMessageOptions.DontRequireReceiver );
				}

				// In missions 4 and 5 the fill sprite grows by three times the frame time on each
				// handled round, for example 0.06 with a 0.02 second frame. OnShotReleased resets
				// it to 0.
				if( GlobalInfo.MainGameInfo.currentMission == 4 || GlobalInfo.MainGameInfo.currentMission == 5 )
				{
					fillAim.fillAmount			+= Time.deltaTime * 3.0f;
				
				}
				// Impact handling uses the hit from this frame's aim raycast, which is only
				// updated while the character is not sitting. It runs only when a round was fired:
				// the empty magazine's branch above has cleared shotPeriod. Each surface tag spawns
				// its own impact effect 0.3 units above the hit point. AIPlayer colliders get one
				// OnDamage message carrying the hit point.
				if( raycastFlag && GlobalInfo.MainGameInfo.shotPeriod )
				{
                    if (hitInfo.collider.CompareTag("Sand"))
                    {
                        Instantiate(concreteImpactParticle, GlobalInfo.MainGameInfo.targetPos + new Vector3(0.0f, 0.3f, 0.0f),
                                                Quaternion.identity);
                    }
                    if (hitInfo.collider.CompareTag("Metal"))
                    {
                        Instantiate(metalImpactParticle, GlobalInfo.MainGameInfo.targetPos + new Vector3(0.0f, 0.3f, 0.0f),
                                                Quaternion.identity);
                    }
                    if (hitInfo.collider.CompareTag("RailwayStation"))
                    {
                        Instantiate(railwaystationImpactParticle, GlobalInfo.MainGameInfo.targetPos + new Vector3(0.0f, 0.3f, 0.0f),
                                                Quaternion.identity);
                    }
                    if (hitInfo.collider.CompareTag("Wood"))
                    {
                        Instantiate(woodImpactParticle, GlobalInfo.MainGameInfo.targetPos + new Vector3(0.0f, 0.3f, 0.0f),
                                                Quaternion.identity);
                    }
                    if ( hitInfo.collider.CompareTag("AIPlayer") )
					{
						hitInfo.collider.gameObject.SendMessage( "OnDamage", hitInfo.point, SendMessageOptions.DontRequireReceiver );
					}
                    // In mission 12, any hit that is not on an AIPlayer also spawns the railway
                    // station effect. A RailwayStation-tagged hit in that mission therefore spawns
                    // two effects.
                    if (GlobalInfo.MainGameInfo.currentMission == 12 && !hitInfo.collider.CompareTag("AIPlayer"))
                    {
                        Instantiate(railwaystationImpactParticle, GlobalInfo.MainGameInfo.targetPos + new Vector3(0.0f, 0.3f, 0.0f),
                                                Quaternion.identity);
                    }
                }
			}
		}

		// The label shows rounds left against the full magazine for each weapon: 30, 35, 30, and
		// 500 for the default case. White_Eage leaves the label unchanged.
		switch( GlobalInfo.MainGameInfo.currentWeaponType )
		{
		case GlobalInfo.WeaponType.M4:
			this.bulletAmmo_Label.text		= GlobalInfo.MainGameInfo.currentBulletCount.ToString() + "/30";
			break;

		case GlobalInfo.WeaponType.White_Eage:

			break;

		case GlobalInfo.WeaponType.Ak47:
			this.bulletAmmo_Label.text		= GlobalInfo.MainGameInfo.currentBulletCount.ToString() + "/35";
			break;

		case GlobalInfo.WeaponType.Aoc:
			this.bulletAmmo_Label.text		= GlobalInfo.MainGameInfo.currentBulletCount.ToString() + "/30";
			break;

		default:
			this.bulletAmmo_Label.text		= GlobalInfo.MainGameInfo.currentBulletCount.ToString() + "/500";
			break;
		}

		// Mission 13 blanks both ammo labels every frame, overwriting the text set just above.
		if( GlobalInfo.MainGameInfo.currentMission == 13 )
		{
			this.bulletAmmo_Label.text		= string.Empty;
		}


		// Health is clamped to 0 to 100 and scaled to the slider's 0 to 1 range. For example, 75
		// shows as 0.75 and 130 shows as 1.
		uiDisplayValue						= GlobalInfo.MainGameInfo.health;

		uiDisplayValue						= Mathf.Clamp( uiDisplayValue, 0.0f, 100.0f );

		this.healthBar.value				= uiDisplayValue / 100.0f;

		// Grenade text uses 2 as its total in mission 0 and 3 in every other mission.
		if( GlobalInfo.MainGameInfo.currentMission == 0 	)
		{
			this.grenadeAmmo_Label.text			= GlobalInfo.MainGameInfo.currentGrenadeCount.ToString() + "/2";
		}
		else
		{
			this.grenadeAmmo_Label.text			= GlobalInfo.MainGameInfo.currentGrenadeCount.ToString() + "/3";
		}

		if( GlobalInfo.MainGameInfo.currentMission == 13 )
		{
			this.grenadeAmmo_Label.text			= string.Empty;
		}

		// The time limit counts down only while this method runs, so pauses and the briefing do
		// not use it up.
		GlobalInfo.MainGameInfo.gameTime	-= Time.deltaTime;

		uiTimeValue							= GlobalInfo.MainGameInfo.gameTime;

		// Negative time is clamped up to 0 for display, and the label shows whole seconds rounded
		// down. For example, 12.7 shows as "12".
		uiTimeValue							= Mathf.Clamp( uiTimeValue, 0.0f, uiTimeValue );

		this.time_Label.text				= Mathf.FloorToInt( uiTimeValue ).ToString();

		// Objectives are checked before failure on each roughly one-second tick. Because of that
		// tick, failure can be noticed up to about a second late.
		checkLevelTime						+= Time.deltaTime;
		if( checkLevelTime > 1.0f )
		{
			CheckLevelObjectives();


			CheckLevelFailure();
			checkLevelTime												= 0.0f;

			
		}
	}

	/// <summary>
	/// Toggles aiming. Shooting, grenade and melee call this to force aim on, and sitting calls it
	/// to force aim off.
	/// </summary>
	public void OnAimPressed()
	{
		if( GlobalInfo.MainGameInfo.pauseFlag || GlobalInfo.MainGameInfo.animActionFlag || GlobalInfo.MainGameInfo.sitFlag )
			return;
		
		// In missions 4, 5, 7, 8, 9 and 13 aiming never toggles, so calls that force aim on leave
		// aimFlag as it was.
		if (GlobalInfo.MainGameInfo.currentMission == 4 || GlobalInfo.MainGameInfo.currentMission == 5  ||
		     GlobalInfo.MainGameInfo.currentMission == 7 || GlobalInfo.MainGameInfo.currentMission == 8 ||
		     GlobalInfo.MainGameInfo.currentMission == 9 || GlobalInfo.MainGameInfo.currentMission == 13 )
			return;

		GlobalInfo.MainGameInfo.aimFlag					= !GlobalInfo.MainGameInfo.aimFlag;

		if (GlobalInfo.MainGameInfo.aimFlag) {
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				aimSprite.SetActive(true);
			}
			else
			{
				aocAimSprite.SetActive( true );
			}
		} else {
			// Turning aim off hides both aim sprites, ends any held shot, and hides the plain
			// trail and particle.
			if( this.aocAimSprite != null )
			{
				this.aocAimSprite.SetActive( false );
			}
			aimSprite.SetActive(false);
			GlobalInfo.MainGameInfo.shotPeriod					= false;
			bulletTrail.SetActive( false );
			bulletParticle.SetActive( false );
		}
	}

	/// <summary>
	/// Missions 7, 8, 9 and 13 use single shots. A shot is only sent when ammo is above zero and
	/// readyToShot is set; a press that is not ready fires nothing.
	/// </summary>
	void OnShotPressed()
	{
		switch( GlobalInfo.MainGameInfo.currentMission )
		{
			case 7:
				if( GlobalInfo.MainGameInfo.currentBulletCount <= 0 )
					return;
				if( GlobalInfo.MainGameInfo.readyToShot )
				{
					// Resetting shotTimeCount makes Update hold back readyToShot for another
					// shot_Range seconds. With 0.3, taps less than 0.3 seconds apart fire nothing.
					this.shotTimeCount						= 0.0f;
					GlobalInfo.MainGameInfo.readyToShot		= false;
					mainCharacter.BroadcastMessage( "OnShot", SendMessageOptions.DontRequireReceiver );
					return;
				}
			return;

			case 8:
				if( GlobalInfo.MainGameInfo.currentBulletCount <= 0 )
					return;
				if( GlobalInfo.MainGameInfo.readyToShot )
				{
					this.shotTimeCount						= 0.0f;
					GlobalInfo.MainGameInfo.readyToShot		= false;
					mainCharacter.BroadcastMessage( "OnShot", SendMessageOptions.DontRequireReceiver );
					return;
				}
				return;

			case 9:
				if( GlobalInfo.MainGameInfo.currentBulletCount <= 0 )
					return;
				if( GlobalInfo.MainGameInfo.readyToShot )
				{
					this.shotTimeCount						= 0.0f;
					GlobalInfo.MainGameInfo.readyToShot		= false;
					mainCharacter.BroadcastMessage( "OnShot", SendMessageOptions.DontRequireReceiver );
					return;
				}
				return;

		case 13:
			if( GlobalInfo.MainGameInfo.currentBulletCount <= 0 )
				return;
			if( GlobalInfo.MainGameInfo.readyToShot )
			{
				this.shotTimeCount						= 0.0f;
				GlobalInfo.MainGameInfo.readyToShot		= false;
				mainCharacter.BroadcastMessage( "OnShot", SendMessageOptions.DontRequireReceiver );
				return;
			}
			return;

			default:
			
			break;
		}

		// Held fire for the remaining missions is refused during an animation action, while
		// sitting, or while reloading.
		if( GlobalInfo.MainGameInfo.animActionFlag || GlobalInfo.MainGameInfo.sitFlag || GlobalInfo.MainGameInfo.reloading )
			return;
		switch( GlobalInfo.MainGameInfo.currentWeaponType )
		{
		case GlobalInfo.WeaponType.M4:
			break;

		case GlobalInfo.WeaponType.White_Eage:
			break;
		}

		// Setting shotPeriod starts Update's round loop. That loop runs until OnShotReleased, an
		// empty magazine, or turning aim off clears it.
		GlobalInfo.MainGameInfo.fireLaunchedFlag	= true;
		GlobalInfo.MainGameInfo.shotPeriod			= true;

		// Held fire forces aim on first so the aim sprite is showing.
		if (!GlobalInfo.MainGameInfo.aimFlag) {
			this.OnAimPressed();
		}

		switch( GlobalInfo.MainGameInfo.currentMission )
		{
		case 0:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			bulletTrail.SetActive( true );
			bulletParticle.SetActive( true );
			break;

		// Mission 1 gets only the flags set above. It has no character message and no visible
		// effect.
		case 1:

			break;

		case 2:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( true );
				bulletParticle.SetActive( true );
			}
			else
			{
				this.aocBulletParticle.SetActive( true );
				this.aocBulletTrail.SetActive( true );
			}
			break;

		case 3:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( true );
				bulletParticle.SetActive( true );
			}
			else
			{
				this.aocBulletParticle.SetActive( true );
				this.aocBulletTrail.SetActive( true );
			}
			break;

		case 4:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( true );
				bulletParticle.SetActive( true );
			}
			else
			{
				this.aocBulletParticle.SetActive( true );
				this.aocBulletTrail.SetActive( true );
			}
			break;

		case 5:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( true );
				bulletParticle.SetActive( true );
			}
			else
			{
				this.aocBulletParticle.SetActive( true );
				this.aocBulletTrail.SetActive( true );
			}
			break;

		case 6:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( true );
				bulletParticle.SetActive( true );
			}
			else
			{
				this.aocBulletParticle.SetActive( true );
				this.aocBulletTrail.SetActive( true );
			}
			break;

		case 10:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( true );
				bulletParticle.SetActive( true );
			}
			else
			{
				this.aocBulletParticle.SetActive( true );
				this.aocBulletTrail.SetActive( true );
			}
			break;

		case 11:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( true );
				bulletParticle.SetActive( true );
			}
			else
			{
				this.aocBulletParticle.SetActive( true );
				this.aocBulletTrail.SetActive( true );
			}
			break;

		case 12:
            // Mission 12 sends the shot message to the helicopter and shows the helicopter's own
            // trail and particle.
            helicopter.SendMessage("OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver);
            heliBulletParticle.SetActive(true);
            heliBulletTrail.SetActive(true);

            break;

		case 14:
			mainCharacter.SendMessage( "OnCharacterShotPressed", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( true );
				bulletParticle.SetActive( true );
			}
			else
			{
				this.aocBulletParticle.SetActive( true );
				this.aocBulletTrail.SetActive( true );
			}
			break;

		default:

			break;
		}
		// For the Aoc weapon, the aim sprite's scale tween runs while fire is held and is switched
		// off again in OnShotReleased.
		if( GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.Aoc )
		{
			aocAimSprite.GetComponent<TweenScale>().enabled			= true;
		}
	}

	/// <summary>
	/// Ends held fire. Update calls it on release and on an empty magazine. Sitting, completion and
	/// both failure checks also call it.
	/// </summary>
	void OnShotReleased()
	{
		// While an animation action is running the call does nothing, so shotPeriod stays set and
		// rounds keep firing.
		if( GlobalInfo.MainGameInfo.animActionFlag )
			return;
		GlobalInfo.MainGameInfo.shotPeriod					= false;

		switch( GlobalInfo.MainGameInfo.currentMission )
		{
		case 0:
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		case 1:

			break;

		case 2:
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		case 3:
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		case 4:
			// Missions 4 and 5 reset the fill sprite that Update grows while firing.
			this.fillAim.fillAmount					= 0.0f;
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		case 5:
			this.fillAim.fillAmount					= 0.0f;
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		case 6:
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		case 10:
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		case 11:
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		case 12:
            helicopter.SendMessage("OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver);
            heliBulletParticle.SetActive(false);
            heliBulletTrail.SetActive(false);

            break;

		case 14:
			mainCharacter.SendMessage( "OnCharacterShotReleased", SendMessageOptions.DontRequireReceiver );
			if( GlobalInfo.MainGameInfo.currentWeaponType != GlobalInfo.WeaponType.Aoc )
			{
				bulletTrail.SetActive( false );
				bulletParticle.SetActive( false );
			}
			else
			{
				this.aocBulletParticle.SetActive( false );
				this.aocBulletTrail.SetActive( false );
			}
			break;

		default:

			break;
		}

		if( GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.Aoc )
		{
			aocAimSprite.GetComponent<TweenScale>().enabled			= false;
		}
	}

	/// <summary>
	/// Ignored while paused, during an animation action, or while reloading.
	/// </summary>
	public void OnSitPressed()
	{
		if( GlobalInfo.MainGameInfo.pauseFlag || GlobalInfo.MainGameInfo.animActionFlag || GlobalInfo.MainGameInfo.reloading )
			return;

		// OnAimPressed refuses to toggle while sitFlag is set, so aim is dropped and fire released
		// before the sit message goes out.
		if (GlobalInfo.MainGameInfo.aimFlag) {
			this.OnAimPressed();
		}

		this.OnShotReleased ();

		mainCharacter.SendMessage ("OnCharacterSitPressed", SendMessageOptions.DontRequireReceiver);

	}

	/// <summary>
	/// Reload is refused while firing or already reloading. It sets reloading and sends
	/// OnCharacterReload only when a refill actually happens.
	/// </summary>
	public void OnReloadButtonPressed()
	{
		if( GlobalInfo.MainGameInfo.pauseFlag || GlobalInfo.MainGameInfo.animActionFlag || GlobalInfo.MainGameInfo.shotPeriod || GlobalInfo.MainGameInfo.reloading )
			return;

		switch( GlobalInfo.MainGameInfo.currentWeaponType )
		{
			case GlobalInfo.WeaponType.M4:
				// A full magazine needs no reload. For example, an M4 holding 12 rounds is
				// refilled to 30.
				if( GlobalInfo.MainGameInfo.currentBulletCount == 30 )
					return;
				GlobalInfo.MainGameInfo.currentBulletCount		= 30;
				 mainAudioSource.PlayOneShot( human_reloading );
				break;

			// White_Eage refills nothing here but still sets reloading and sends the reload
			// message.
			case GlobalInfo.WeaponType.White_Eage:

				break;

			case GlobalInfo.WeaponType.Ak47:
				if( GlobalInfo.MainGameInfo.currentBulletCount == 35 )
					return;
				GlobalInfo.MainGameInfo.currentBulletCount		= 35;
				 mainAudioSource.PlayOneShot( human_reloading );
				break;

			// Aoc and Gattling return here without reloading.
			default:
				return;

		}

		GlobalInfo.MainGameInfo.reloading	= true;

		mainCharacter.SendMessage( "OnCharacterReload", SendMessageOptions.DontRequireReceiver );

	}

	/// <summary>
	/// Throwing is refused while paused, acting, firing, sitting or reloading.
	/// </summary>
	public void OnGrenadeThrow()
	{
		if( GlobalInfo.MainGameInfo.pauseFlag || GlobalInfo.MainGameInfo.animActionFlag || GlobalInfo.MainGameInfo.shotPeriod || GlobalInfo.MainGameInfo.sitFlag || GlobalInfo.MainGameInfo.reloading )
			return;

		// A count at or below zero is reset to zero and nothing is thrown. Starting from 2, the
		// third throw is refused.
		if( GlobalInfo.MainGameInfo.currentGrenadeCount <= 0 )
		{
			GlobalInfo.MainGameInfo.currentGrenadeCount = 0;
			return;
		}

		if (!GlobalInfo.MainGameInfo.aimFlag) {
			this.OnAimPressed();
		}

		mainCharacter.SendMessage( "OnCharacterGrenadeThrow", SendMessageOptions.DontRequireReceiver );
		GlobalInfo.MainGameInfo.currentGrenadeCount--;
	}

	/// <summary>
	/// Melee is refused during any action that blocks throwing, and also while meleeAttackingFlag
	/// is set.
	/// </summary>
	public void OnMeleeAttacking()
	{
		if( GlobalInfo.MainGameInfo.pauseFlag || GlobalInfo.MainGameInfo.animActionFlag || GlobalInfo.MainGameInfo.shotPeriod || GlobalInfo.MainGameInfo.sitFlag || GlobalInfo.MainGameInfo.reloading || GlobalInfo.MainGameInfo.meleeAttackingFlag )
			return;

		if (!GlobalInfo.MainGameInfo.aimFlag) {
			this.OnAimPressed();
		}
	
		// The sphere centre sits 2.5 units above and 1 unit ahead of the character, and its radius
		// is 5 units.
		meleePos						= mainCharacter.position + mainCharacter.up *2.5f + mainCharacter.forward * 1.0f;
		findColliders 					= Physics.OverlapSphere(meleePos, 5.0f );

		// Only the first AIPlayer collider in the overlap results is struck, and it is not chosen
		// by distance. The hit sound plays only when such a collider is found.
		foreach (Collider findCollider in findColliders) {
			if (findCollider.CompareTag ("AIPlayer")) {
				findCollider.SendMessage ("OnMeleeAttacked", SendMessageOptions.DontRequireReceiver);
				 mainAudioSource.PlayOneShot (human_meleeAttacking);
				break;
			}
		}

		// The character's melee message is sent whether or not anything was struck.
		mainCharacter.SendMessage( "OnCharacterMeleeAttacking", SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// Most missions count as cleared once their levelMembers entry has no children left. Only the
	/// missions that set levelComplete end the level from here.
	/// </summary>
	void CheckLevelObjectives()
	{
		switch( GlobalInfo.MainGameInfo.currentMission )
		{
		case 0:
			// Missions 0 and 14 reveal the final objective and its label instead of finishing the
			// level, and they do not set levelComplete here.
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				this.objectiveCompleteLabel.SetActive( true );
				this.level1_finalObjective.SetActive( true );
				this.level1_finalObjectiveLabel.SetActive( true );
			}
			break;

		case 1:

			break;

		case 2:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 3:
			// Missions 3 and 6 only show the completion label. The label is set active again on
			// every later check while the entry stays empty.
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
			}
			break;

		case 4:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 5:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 6:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
			}
			break;

		case 7:
			// Mission 7 needs at least 3 destroyed vehicles. With fewer it returns early, which
			// also skips the levelComplete handling below.
			if( GlobalInfo.MainGameInfo.destroyedVehicleCount < 3 )
				return;
			objectiveCompleteLabel.SetActive( true );
			break;

		case 8:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 9:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 10:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 11:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 12:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 13:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
				GlobalInfo.MainGameInfo.levelComplete		= true;
			}
			break;

		case 14:
			if( levelMembers[GlobalInfo.MainGameInfo.currentMission].transform.childCount == 0 )
			{
				objectiveCompleteLabel.SetActive( true );
				this.level1_finalObjective.SetActive( true );
				this.level1_finalObjectiveLabel.SetActive( true );
			}
			break;

		default:

			break;
		}

		// Completion freezes input and movement, ends any held shot, hides the mini map and UI,
		// and starts LevelCleared. Because play is paused, Update stops and this block does not
		// repeat.
		if( GlobalInfo.MainGameInfo.levelComplete )
		{
			missionSuccess										= true;
			blackPanel.SetActive( true );
			this.mainUIPanel.SetActive( false );
			this.myTouchController.gameObject.SetActive( false );
			GlobalInfo.MainGameInfo.pauseFlag					= true;
			GlobalInfo.MainGameInfo.chHor_Speed					= 0.0f;
			GlobalInfo.MainGameInfo.chVer_Speed					= 0.0f;
			this.OnShotReleased();
			GlobalInfo.MainGameInfo.pauseFlag					= true;
			this.miniMap.SetActive( false );
			StartCoroutine( this.LevelCleared() );
			mainAudioSource.PlayOneShot(levelSuccess);
		}
	}

	public void OnObjectiveLabelActionFinished()
	{
		// Hides the completion label. CheckLevelObjectives may show it again on its next check.
		this.objectiveCompleteLabel.SetActive( false );
	}

	public void OnMissionFinishLogo()
	{

	}

	/// <summary>
	/// Switching is refused while paused, acting, firing, reloading, or while a previous switch is
	/// still flagged. This method sets switchWeapon but never clears it.
	/// </summary>
	public void OnSwitchWeapon()
	{
		if( GlobalInfo.MainGameInfo.pauseFlag || GlobalInfo.MainGameInfo.animActionFlag || GlobalInfo.MainGameInfo.shotPeriod || GlobalInfo.MainGameInfo.reloading || GlobalInfo.MainGameInfo.switchWeapon )
			return;

		GlobalInfo.MainGameInfo.switchWeapon	= true;

		// M4 and Ak47 swap with each other and the magazine is refilled, so an M4 holding 5 rounds
		// becomes an Ak47 holding 35. Any other weapon is left unchanged, but the messages are
		// still sent.
		if( GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.M4 )
		{
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.Ak47;
			GlobalInfo.MainGameInfo.currentBulletCount				= 35;
		}
		else if( GlobalInfo.MainGameInfo.currentWeaponType == GlobalInfo.WeaponType.Ak47 )
		{
			GlobalInfo.MainGameInfo.currentWeaponType				= GlobalInfo.WeaponType.M4;
			GlobalInfo.MainGameInfo.currentBulletCount				= 30;
		}
		mainCharacter.SendMessage( "ChangeWeapon", SendMessageOptions.DontRequireReceiver );
		mainCharacter.SendMessage( "OnCharacterSwitchWeapon", SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// After 3 seconds the audio is muted and currentMission moves to the next mission. The replay
	/// and next-level buttons depend on that increment.
	/// </summary>
	IEnumerator LevelCleared()
	{
		yield return new WaitForSeconds(3.0f);
		mainAudioSource.volume = 0.0f;
		GlobalInfo.MainGameInfo.currentMission++;
		// Past the last index, 14, the index is held at 14 and the coming soon panel is shown
		// instead of the clear panel.
		if( GlobalInfo.MainGameInfo.currentMission > 14 )
		{
			GlobalInfo.MainGameInfo.currentMission	= 14;
			comingSoonPanel.SetActive( true );
			comingSoonPanel.GetComponent<TweenAlpha>().PlayForward();
			backgroundPanel.SetActive( true );
			backgroundPanel.GetComponent<TweenAlpha>().PlayForward();
		}
		else
		{
			clearPanel.SetActive( true );
			clearPanel.GetComponent<TweenAlpha>().PlayForward();
			backgroundPanel.SetActive( true );
			backgroundPanel.GetComponent<TweenAlpha>().PlayForward();
			blackPanel.SetActive (false);

			// Ad sequence 3 is requested at most once per scene on success.
			if (!levelpassFlag) {
				AdManager.Instance.ShowSequence (3);
				levelpassFlag = true;
			}
		}
		// pauseFlag stays set, so Update and OnGUI remain off behind the result panel.
		GlobalInfo.MainGameInfo.pauseFlag						= true;
	}

	/// <summary>
	/// Both failure checks can fire on the same tick. TimesUp and Death pause at once, so Update
	/// stops and the checks do not repeat. levelfailFlag limits the ad to once.
	/// </summary>
	void CheckLevelFailure()
	{
		// The timeout fires at 1 second or less rather than at 0. Since checks run about once a
		// second, it usually fires with the label already showing 0.
		if( GlobalInfo.MainGameInfo.gameTime <= 1.0f )
		{
			mainAudioSource.volume				= 0.0f;
			miniMap.SetActive( false );
			OnShotReleased();
			// Disabling the Animator freezes the character's pose, and only when it has one.
			if( mainCharacter.GetComponent<Animator>() != null )
			{
				mainCharacter.GetComponent<Animator>().enabled 	= false;
			}
			GlobalInfo.MainGameInfo.levelFail					= true;

			if (!levelfailFlag) {
				AdManager.Instance.ShowSequence (3);
				levelfailFlag = true;
			}

			this.myTouchController.gameObject.SetActive( false );
			this.mainUIPanel.SetActive( false );
			level_Fails_no_Time.gameObject.SetActive( true );

			mainAudioSource.PlayOneShot( levelFailure );

		    StartCoroutine( TimesUp() );
		}

		// A health of zero or less runs the same shutdown as a timeout, but shows the health
		// failure label and starts Death.
		if( GlobalInfo.MainGameInfo.health <= 0.0f )
		{
			
			mainAudioSource.volume				= 0.0f;
			miniMap.SetActive( false );
			OnShotReleased();
			if( mainCharacter.GetComponent<Animator>() != null )
			{
				mainCharacter.GetComponent<Animator>().enabled 	= false;
			}

			GlobalInfo.MainGameInfo.levelFail					= true;

			if (!levelfailFlag) {
				AdManager.Instance.ShowSequence (3);
				levelfailFlag = true;
			}

			this.myTouchController.gameObject.SetActive( false );
			this.mainUIPanel.SetActive( false );
			level_Fails_no_Health.gameObject.SetActive( true );

			mainAudioSource.PlayOneShot( levelFailure );

			StartCoroutine( Death() );
		}
	}

	/// <summary>
	/// Pauses at once so Update stops. After 3 seconds the background and fail panel fade in.
	/// </summary>
	IEnumerator TimesUp()
	{
		GlobalInfo.MainGameInfo.pauseFlag		= true;
		yield return new WaitForSeconds( 3.0f );
		backgroundPanel.SetActive( true );
		backgroundPanel.GetComponent<TweenAlpha>().PlayForward();
		failPanel.SetActive( true );
		failPanel.GetComponent<TweenAlpha>().PlayForward();
	}

	/// <summary>
	/// Pauses at once so Update stops. The character is hidden at once only if it has an Animator.
	/// The fail panel appears after 3 seconds, which lets the failure sound and label play first.
	/// </summary>
	IEnumerator Death()
	{
		GlobalInfo.MainGameInfo.pauseFlag		= true;
		if( mainCharacter.GetComponent<Animator>() != null )
		{
			mainCharacter.gameObject.SetActive( false );
		}
		yield return new WaitForSeconds( 3.0f );
		backgroundPanel.SetActive( true );
		backgroundPanel.GetComponent<TweenAlpha>().PlayForward();
		failPanel.SetActive( true );
		failPanel.GetComponent<TweenAlpha>().PlayForward();
	}

	/// <summary>
	/// Only missions 7, 8 and 9 draw the crosshair texture. They draw it here with the IMGUI
	/// immediate-mode GUI, not with the aim sprite.
	/// </summary>
	void OnGUI()
	{
		if( GlobalInfo.MainGameInfo.pauseFlag )
		return;

		if (GlobalInfo.MainGameInfo.currentMission == 7 || GlobalInfo.MainGameInfo.currentMission == 8 || GlobalInfo.MainGameInfo.currentMission == 9) {
			// The 128 by 128 rectangle is offset by 64 on each axis so that the texture is centred
			// on crossHair_Pos.
			Rect rc	= new Rect( GlobalInfo.MainGameInfo.crossHair_Pos.x-64, GlobalInfo.MainGameInfo.crossHair_Pos.y-64, 128, 128 );
			GUI.DrawTexture( rc, aimCross );
		}
	}

	/// <summary>
	/// Ignored when already paused, which covers the briefing and the result screens.
	/// </summary>
	public void OnPauseButtonClicked()
	{
		if( GlobalInfo.MainGameInfo.pauseFlag )
			return;
		this.mainAudioSource.volume													= 0.0f;
		this.miniMap.SetActive( false );
		GlobalInfo.MainGameInfo.pauseFlag											= true;
		this.mainUIPanel.SetActive( false );
		this.myTouchController.gameObject.SetActive( false );
		backgroundPanel.SetActive( true );
		backgroundPanel.GetComponent<TweenAlpha>().PlayForward();
		pausePanel [0].SetActive (true);
		pausePanel [0].GetComponent<TweenAlpha> ().PlayForward ();
		pausePanel [1].SetActive (true);
		Sensitivity																	= PlayerPrefs.GetFloat("Sensitivity");
		// The slider shows the saved sensitivity divided by ten, so a saved 5 appears as 0.5. Ad
		// sequence 2 is requested on every pause.
		pausePanel [1].GetComponent<UnityEngine.UI.Slider> ().value					= Sensitivity / 10.0f;
		AdManager.Instance.ShowSequence (2);
	}

	public void OnResumeButtonClicked()
	{
		// The slider value is multiplied by ten and saved, so 0.7 is stored as 7.
		// touchInterpolation is then rebuilt with the same rules as Start.
		Sensitivity																	= pausePanel [1].GetComponent<UnityEngine.UI.Slider> ().value;
		Sensitivity																	= Sensitivity * 10.0f;
		PlayerPrefs.SetFloat ("Sensitivity", Sensitivity);

		if (GlobalInfo.MainGameInfo.currentMission == 7 || GlobalInfo.MainGameInfo.currentMission == 8 || GlobalInfo.MainGameInfo.currentMission == 9) {
			touchInterpolation														= PlayerPrefs.GetFloat("Sensitivity") * 50.0f;
		} else if (GlobalInfo.MainGameInfo.currentMission == 7) {
			touchInterpolation														= PlayerPrefs.GetFloat("Sensitivity") / 10.0f;
		} else {
			touchInterpolation														= PlayerPrefs.GetFloat("Sensitivity");
		}
		// Resuming sets the shared source to full volume.
		mainAudioSource.volume														= 1.0f;
		this.miniMap.SetActive( true );
		pausePanel [0].GetComponent<TweenAlpha>().PlayReverse();
		backgroundPanel.GetComponent<TweenAlpha>().PlayReverse();

		StartCoroutine( OnResumeAction() );
	}

	/// <summary>
	/// The slider panel hides at once. Play stays paused for 0.5 seconds while the fades reverse,
	/// then the controls return and the panels are switched off.
	/// </summary>
	IEnumerator OnResumeAction()
	{
		pausePanel [1].SetActive (false);
		yield return new WaitForSeconds(0.5f);
		GlobalInfo.MainGameInfo.pauseFlag											= false;
		this.myTouchController.gameObject.SetActive( true );
		this.mainUIPanel.SetActive( true );
		this.pausePanel[0].SetActive( false );
		this.backgroundPanel.SetActive( false );

	}

	/// <summary>
	/// Before loading scene 1, a garbage collection is forced and unused assets are unloaded.
	/// </summary>
	public void OnMainMenuButtonPressed()
	{
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		// Progress is saved only when the current index is higher than the stored one. GetInt
		// gives 0 when nothing is stored, so with a stored 3 a current 5 is saved and a current 2
		// is not.
		int maxLevels		= PlayerPrefs.GetInt( "MaxLevels" );
		if( GlobalInfo.MainGameInfo.currentMission > maxLevels )
		{
			PlayerPrefs.SetInt( "MaxLevels", GlobalInfo.MainGameInfo.currentMission );
		}
		Application.LoadLevel( 1 );
	}

	/// <summary>
	/// MaxLevels is saved before any decrement, so a mission just cleared still counts as reached.
	/// </summary>
	public void OnReplayButtonPressed()
	{
		System.GC.Collect();
		Resources.UnloadUnusedAssets ();
		int maxLevels		= PlayerPrefs.GetInt( "MaxLevels" );
		if( GlobalInfo.MainGameInfo.currentMission > maxLevels )
		{
			PlayerPrefs.SetInt( "MaxLevels", GlobalInfo.MainGameInfo.currentMission );
		}
		// After a success LevelCleared has already moved the index forward, so it is moved back to
		// replay the same mission. After a failure the index is unchanged.
		if( missionSuccess )
		{
			GlobalInfo.MainGameInfo.currentMission--;
			Application.LoadLevel( 2 );
		}
		else
		{
			Application.LoadLevel( 2 );
		}
	}

	/// <summary>
	/// Loads scene 2 with the index that LevelCleared already advanced. It does not collect garbage
	/// first.
	/// </summary>
	public void OnNextLevelPressed()
	{
		int maxLevels		= PlayerPrefs.GetInt( "MaxLevels" );
		if( GlobalInfo.MainGameInfo.currentMission > maxLevels )
		{
			PlayerPrefs.SetInt( "MaxLevels", GlobalInfo.MainGameInfo.currentMission );
		}
		Application.LoadLevel( 2 );
	}

	/// <summary>
	/// Ends the briefing early. The steps below repeat the end of MissionBriefing and must be kept
	/// in step with it.
	/// </summary>
	public void OnSkip()
	{
		StopCoroutine ("MissionBriefing");

		this.miniMap.SetActive (true);
		missionBriefingsUI[GlobalInfo.MainGameInfo.currentMission].SetActive (false);
		missionBriefingsCam [GlobalInfo.MainGameInfo.currentMission].SetActive (false);

		switch (GlobalInfo.MainGameInfo.currentMission) {
		case 0:
			mainCharacter.GetComponent<com.ootii.AI.Controllers.AdventureController> ().enabled		= true;
			cameraHandler.GetComponent<com.ootii.Cameras.AdventureRig> ().enabled					= true;
			mainCharacter.gameObject.SetActive (true);
			break;

		case 1:
			mainAudioSource.volume																	= 0.7f;
			mainAudioSource.clip																	= militaryVehcileSound;
			mainAudioSource.Play ();
			break;
		}

		this.actionCamera.SetActive (false);
		this.mainUIPanel.SetActive (true);
		this.myTouchController.gameObject.SetActive (true);
		GlobalInfo.MainGameInfo.pauseFlag						= false;
		briefingFinishFlag										= true;
	}
}
