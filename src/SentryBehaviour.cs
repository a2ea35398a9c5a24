/*
 * Drives a fixed rocket turret. Each physics step, DetectTarget casts an unlimited ray along the
 * firing axis against zombieLayerMask and stretches the beam child to the hit distance. Once a
 * collider tagged zomtrigger is hit, Fire plays the inner cannon clip, spawns one rocket prefab
 * aimed along that axis, waits two seconds and restarts detection. The two coroutines hand control
 * back and forth through _targetFound. Start must finish first, since it fills the direction
 * values, the beam and the clips that both coroutines use.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using System.Collections;
using UnityEngine;

public class SentryBehaviour : MonoBehaviour
{
    /// <summary>
    /// Directions are numbered from 1 because they double as MovieClip frame numbers for
    /// gotoAndStop and, minus one, as indices into _beamPositionArray.
    /// </summary>
    const int DIR_N=1;
    const int DIR_E=2;
    const int DIR_S=3;
    const int DIR_W=4;
    
    public LayerMask         zombieLayerMask;
    public string            projectile               = "projectile_rocket";
    
    private int              _sentryAngle;
    private int              _sentryBeamAngle;
    private int              _rocketVisualAngle;
    private Vector3          _rocketMovementAngle;

    private GameObject       _gfx;
    private GameObject       _beam;
    private MovieClip        _mcb;
    private MovieClip        _innerCannonMcb;
    private bool             _targetFound;

    
    /// <summary>
    /// Beam offsets in N, E, S, W order; Start picks one with _sentryAngle - 1, so DIR_W reads
    /// index 3.
    /// </summary>
    private Vector3[]        _beamPositionArray =     new Vector3[]{     new Vector3( 0.32f, 0.097f, -4.6f),     // N
                                                                        new Vector3(-0.014533039f, -0.15412369f, 1f),     // E 
                                                                        new Vector3(-0.540025f, -0.12697526f, -1.4525776E-06f),   // S 

                                                                        new Vector3(-0.10005289f, .26433229f, -3.7102352E-06f)    // W 
                                                                  };                
    void Awake()
    {
        // Set before Start reads it; SetAngle has an empty body, so the sentry always faces west.
        _sentryAngle = DIR_W;
    }
    
    void Start()
    {
        // setup rotation angle for cannon and beam rotation angle.
        switch (_sentryAngle)
        {
            case DIR_N:
            {
                _rocketVisualAngle = 270;
                _sentryBeamAngle = 0;
                _rocketMovementAngle = Vector3.forward;
                break;
            }
                
            case DIR_E:
            {
                _rocketVisualAngle = 0;
                _sentryBeamAngle = 270;
                _rocketMovementAngle = Vector3.right;
                break;
            }
                
            case DIR_S:
            {
                _rocketVisualAngle = 90;
                _rocketMovementAngle = Vector3.back;
                _sentryBeamAngle = 180;
                break;
            }
                
            case DIR_W:
            {
                // West: the rocket travels along Vector3.left, its model is turned 180 degrees
                // about y, and the beam is rotated 90 degrees about z.
                _rocketVisualAngle = 180;
                _rocketMovementAngle = Vector3.left;
                _sentryBeamAngle = 90;
                break;
            }
        }

        _beam                   = transform.FindChild("beam").gameObject;
        _beam.transform.localPosition = _beamPositionArray[_sentryAngle-1];
        Vector3 _beamAngle = _beam.transform.eulerAngles;
        // Only the z rotation is replaced; the beam keeps its x and y angles.
        _beamAngle.z = _sentryBeamAngle;
        _beam.transform.eulerAngles = _beamAngle;

        _gfx                    = transform.FindChild("gfx").gameObject;
        _mcb                    = _gfx.GetComponent<MovieClipBehaviour>().movieClip;
        // The base clip shows one frame per direction, so west shows frame 4.
        _mcb.gotoAndStop(_sentryAngle);                                             // bottom gfx angle.
        _innerCannonMcb         = (MovieClip)_mcb.getChildAt(0);
        _innerCannonMcb.gotoAndStop(1);                                             // top mcb angle.
        // Non-looping so that play() in Fire runs the cannon animation once.
        _innerCannonMcb.looping = false;                                            // stop running animation

        _targetFound            = false;
        // Started by name so the string-based StopCoroutine in DetectTarget can refer to it.
        StartCoroutine("DetectTarget");
    }

    void SetAngle(int dir)
    {
    }
    
    IEnumerator DetectTarget()
    {
        while (!_targetFound)
        {
            RaycastHit hit;
            // The ray has no distance limit and only hits colliders on the layers in the layer mask.
            if (Physics.Raycast(transform.position, _rocketMovementAngle, out hit, Mathf.Infinity, zombieLayerMask))
            {
                if (hit.collider.CompareTag("zomtrigger"))     
                {
                    _targetFound = true;
                }
                Vector3 beamScale = _beam.transform.localScale;
                // The beam is stretched on every hit, target or not; a hit 6 units away gives a y
                // scale of -6. With no hit, the beam keeps its last length.
                beamScale.y = -hit.distance;
                _beam.transform.localScale = beamScale;
                Debug.DrawLine(transform.position, hit.point);
            }
            // One ray per physics step until a zomtrigger collider is hit.
            yield return new WaitForFixedUpdate();
        }

        StopCoroutine("DetectTarget");
        StartCoroutine("Fire");
    }

    IEnumerator Fire()
    {
        _innerCannonMcb.play();
        fireWeapon();
        // Limits the turret to at most one rocket per two seconds, plus the wait for the next scan
        // step.
        yield return new WaitForSeconds(2);
        
        _targetFound = false;
        // Back to the cannon's first frame so the next shot replays the clip from the start.
        _innerCannonMcb.gotoAndStop(1);
        StartCoroutine("DetectTarget");
    }

    public void fireWeapon()
    {
        // -- Firing the Rocket...
        GameObject     projectileObject = null;
        
        // The rocket is created new rather than taken from the pool.
        projectileObject         = (GameObject)Instantiate(Resources.Load("prefabs/" + projectile));
        projectileObject.transform.position      = transform.position;

        Vector3    _visualAngle               = projectileObject.transform.eulerAngles;
        // Tilts the model -90 degrees on x and turns it by _rocketVisualAngle about y.
        _visualAngle                    = new Vector3(-90, _rocketVisualAngle, 0);
        projectileObject.transform.eulerAngles   = _visualAngle;
        
        ProjectileBehaviour _projectileBehavior = projectileObject.GetComponent<ProjectileBehaviour>();
        // The prefab must carry a ProjectileBehaviour; its dir is the same axis the sentry scans.
        _projectileBehavior.dir = _rocketMovementAngle;
    }
}
