/*
 * Runs the life of a pooled projectile. It filters trigger contacts and sends a Damage message to
 * objects tagged zombieDrone. It hands itself back to PrefabPoolBehaivour either on a hit or once
 * totalTime passes maxTime. releaseObject switches off the behaviour, clip, renderer and collider
 * instead of destroying the object, and the static initFromPool switches them back on and resets
 * the timer and speed. Each reuse therefore needs the pair of calls in that order.
 */
using UnityEngine;

public class ProjectileBehaviour : MonoBehaviour
{
    public float speed = 5f;
    public float defaultSpeed = 5f;
    public bool isEnemy;
    public float damageAmount = 1f;
    public GameObject owner;
    public Vector3 ownerLastPosition;
    public Vector3 dir;
    public bool destoryHack = true;
    public string hitSfx;
    public string destroySfx;
    public bool useObjectPool = true;
    public static bool registeredObjectPool;
    public float totalTime;
    public float maxTime = 3f;
    public float ownerDamageScale = 0.1f;
    
    public virtual void Start()
    {
        MovieClipBehaviour _behaviour = GetComponent<MovieClipBehaviour>();
        
        if (_behaviour)
        {
            _behaviour.staticRemoveOnStart = true;
        }
        
        if (owner)
        {
            ownerLastPosition = owner.transform.position;
        }
        
        if (!registeredObjectPool)
        {
            registeredObjectPool = true;
        }
      
        // Captured once so that initFromPool can undo any speed change made during a flight.
        defaultSpeed = speed;
    }
    
    public void FixedUpdate()
    {
        // Counts only while the behaviour is enabled, since releaseObject disables it; with a 0.02
        // s step and maxTime 3 the release comes after about 150 steps.
        totalTime += Time.fixedDeltaTime;
        
        if (totalTime > maxTime)
        {
            releaseObject();
        }
    }
    
    public virtual void OnTriggerEnter(Collider r)
    {
        if (isEnemy)
        {
            if ((r == null) || (r.gameObject == null) || (r.gameObject == owner) || (r.gameObject == base.gameObject) || (r.tag == "Projectile") || (r.tag == "Pickup") || (r.tag == "Trigger"))
            {
                return;
            }
        }
        else
        {
            // A player-side projectile also skips anything tagged Player, while an enemy one may
            // reach it.
            if ((r == null) || (r.gameObject == null) || (r.gameObject == owner) || (r.gameObject == base.gameObject) || (r.tag == "Projectile") || (r.tag == "Pickup") || (r.tag == "Trigger") || (r.tag == "Player"))
            {
                return;
            }
            
            // A player-side projectile is released without dealing damage when it touches a
            // PlayerDeployment.
            if (r.tag == "PlayerDeployment")
            {
                this.releaseObject();
                return;
            }
        }
        
        OnCollideWithTarget(r);
    }
    
    public virtual void OnCollideWithTarget(Collider r)
    {
        // Contacts with any other tag are ignored and the projectile keeps going.
        if (r.tag != "zombieDrone")
        {
            return;
        }
       
        DamageInfo _info = new DamageInfo();
        
        _info.causeOwnerObject = owner;
        _info.causeObject = base.gameObject;
        _info.damageAmount = damageAmount;
        
        if (_info.causeObject == r.gameObject)
        {
            _info.damageAmount *= ownerDamageScale;
        }
        
        // DontRequireReceiver lets the hit go through quietly when the target has no Damage
        // method.
        r.gameObject.SendMessage("Damage", _info, SendMessageOptions.DontRequireReceiver);
        
        releaseObject();
    }
    
    public virtual void OnBulletDestroy()
    {
    }
    
    public virtual void releaseObject()
    {
        GameObject _gameObject = gameObject;
        // The object stays active in the pool; the steps below only switch off its parts so it
        // stops updating, drawing and colliding.
        PrefabPoolBehaivour.instance.releaseObject(_gameObject);
        ProjectileBehaviour _behaviour = _gameObject.GetComponent<ProjectileBehaviour>();
        
        if (_behaviour)
        {
            _behaviour.enabled = false;
        }
        
        MovieClipBehaviour _clip = _gameObject.GetComponent<MovieClipBehaviour>();
        
        if (_clip)
        {
            _clip.enabled = false;
        }
        
        MeshRenderer _renderer = _gameObject.GetComponent<MeshRenderer>();
        
        if (_renderer)
        {
            _renderer.enabled = false;
        }
        
        if (_gameObject.collider)
        {
            _gameObject.collider.enabled = false;
        }
    }
    
    public static void initFromPool(GameObject bulletObj)
    {
        ProjectileBehaviour _behaviour = bulletObj.GetComponent<ProjectileBehaviour>();
        
        if (_behaviour)
        {
            _behaviour.enabled = true;
            // Resetting the timer gives each reuse a fresh maxTime lifetime.
            _behaviour.totalTime = 0f;
            _behaviour.speed = _behaviour.defaultSpeed;
        }
        
        MovieClipBehaviour _clip = bulletObj.GetComponent<MovieClipBehaviour>();
        
        if (_clip)
        {
            _clip.enabled = true;
        }
        
        MeshRenderer _renderer = bulletObj.GetComponent<MeshRenderer>();
        
        if (_renderer)
        {
            _renderer.enabled = true;
        }
        else
        {
            // With the default SendMessage options, Unity logs an error if no component on the
            // object handles OnInitFromPool.
            bulletObj.SendMessage("OnInitFromPool");
        }
        
        if (bulletObj.collider)
        {
            bulletObj.collider.enabled = true;
        }
    }
}
