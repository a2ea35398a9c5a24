/*
 * Runs a sentry turret as a state machine stepped in FixedUpdate. After a start delay it takes the
 * first entry of the ZombieFollow list as its target, turns toward it and fires projectiles in
 * bursts, then pauses before following again. setState queues the next state and puts the machine
 * to sleep for the same number of fixed steps, so the switch lands right after the sleep ends. The
 * aim angle picks one of eight frames on the sentry_top clip. Damage lowers the pawn's health, and
 * OnDie spawns an explosion, unregisters from the director and destroys the turret.
 */
using UnityEngine;
using System;

using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;

public class TurretBehaivour : MonoBehaviour{
	public float startDelay = 2.0f;
	/// <summary>
	/// State ids held in npcState and nextNpcState; a nextNpcState of -1 means no state is queued.
	/// </summary>
	public static int STATE_NORMAL =0;
	public static int STATE_FINDTARGET = 1;
	public static int STATE_WAITTARGETS = 2;
	public static int STATE_FOLLOWTARGET = 3;
	public static int STATE_FIREDELAY = 4;
	
	public PawnBehaviour m_Pawn;
	public GameObject m_Target;
	public int nextNpcState = -1;
	
	public float angle;
	public float fireBurstInterval = 5.0f;
	public int missleCounter;
	public int pointsValue;
	public bool targetPlayer = true;
	public float fireRate = 1.0f;
	public string projectile = "projectile_rocket";
	public float rate = 0.1f;
	public int count = 1;
	public float randomSpread; // random angle change per spawned instance
	public int numOfMissiles = 3;
	public int npcState;
	public int nextStateSleep;
	public bool firing;
	public float spread;
	public float fireAnimTime;
	public float m_LastFireTime = 0.0f;
	
	private GameDirector director;
	private 	GameObject userObjectState;
	/// <summary>
	/// Fixed steps left to skip; while above zero, FixedUpdate only counts it and nextStateSleep
	/// down.
	/// </summary>
	protected 	int m_SleepSteps = 0;
	private		ZombieFollow m_ZombieFollow;
	/// <summary>
	/// Zombie count seen when the target was picked; any later change drops the target.
	/// </summary>
	private		int m_LastZombieCnt= -1;
	private		MovieClip  sentry_top;
	
	public	float		m_lastAngle;
	public	int			m_lastAnimId = -1;
	public	int			m_TargetAngleFrameId = -1;
	
	// Use this for initialization
	void Start () {
		MovieClipBehaviour mcb = transform.FindChild("gfx").GetComponent<MovieClipBehaviour>();
		MovieClip mc = mcb.movieClip;
		sentry_top = (MovieClip)mc.getChildByName("sentry_top");
		sentry_top.gotoAndStop(1);
		// The scene must hold a ZombieFollow, since FINDTARGET and FOLLOWTARGET read its zombieGOs
		// list with no null check.
		m_ZombieFollow = (ZombieFollow)FindObjectOfType(typeof(ZombieFollow));
		m_Pawn = gameObject.GetComponentInChildren<PawnBehaviour>();
		
		// put towers to sleep 2 sec before going LIVE
		setState( STATE_FINDTARGET, startDelay );
		
		if( targetPlayer ){
			tag = "Enemy";
		}else{
			tag = "PlayerDeployment";
		}
		
		director = GameDirector.instance;
		if( director != null ){
			director.RegisterPlacedObject( gameObject);
		}
	}
	
