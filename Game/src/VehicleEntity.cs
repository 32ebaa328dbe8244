/*
 * Drives a player vehicle through a CharacterController. Each Update reads steering, eases the
 * steering and model angles, and moves by forward speed plus sideways dash and accumulated
 * gravity. It then snaps to the ground found by a downward raycast and animates a spring-like
 * roll, the shadow, the light colour and the turn sound. World hits either destroy the vehicle
 * (head-on within crashAngle) or deflect it with sparks, while Destroyer hits always destroy it.
 * Jump, land, pickup and start events queue afterburner states and tween the dash meter. Awake
 * calls the virtual Init last, after components, sparks and shadow exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Beltalix;

public class VehicleEntity : ControllableEntity
{
    public Material lightMaterial;
    public Texture2D leagueLogo;
    public Texture2D shipSprite;

    public Transform destroyedInstance;
    public Transform sparksInstance;
    public Transform sparksBurstInstance;

    public float boosterTimeMultiplier = 1.0f;
    public float speedGainMultiplier = 1.0f;

    public Transform groundRotator;
    public Transform rotatorY;
    public Transform model;

    private AfterburnerController _afterburnerController;

    public string id;
    public string unlockedBy = string.Empty;
    public int maxSpeed;
    public int classNum;
    public bool preOwn;
    public float scoreMultiplier = 1.0f;
    public int unlockScore;
    public int startSpeed;
    public float handling;
    public float gravityInhibitor = 1.0f;
    public int crashAngle = 20;
    private bool _isPaused;
    private bool _canGetInput = false;
    private bool _couldGetInput;
    private GameInternalState _gameState;

    public Transform shadowPrefab;
    private Transform _shadow;
    private Transform _shadowPlane;

    public RaycastHit hit;
    public LayerMask groundLayerMask;
    private Vector3 _groundPos = Vector3.zero;
    private bool _onGround;
    private float _distanceToGround;

    private float _maxVelocity;
    private float _currentVelocity;
    private Vector3 _oldVelocity;
    private float _horizontal;
    private Quaternion _slopeQuaternion;
    private Vector3 _actualVelocity = Vector3.zero;
    private Vector3 _gravity = Vector3.zero;

    private DashMeter _dashMeter;
    private float _dashTimer = 0.0f;
    private float _dashValue = 0.0f;
    private float _dashRecoveryTimer = 0.0f;

    private CharacterController _controller;

    private float _curveHorizontal;
    private float _steeringAngle = 0.0f;
    private float _modelAngle = 0.0f;
    private float _rollCurve;
    private float _rubberVelocityZ = 0.0f;

    private float _orgMaxAngle;
    private float _deadZone = 0.05f;
    private float _sensitivity = 2.0f;
    private float maxAngle = 45f;
    private float steeringEase = 5.0f;
    private float modelEase = 10.0f;

    private Transform _steeringTransform;

    private bool _hasShadow = false;
    private float _turnRoll = 0.0f;
    private Vector3 _savedVelocity;
    private Vector3 _savedAngularVelocity;

    public AudioClip[] smallCrashSounds;

    public AudioClip turnSound;
    private AudioSource _turnSoundSource;
    private float _soundTimer = 0.0f;

    private Color orgAmbient;
    private Color newAmbient;

    private Sparks _sparks;
    private float _sparkTimer;

    public Shader highQualityShader;
    public Shader lowQualityShader;

    private Quaternion _jumpPitchQuaternion = Quaternion.Euler(25.0f,0,0);
    private float _jumpPitchAcceleration = 0.0f;
    private void Awake()
    {
        _dashMeter = (DashMeter)GetComponent("DashMeter");
        _orgMaxAngle = maxAngle;

        _controller = (CharacterController)GetComponent("CharacterController");

        orgAmbient = Color.white;
        newAmbient = orgAmbient;

        _steeringTransform = new GameObject("SteeringTransform").transform;
        _steeringTransform.parent = transform;

        _afterburnerController = (AfterburnerController)GetComponent("AfterburnerController");

        // One sparks object is created and reused. Wall scrapes switch it on, and Update switches
        // it off 0.05 s after the last scrape.
        Transform sp = (Transform)Instantiate(sparksInstance);
        sp.parent = transform;
        _sparks = (Sparks)sp.GetComponent("Sparks");

        // Empties the dash meter immediately (time 0).
        TweenDashFill( 0.0f,0.0f );

        AddShadow();

        LowQualityShaderChanger shaderChanger = (LowQualityShaderChanger)gameObject.AddComponent( "LowQualityShaderChanger" );
        shaderChanger.material = model.renderer.material;
        shaderChanger.hqShader = highQualityShader;
        shaderChanger.lqShader = lowQualityShader;
        Init();
    }

    protected virtual void Init()
    {

    }

    /// <summary>
    /// Creates the shadow only on the first call and returns it; later calls return null, so use
    /// GetShadow to fetch the existing one. Child 0 of the prefab is the plane that Update
    /// stretches with roll.
    /// </summary>
    public Transform AddShadow()
    {
        if ( _hasShadow == false )
        {
            _shadow = (Transform)Instantiate(shadowPrefab);
            _shadow.parent = transform;
            _shadow.localScale = Vector3.one;

            _shadowPlane = _shadow.GetChild(0);

            _hasShadow = true;

            return _shadow;
        }

        return null;
    }

    public Transform GetShadow()
    {
        return _shadow;
    }

    private void Update()
    {
        if (_sparks != null)
        {
            // The sparks timer runs before the pause check, so sparks still switch off while
            // paused.
            _sparkTimer += Time.deltaTime;
            if (_sparkTimer > 0.05f)
            {
                _sparks.Off();
            }
        }

        if (_isPaused)
        {
            return;
        }

        if (_canGetInput)
        {
            _horizontal = GetSteeringInput(false);
        }
        else
        {
            // Without input, steering decays toward 0 at a rate of 3 per second.
            _horizontal = Mathf.Lerp(_horizontal, 0, DeltaTime() * 3);
        }

        float absHorizontal = Mathf.Abs(_horizontal);
        // Ease-out curve that keeps the sign: 0.5 becomes 1-0.25=0.75, and 1 stays 1. In the air,
        // steering is cut to 30%.
        _curveHorizontal = (1 - (1 - absHorizontal) * (1 - absHorizontal)) * Mathf.Sign(_horizontal);
        if (_onGround == false)
        {
            _curveHorizontal *= 0.3f;
        }

        // The steering limit shrinks linearly with speed and reaches 0 at 600; 5 degrees are then
        // added back. For example, 45 at speed 300 gives 22.5+5=27.5.
        maxAngle = _orgMaxAngle * (1 - Mathf.Min(600f, GetSpeed()) / 600f);
        maxAngle += 5; // prevent that car is to steer like a fly during boosts

        float rad = _curveHorizontal * maxAngle * Mathf.Deg2Rad;
        // Both angles chase the same target, scaled by handling, but the model angle eases twice
        // as fast (10 versus 5).
        _steeringAngle = Mathf.Lerp(_steeringAngle, rad, DeltaTime() * (steeringEase * handling));
        _modelAngle = Mathf.Lerp(_modelAngle, rad, DeltaTime() * (modelEase * handling));

        // Steering starts from the slope orientation and turns by _steeringAngle (radians) around
        // its up axis.
        _steeringTransform.rotation = _slopeQuaternion;
        _steeringTransform.RotateAround(_steeringTransform.up, _steeringAngle);
        Vector3 steeringForward = _steeringTransform.forward;

        // Speed eases toward the value from SetMaxVelocity; SetSpeed overrides it directly.
        _currentVelocity = Mathf.Lerp(_currentVelocity, _maxVelocity, DeltaTime() * 2);

        // This is a per-frame displacement, already multiplied by frame time: forward speed along
        // the steering direction plus the sideways dash set through SetBumpDir.
        _actualVelocity = (steeringForward * _currentVelocity + transform.right * _dashValue) * DeltaTime();

       
        rotatorY.transform.localRotation = Quaternion.identity;
        
        
        // Visual yaw only, at 30% of the model angle.
        rotatorY.transform.RotateAroundLocal(Vector3.up, _modelAngle * 0.3f);

        // Cubic ease-out for roll: 0.5 becomes 1-0.125=0.875.
        _rollCurve = (1 - (1 - absHorizontal) * (1 - absHorizontal) * (1 - absHorizontal)) * Mathf.Sign(_horizontal);

        if (_onGround == false)
        {
            _rollCurve *= 0.5f;
        }

        // Roll from a wall scrape (±1) decays and is cut to 0 below 0.2. While it is nonzero, it
        // replaces the steering roll.
        _turnRoll = Mathf.Lerp(_turnRoll, 0, DeltaTime() * (5f * handling));
        if (Mathf.Abs(_turnRoll) < 0.2f)
        {
            _turnRoll = 0f;
        }

        if (_turnRoll != 0)
        {
            _rollCurve = _turnRoll;
        }

        // Maps the Euler z angle into -180..180 so it compares with the signed target.
        float angle = model.transform.localRotation.eulerAngles.z;
        if (angle > 180)
        {
            angle -= 360;
        }

        // Target roll in degrees. With a turnRoll of 1, _rollCurve is also 1, so the target is
        // -(1+1)*30=-60.
        float value = -(_rollCurve + _turnRoll) * 30;
        float deltaAngle = Mathf.DeltaAngle(value, angle);
        // Spring: velocity gains 550 deg/s² in the direction of the angle difference and is damped
        // by 0.79 per frame within 16 degrees. Once the velocity is slow and the angle is within 2
        // degrees, the model snaps exactly to the target.
        _rubberVelocityZ += Mathf.Sign(deltaAngle) * 550 * Time.deltaTime;

        if (Mathf.Abs(deltaAngle) < 16)
        {
            _rubberVelocityZ *= 0.79f;
        }

        if (Mathf.Abs(_rubberVelocityZ) < 0.5f && Mathf.Abs(deltaAngle) < 2)
        {
            model.transform.localRotation = Quaternion.Euler(0, 0, value);
        }
        else
        {
            model.transform.RotateAroundLocal(Vector3.forward, -(_rubberVelocityZ * Mathf.Deg2Rad) * Time.deltaTime);
        }

        if (_onGround)
        {
            // Accumulated fall speed resets on contact. In the air it grows by gravity divided by
            // gravityInhibitor.
            _gravity = Vector3.zero;
        }
        else
        {
            float n = 1f / gravityInhibitor;
            _gravity += Physics.gravity * n * DeltaTime();
        }

        // _gravity acts as a velocity, so it is multiplied by frame time again here.
        Vector3 motion = _actualVelocity + _gravity * DeltaTime();

        _controller.Move(motion);

        // The ray starts 20 units above the predicted next position and casts down against
        // groundLayerMask only.
        Vector3 pos = transform.position + Vector3.up * 20 + _actualVelocity;
        _groundPos = Vector3.zero;

        if (Physics.Raycast(pos, (-Vector3.up), out hit, Mathf.Infinity, groundLayerMask))
        {
            _groundPos = new Vector3(transform.position.x, hit.point.y, transform.position.y);
        }
        // With nothing below, the distance is to height 0.
        _distanceToGround = _groundPos.y - transform.position.y;


        // Within 0.4 below the ground, or at y of 0.1 or less, the vehicle snaps to ground height
        // and aligns to the hit normal. EnterGround runs only on the transition. A distance of
        // exactly -0.4 matches neither branch.
        if (_distanceToGround > -0.4f || transform.position.y <= 0.1f)
        {
            _distanceToGround = 0;
            transform.position = new Vector3(transform.position.x, _groundPos.y, transform.position.z);
            _slopeQuaternion = Quaternion.FromToRotation(Vector3.up, hit.normal) * transform.rotation;
            
            if (_onGround == false)
            {
                EnterGround();
                _onGround = true;
            }
        }
        else if (_distanceToGround < -0.4f)
        {
            if (_onGround)
            {
                LeaveGround();
                _onGround = false;
            }

            // Airborne pitch builds faster at low speed, using 200-speed with a floor of 20. Its
            // square sets how fast the slope eases toward the 25-degree nose pitch. At speed 100
            // it grows by 100*dt*0.005 per frame.
            _jumpPitchAcceleration += Mathf.Max(20.0f,200.0f-GetSpeed())* DeltaTime()*0.005f;
            float slerpLim = _jumpPitchAcceleration*_jumpPitchAcceleration;
            _slopeQuaternion = Quaternion.Lerp(_slopeQuaternion, _jumpPitchQuaternion, slerpLim * DeltaTime());
        }

        // The ground rotator follows only when it is less than 80 degrees away from the target.
        if( Quaternion.Angle(groundRotator.rotation, _slopeQuaternion) < 80.0f)
        {
            groundRotator.rotation = Quaternion.Lerp(groundRotator.rotation, _slopeQuaternion, DeltaTime() * 40.0f);
        }

        // Dash decays at 6 per second. The dash timer counts down only after the recovery timer
        // has run out, and it never goes below 0.
        _dashValue = Mathf.Lerp(_dashValue, 0, DeltaTime() * 6);
        _dashRecoveryTimer -= DeltaTime();

        if (_dashRecoveryTimer <= 0)
        {
            _dashTimer -= DeltaTime();
            _dashTimer = Mathf.Max(0, _dashTimer);
        }

        // The light colour moves toward newAmbient faster at higher speed.
        lightMaterial.color = Color.Lerp(lightMaterial.color, newAmbient, Time.deltaTime * (_currentVelocity/3));

        if (_shadow != null)
        {
            // Offsets the shadow by -y so that it sits at world height 0 under the vehicle.
            _shadow.localPosition = new Vector3(0, -transform.position.y, 0);

            _shadow.localRotation = rotatorY.localRotation;

            // Roll narrows and shifts the plane. A 40-degree roll gives 0.2, so the width becomes
            // 0.8 and the offset 0.2.
            float shadowAngle = Mathf.DeltaAngle(0, model.rotation.eulerAngles.z) / 200;
            _shadowPlane.localScale = new Vector3(1 - Mathf.Abs(shadowAngle), 1, 1);
            _shadowPlane.localPosition = new Vector3(shadowAngle, 0, 0);
        }

        UpdateEngineSounds();
        // Subclass hooks run after all base movement for the frame.
        UpdateLoop();
    }

    public virtual void UpdateLoop()
    {
    }

    public void TweenDashFill(float fill, float time)
    {
        TweenDashFill( fill, time, 0.0f );
    }

    public void TweenDashFill(float fill, float time, float delay)
    {
        _dashMeter.Tween(fill, time, delay);
    }

    void LateUpdate()
    {
        // Keeps the last frame's displacement for the debris impulse in VehicleDestruction.
        _oldVelocity = _actualVelocity;
    }

    private void EnterGround()
    {
        // ExitJump fires only if the slope rotation is exactly identity at touchdown.
        if ( _slopeQuaternion == Quaternion.identity)
        {
            GameEventManager.ExitJump();
        }

        // Only landings above speed 10 produce sparks and camera shake.
        if (GetSpeed() > 10)
        {
            SparksBurst(true);
            FollowCam2D.Instance.Shake(0.4f, 0.3f);
        }
    }

    private void LeaveGround()
    {

    }

    /// <summary>
    /// A local burst follows the vehicle. A world burst is left unparented, so it stays active when
    /// the vehicle is deactivated.
    /// </summary>
    private void SparksBurst(bool isLocal)
    {
        Transform t = (Transform)Instantiate(sparksBurstInstance);
        if (isLocal)
        {
            t.parent = transform;
            t.localPosition = new Vector3(0, 0.3f, 1.5f);
        }
        else
        {
            t.position = transform.position + new Vector3(0, 0.8f, 1.5f);
        }
    }

    private void UpdateEngineSounds()
    {
        _soundTimer += Time.deltaTime;
        // The looping turn sound is created lazily after 0.1 s, and only while sound is not muted.
        // It then persists.
        if (_soundTimer > 0.1 && _turnSoundSource == null && AudioManager.Instance.IsSoundMuted() == false)
        {
            GameObject container = new GameObject("TurnSound");
            container.transform.parent = transform;
            _turnSoundSource = (AudioSource)container.AddComponent("AudioSource");
            _turnSoundSource.clip = turnSound;
            _turnSoundSource.loop = true;
            _turnSoundSource.Play();
        }

        if (_turnSoundSource != null)
        {
            // Volume peaks at 0.3 at full steering. Pitch stays within 0.7..1.
            _turnSoundSource.volume = Mathf.Abs(_curveHorizontal * 0.75f) * 0.4f;
            _turnSoundSource.pitch = Mathf.Clamp(Mathf.Abs(_curveHorizontal * 1f), 0.7f, 1f);
        }
    }

    private void OnControllerColliderHit( ControllerColliderHit hit )
    {
        // A normal other than exactly up excludes flat floor contacts.
        if (hit.gameObject.tag == "World" && hit.normal != Vector3.up)
        {
            // This is the angle between the vector from the hit point to the controller centre and
            // -forward. Below crashAngle (20 by default) the hit counts as head-on and destroys
            // the vehicle; a wider angle is treated as a scrape.
            float angle = Vector3.Angle(transform.position + _controller.center - hit.point, -Vector3.forward);
            float side = (transform.position + _controller.center - hit.point).x;
            if (angle < crashAngle)
            {
                VehicleDestruction(hit.point, hit.normal);
            }
            else
            {
                _steeringAngle = 0;
                _modelAngle = 0;

                // Kicks the roll spring to ±1 depending on which side was hit.
                _turnRoll = Mathf.Sign(side) * 1;

                float sign = Mathf.Sign(-Mathf.Sign(transform.position.x - hit.point.x));
                _sparks.transform.localPosition = new Vector3(0, 1.3f, -0.5f) + model.transform.right * (sign * (_controller.radius - 0.2f));
                _sparks.transform.rotation = transform.rotation;
                // Resetting the timer keeps the sparks on until 0.05 s after the last scrape.
                _sparkTimer = 0.0f;
                _sparks.transform.localRotation = Quaternion.Euler(0, 20 * sign, 0);
                _sparks.On();

                FullScreenNoise.Instance.Activate();
                GameEventManager.Hit();
            }
        }

        // Destroyer objects destroy the vehicle whatever the angle.
        if (hit.gameObject.tag == "Destroyer")
        {
            VehicleDestruction(hit.point, hit.normal);
        }
    }

    private void VehicleDestruction(Vector3 pos, Vector3 normal)
    {
        // Debris spawns five frames' displacement behind the hit point.
        Vector3 newPos = pos - _actualVelocity*5;
        Transform clone = (Transform)Instantiate(destroyedInstance, newPos, groundRotator.transform.rotation);

        // Resets the ambient target only if the vehicle is on the ground.
        SetShadowValue(0);

        foreach (Transform child in clone)
        {
            if (child.rigidbody != null)
            {
                // The force is mass*(displacement/2)/dt². For example, a displacement of 0.5 at dt
                // 0.02 gives 0.25/0.0004=625 per unit mass.
                child.rigidbody.AddForce(child.rigidbody.mass * (_oldVelocity / 2 / DeltaTime() / DeltaTime()));
                child.rigidbody.AddExplosionForce(500, pos, 100);
                child.SendMessage("SetSounds", smallCrashSounds);
            }
        }

        SparksBurst(false);

        GameEventManager.VehicleDestroyed(this, pos, normal, _controller.velocity);
        // Deactivating the vehicle also triggers OnDisable, which resets the light colour.
        gameObject.SetActiveRecursively(false);
        GameObject.Find("CameraContainer").SendMessage("ResetTarget");
    }

    public void SetMaxVelocity(float speed)
    {
        _maxVelocity = speed;
    }

    private float GetSteeringInput(bool useLowPass)
    {
        // Called before the input check, so the helper updates even when input is blocked.
        AccelerationHelper.OnUpdate();
        if (_canGetInput == true)
        {
            if (AccelerationHelper.Acceleration != Vector3.zero)
            {
                float returnValue = 0;
                Vector3 usedAcceleration = AccelerationHelper.Acceleration;
                if (useLowPass)
                {
                    usedAcceleration = AccelerationHelper.LowPassFilter(AccelerationHelper.LastAcceleration, AccelerationHelper.Acceleration, 0.8f);
                }

                // Sensitivity 2 doubles the tilt, and the 0.05 dead zone is then removed. For
                // example, x=0.3 gives 0.6, then 0.55. Values at or inside ±0.05 give 0.
                returnValue = usedAcceleration.x * _sensitivity;

                if (returnValue > -_deadZone && returnValue < _deadZone)
                {
                    returnValue = 0;
                }
                else if (returnValue > _deadZone)
                {
                    returnValue -= _deadZone;
                }
                else if (returnValue < -_deadZone)
                {
                    returnValue += _deadZone;
                }


                returnValue = Mathf.Clamp(returnValue, -1, 1);
                return returnValue;
            }
            else
            {
                // Keyboard input gets no dead zone, so half of the axis already reaches the ±1
                // clamp.
                float returnValue = Input.GetAxis("Horizontal") * _sensitivity;
                returnValue = Mathf.Clamp(returnValue, -1, 1);
                return returnValue;
            }

        }
        return 0;
    }

    public virtual void OnPickup()
    {
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.BOOST, 0);
    }

    public virtual void OnJump()
    {
        // Clearing the queue drops pending afterburner states. A jump boosts, empties the dash
        // over 0.1 s, and turns the afterburner off after 0.6 s.
        _afterburnerController.ClearQueue();
        _jumpPitchAcceleration = 0f;
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.BOOST, 0);
        TweenDashFill(0, 0.1f);
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.OFF, 0.6f);
    }

    public virtual void OnLand()
    {
        // A landing turns the afterburner off, refills the dash over 0.8 s, then turns it on and
        // boosts.
        _afterburnerController.ClearQueue();
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.OFF, 0);
        TweenDashFill(1, 0.8f);
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.ON, 0.35f);
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.BOOST, 0.4f);
    }

    public void OnSetup(float delay)
    {
        StartCoroutine(InternalStartup(delay));
    }

    private IEnumerator InternalStartup(float delay)
    {
        uDebug.Info("InternalStartup 1");
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.OFF, 0);
        TweenDashFill(0, 0);
        yield return new WaitForSeconds(0.01f);
        uDebug.Info("InternalStartup 2");
        // The 6 s fill starts 0.5 s before the delay ends, never below 0: a delay of 3 starts it
        // at 2.5 s.
        TweenDashFill(1, 6, Mathf.Max(0, delay - 0.5f));
    }

    public void OnStart()
    {
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.ON, 0);
        _afterburnerController.AddToQueue(AfterburnerController.TYPE.BOOST, 0.05f);
    }

    public void SetBumpDir(float val)
    {
        _dashValue = val;
    }

    public void SetShadowValue(float sv)
    {
        if ( _onGround )
        {
            // On the ground, sv scales brightness down to 20% at sv=1. In the air the call is
            // ignored.
            newAmbient = orgAmbient * (1f-sv*0.8f);
        }
    }

    public bool IsOnGround()
    {
        return _onGround;
    }

    public void SetGameState(GameInternalState state)
    {
        _gameState = state;
    }

    public Vector3 GetRotatorPosition()
    {
        return new Vector3(groundRotator.position.x, groundRotator.position.y, groundRotator.position.z);
    }

    private float DeltaTime()
    {
        // Returns 0 while paused, freezing every eased value that uses it.
        if (_isPaused)
        {
            return 0;
        }

        return Time.deltaTime;
    }

    public void SetPaused(bool pPaused)
    {
        // Repeated calls with the same state change nothing. The input flag saved on pause is
        // restored on resume.
        if (pPaused && !_isPaused)
        {
            _couldGetInput = _canGetInput;
            _canGetInput = false;
            _isPaused = true;
        }

        if (!pPaused && _isPaused)
        {
            _canGetInput = _couldGetInput;
            _isPaused = false;
        }
    }

    public void SetSpeed(float speed)
    {
        // Stored at half the given value. GetSpeed returns that half, and GetFakeSpeed returns ten
        // times it.
        _currentVelocity = speed / 2;
    }

    public float GetSpeed()
    {
        return _currentVelocity;
    }

    public float GetFakeSpeed()
    {
        return _currentVelocity * 10;
    }

    public float GetSideSpeed()
    {
        return _controller.velocity.x;
    }

    public float GetSteeringValue()
    {
        return _curveHorizontal;
    }

    public void SetCanGetInput(bool onoff)
    {
        _canGetInput = onoff;
    }

    private void OnDisable()
    {
        ResetMe();
    }

    void OnDestroy()
    {
        ResetMe();
    }

    private void OnApplicationQuit()
    {
        ResetMe();
    }
    /// <summary>
    /// Returns the light material to white when the vehicle is disabled, destroyed or the
    /// application quits.
    /// </summary>
    void ResetMe()
    {
        lightMaterial.color = Color.white;
    }

    public virtual void HidePerk()
    {
    }
}
