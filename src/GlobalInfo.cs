using UnityEngine;

/// <summary>
/// The game's state, shared by every scene and script through the one instance MainGameInfo.
/// </summary>
public class GlobalInfo
{
	public enum WeaponType
	{
		M4,
		Ak47,
		Aoc,
		Gattling,
		White_Eage
	}

	public static GlobalInfo	MainGameInfo		= new GlobalInfo();

	public int			currentMission;
	public WeaponType	currentWeaponType;
	public int			currentBulletCount;
	public int			currentGrenadeCount;
	public int			destroyedVehicleCount;
	public float		gameTime;
	// Health is on a 0 to 100 scale. Nothing in the scene sets it, so it starts full.
	public float		health				= 100.0f;

	public Vector2		crossHair_Pos;
	public Vector3		targetPos;
	public Vector3		aimedPos;

	public float		scrHor_Speed;
	public float		scrVer_Speed;
	public float		chHor_Speed;
	public float		chVer_Speed;

	public bool			pauseFlag;
	public bool			shotPeriod;
	public bool			readyToShot;
	public bool			reloading;
	public bool			animActionFlag;
	public bool			aimFlag;
	public bool			sitFlag;
	public bool			fireLaunchedFlag;
	public bool			meleeAttackingFlag;
	public bool			switchWeapon;
	public bool			levelComplete;
	public bool			levelFail;
}