	void OnPlaced(){
	}
	
	
	public void FixedUpdate(){
		// we are in sleep mode?
		if( m_SleepSteps > 0 ){
			m_SleepSteps--;
			// The queued state counts down while asleep, so it lands as the sleep ends.
			nextStateSleep--;
			return;
		}
		
		bool jumpToNextState = false;
		// Example with fixedDeltaTime 0.02: setState(FINDTARGET, 2.0) sets both counters to 100.
		// The 100 sleeping steps bring nextStateSleep to 0, and the next step decrements it to -1
		// and switches. With a zero delay the switch happens on the very next step.
		if( nextNpcState != - 1) {
			nextStateSleep --;
			// go to nextState
			if( nextStateSleep <= 0){
				npcState = nextNpcState;
				nextNpcState = -1;
				// Lets the entered state run one-time setup, which FOLLOWTARGET uses to clear
				// firing.
				jumpToNextState = true;
			}
		}
		
		if( npcState == STATE_NORMAL){
			
		}else if( npcState == STATE_WAITTARGETS){
			setState( STATE_FINDTARGET, 3.0f );
			
		}else if( npcState == STATE_FINDTARGET){
			// With no targets, WAITTARGETS runs on the next step and sleeps 3 seconds before
			// searching again.
			if( m_ZombieFollow.zombieGOs.Count== 0 ){
				setState( STATE_WAITTARGETS );
				return;
			}
			m_LastZombieCnt = m_ZombieFollow.zombieGOs.Count ;
			m_Target = m_ZombieFollow.zombieGOs[0].gameObject;
			if( (bool)m_Target)
				setState( STATE_FOLLOWTARGET, 0.1f );
			else
				updateSleep( 0.1f );
		}else if( npcState == STATE_FOLLOWTARGET){
			if( jumpToNextState )
				firing = false;
			
			if( ! m_Target )
				setState( STATE_FINDTARGET );
			else{
				// all units died?
				if( m_LastZombieCnt != m_ZombieFollow.zombieGOs.Count ){
					m_Target = null;
					return;
				}
				
				// TurnModel also writes angle itself; the result is normalised before it is used
				// to fire and to pick a frame.
				angle = TurnModel( m_Target.transform.position);
				angle = Angle.normaliseAngleDeg(angle);
				if(  canFire() ){
					doFire();
				}
			}
		}else if( npcState == STATE_FIREDELAY){
			firing = false;
			setState( STATE_FOLLOWTARGET );
		}
		
		
		// Runs on every step that is not asleep. The frame mapping takes the mirrored value 360
		// minus angle.
		setTurretDirection(360 - angle);
	}
	
	/// <summary>
	/// Queues the state without sleeping, so the current state keeps running each step until
	/// nextStateSleep reaches zero.
	/// </summary>
	public void setStateNoWait( int nextState, float delaySec=0 ) {
		nextNpcState = nextState;
		nextStateSleep = (int)(delaySec/Time.fixedDeltaTime);
	}
	
	
	/// <summary>
	/// Also sleeps for the delay, so no state logic runs until the queued state is taken.
	/// </summary>
	public void setState( int nextState, float delaySec=0 ) {
		nextNpcState = nextState;
		nextStateSleep = (int)(delaySec/Time.fixedDeltaTime);
		// sleep meanwhile
		updateSleep( delaySec );
	}
	
	public void updateSleep( float delaySec= 0 ){
		// go to sleep
		m_SleepSteps = (int)( delaySec/Time.fixedDeltaTime );
	}
	
	public void Damage( DamageInfo damage ){
		// Returns early only when health is exactly 0. SendMessage delivers OnDie to every
		// component on this object, including OnDie below.
		if( m_Pawn.health == 0)
			return;
		
		m_Pawn.health -= damage.damageAmount;
		if( m_Pawn.health <= 0 )
			SendMessage( "OnDie");
	}
	
	public void fireWeapon(){
		
		bool poolProjectiles = false;
		
		
		// Projectile i gets an offset of -spread/2 + i*spread; with count 2 and spread 10 that is
		// -5 and +5 degrees.
		float startAngle = -(spread/2);
		for( int i=0;i<count;i++){
			GameObject clone = null;
			if( poolProjectiles ){
				clone = PrefabPoolBehaivour.instance.instancePrefab("Prefabs/"+projectile);
			}else{
				clone = (GameObject)Instantiate(Resources.Load("prefabs/projectile_turret_1")) ;
			}
			if( clone == null )
				continue;
			
			ProjectileBehaviour p = clone.GetComponent<ProjectileBehaviour>();
			p.isEnemy = targetPlayer;
			p.owner = transform.gameObject;
			p.useObjectPool = poolProjectiles;
			
			
			// Adding 180 undoes the 180 subtracted in TurnModel, giving the bearing toward the
			// target.
			Angle a = new Angle( angle + 180 );
			
			setTurretDirection( 360 - angle);
			
			a.degrees += startAngle;
			startAngle += spread;
			if( randomSpread!=0 )
				a.degrees += UnityEngine.Random.Range( -randomSpread/2, randomSpread/2);
			
			p.dir = a.projectPointVector3XZ( 1);
			// add height offset
			clone.transform.position = (transform.position + a.projectPointVector3XZ(0.42f) + new Vector3(0.5f, 0.5f, 0.1f));
			clone.transform.localEulerAngles = new Vector3( -90, 0, 360-a.degrees);
			
			firing = true;
			missleCounter++;
		}
		
		
		// With the defaults this gives three shots fireRate 1 second apart, then a 5 second sleep.
		// After it, FIREDELAY clears firing and returns to FOLLOWTARGET.
		if( missleCounter >= numOfMissiles ){
			setState( STATE_FIREDELAY, fireBurstInterval );
			missleCounter = 0;
		}
		
	}
	
	public void doFire(){
		// not nice, but this allows easier synk with animation
		fireAnimTime = 0.0f;
		fireWeapon();
		m_LastFireTime = Time.time;
	}
	
	public bool canFire(){
		// Time.time is in seconds, so fireRate is the minimum gap between shots, not a count of
		// shots per second.
		return ( ( Time.time -  m_LastFireTime) >= fireRate );
	}
	
	public void OnDie(){
		GameObject bigFire = ExplosionBehaivour.create( "Prefabs/bigExplosion", 0 );
		
		bigFire.transform.position = gameObject.transform.position;
		
		if( director != null )
			director.UnRegisterPlacedObject( gameObject );
		
		// The registration is removed at once; the object itself is destroyed 0.3 seconds later.
		Destroy(gameObject, 0.3f);
	}
	
	
	
	private float TurnModel(Vector3 vTarget)
	{
		Vector3 vectorToTarget = vTarget - gameObject.transform.position;
		// Bearing in degrees from +X toward +Z, shifted by -180; a target straight along +X gives
		// -180.
		angle = (float)(Math.Atan2(vectorToTarget.z, vectorToTarget.x) * 180 / Math.PI) - 180.0f;
		
		return angle;
	}
	
	
	public void setTurretDirection( float normAngle ){
		// Skips seeking the clip when the angle has not changed.
		if( m_lastAngle == normAngle)
			return;
		m_lastAngle = normAngle;
		
		int nextAnim = -1;
		
		// Eight 45-degree sectors centred on 0, 45, 90 and so on map to frames 7, 8, then 1 to 6;
		// 90 picks frame 1. A value exactly on a boundary, such as 22.5, falls through to the last
		// branch and keeps the previous frame.
		if( normAngle >= 0 && normAngle < 22.5f){
			nextAnim = 7;
		}else if( normAngle >= 337 && normAngle <= 361){
			nextAnim = 7;
		}else if( normAngle > 22.5 && normAngle < 67.5f ){
			nextAnim = 8;
		}else if( normAngle > 67.5 && normAngle < 112.5f ){
			nextAnim = 1;
		}else if( normAngle > 112.5 && normAngle < 157.5f){
			nextAnim = 2;
		}else if( normAngle > 157.5 && normAngle < 202.5f){
			nextAnim = 3;
		}else if( normAngle > 202.5 && normAngle < 247.5f){
			nextAnim = 4;
		}else if( normAngle > 247.5 && normAngle < 292.5f){
			nextAnim = 5;
		}else if( normAngle > 292.5 && normAngle < 337.5f){
			nextAnim = 6;
		}else{
			nextAnim = m_TargetAngleFrameId;
		}
		
		
		m_TargetAngleFrameId = nextAnim;
		sentry_top.gotoAndStop( m_TargetAngleFrameId );
	}
	
	
	public void poolReleaseObject(){
		// Returns this object to the prefab pool instead of destroying it.
		PrefabPoolBehaivour.instance.destroyObject( gameObject );
	}
	
}
