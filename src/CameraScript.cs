/*
 * Drives the game camera. Each LateUpdate moves the camera and eases its orthographic size
 * according to CameraBehavior, using bounds and sizes from the active map data. The camera can
 * track the players' average position, boss entities, a door-transition target, a minimap offset
 * or a fixed character-selection framing. A small state machine run from Update switches between
 * an idle none state and an animate state, which plays Animator clips requested through
 * DoCameraAnimation; the request's priority blocks weaker requests until the clip ends. While a
 * clip carries a zoom point, ZoomPos is blended into the follow target and the size calculation.
 * The sub and night child cameras are kept at the same size, and the class also spawns effects,
 * applies weather and lightning, and swaps the culling mask.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraScript : MonoBehaviour
{
    /// <summary>
    /// Only none and animate have handlers. invalid is the default value of _AnimState before the
    /// first update, and the code also sets it during a repeat so the re-entry is seen as a change.
    /// repeat is a pending marker meaning re-enter the current state.
    /// </summary>
    protected enum eAnimState
    {
        invalid = 0,
        repeat,

        none,
        animate
    }

    /// <summary>
    /// Pending state request. It starts at none while _AnimState starts at invalid, so the first
    /// Update enters none, which resets z, priority and the Animator.
    /// </summary>
    protected eAnimState _AnimStateNew = eAnimState.none;

    public enum eCameraBehavior
    {
        do_nothing = 0,

        follow_players = 100,
        door_exit = 200,
        door_enter = 300,
        minimap = 400,
        character_selection = 500,
        follow_boss = 600,
    }

    public eCameraBehavior CameraBehavior = eCameraBehavior.follow_players;

    /// <summary>
    /// Compared numerically in DoCameraAnimation, so only the order of these values matters: a
    /// request below the active priority is dropped.
    /// </summary>
    public enum eCameraAnimationPriority
    {
        nothing = 0,

        knocked = 100,
        bigger_than_knocked = 110,
        spell = 200,

        execution = 1000,

        last_enemy_die = 10000,

        highest = 20000,
    }

    [System.Serializable]
    public class EffectProperty
    {
        public string EffectID;
        public GameObject EffectPrefab;
        /// <summary>
        /// Negative means no duration was set. PlayEffect then writes 10 back into this entry, so
        /// later plays of the same effect reuse 10 seconds.
        /// </summary>
        public float DurationInSec = -1f;
    }

    public EffectProperty[] _Effects;

    private Camera _Camera;
    private Animator _Animator;
    [HideInInspector]
    public Vector3 _InitPos;
    private int _InitCullingMask;
    
    /// <summary>
    /// Filled by SetCameraBehavior: the door target, and the camera position at the moment of the
    /// switch, which the door_exit blend starts from.
    /// </summary>
    private Vector3 TargetPosition = Vector3.zero;
    private Vector3 FromPosition = Vector3.zero;
    /// <summary>
    /// Door-exit blend factor from 0 to 1. Its per-second rate InterpolationDelta grows by 0.1
    /// every frame, so the move speeds up.
    /// </summary>
    private float Interpolation;
    private float InterpolationDelta;

    /// <summary>
    /// Zoom point from the current camera animation. Vector3.zero is treated as no zoom, so a zoom
    /// point exactly at the origin is ignored everywhere.
    /// </summary>
    private Vector3 ZoomPos;

    /// <summary>
    /// Half-height and half-width of the view at startup size. LateUpdate uses them to widen or
    /// narrow the allowed centre range when the size changes.
    /// </summary>
    private float ExtentYDefault;
    private float ExtentXDefault;

    protected eAnimState _AnimStatePrev;
    protected eAnimState _AnimState;

    private string WeatherAudioSoundID = string.Empty;
    private Camera _SubCamera;
    private Camera _NightCamera;
    private Animator _SubCameraAnimator;

    protected eCameraAnimationPriority _CameraAnimationPriority;

    /// <summary>
    /// Animator state hashes are computed once. Update_animate compares them with the current clip,
    /// and Enter_none plays the none state by hash.
    /// </summary>
    private static int _Hash_none = Animator.StringToHash("none");
    private static int _Hash_fade_out = Animator.StringToHash("fade_out");

    /// <summary>
    /// Caches components and children before any Update, because LateUpdate, SetWeather and
    /// DoLightning use them directly.
    /// </summary>
    private void Awake()
    {
        _InitPos = transform.position;
        _Camera = GetComponent<Camera>();
        _InitCullingMask = _Camera.cullingMask;
        _Animator = GetComponent<Animator>();

        // Includes inactive children, so a night camera that starts disabled is still found. If
        // several children share a name, the last one found wins.
        Transform[] children = transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in children)
        {
            if (child.gameObject.name == "sub_camera")
            {
                _SubCamera = child.gameObject.GetComponent<Camera>();
                _SubCameraAnimator = child.gameObject.GetComponent<Animator>();
            }

            else if (child.gameObject.name == "night_camera")
            {
                _NightCamera = child.gameObject.GetComponent<Camera>();
            }
        }

        ExtentYDefault = _Camera.orthographicSize;
        // Horizontal half-extent derived from the aspect ratio. For example, a size of 5 on a
        // 1920x1080 screen gives 5 * 1920 / 1080 ≈ 8.89.
        ExtentXDefault = ExtentYDefault * Screen.width / Screen.height;

        CalculateCameraSizeInWorldCoords();
    }

    //----------------------------------------------------------------
    private float FollowPlayersSmoothMultiplier = 5f;

	private void Start()
    {
    }

    private void Update()
    {
        UpdateAnimStateMachine();
    }

    //----------------------------------------------------------------
    private void SetAnimStateInternal(eAnimState state)
    {
        _AnimStateNew = state;
        if (_AnimStateNew == _AnimState)
        {
            _AnimStateNew = eAnimState.repeat;
        }
    }

    //----------------------------------------------------------------
    private void SetAnimState(eAnimState state)
    {
        SetAnimStateInternal(state);
        UpdateAnimStateNew(true);
    }

    //----------------------------------------------------------------
    protected void UpdateAnimStateNew(bool exitAnimState)
    {
        if (_AnimState != _AnimStateNew)
        {
            if (exitAnimState)
            {
                UpdateAnimState(_AnimState, false, false, true);
            }

            if (_AnimStateNew == eAnimState.repeat)
            {
                _AnimStateNew = _AnimState;
                _AnimState = eAnimState.invalid;
            }

            UpdateAnimState(_AnimStateNew, true, false, false);
        }
    }

    //----------------------------------------------------------------
    protected void UpdateAnimStateMachine()
    {
        UpdateAnimStateNew(true);
        UpdateAnimState(_AnimState, true, true, true);
        UpdateAnimStateNew(false);
    }

    //----------------------------------------------------------------
    private void UpdateAnimState(eAnimState animState, bool enter, bool update, bool exit)
    {
        switch (animState)
        {
            case eAnimState.none:
                {
                    if (enter)
                    {
                        Enter_none();
                    }
                    if (update)
                    {
                        Update_none();
                    }
                    if (exit)
                    {
                        Exit_none();
                    }
                }
                break;

            case eAnimState.animate:
                {
                    if (enter)
                    {
                        Enter_animate();
                    }
                    if (update)
                    {
                        Update_animate();
                    }
                    if (exit)
                    {
                        Exit_animate();
                    }
                }
                break;
        }
    }

    //----------------------------------------------------------------
    protected bool OnAnimStateEnter()
    {
        if (_AnimState != _AnimStateNew)
        {
            _AnimStatePrev = _AnimState;
            _AnimState = _AnimStateNew;
            return true;
        }

        return false;
    }

    //----------------------------------------------------------------
    protected bool OnAnimStateExit()
    {
        if (_AnimState != _AnimStateNew)
        {
            return true;
        }

        return false;
    }

    //----------------------------------------------------------------
    protected virtual void Enter_none()
    {
        if (OnAnimStateEnter())
        {
            // Restores the camera's starting depth but keeps x and y, so the follow logic
            // continues from where the clip left the camera.
            transform.position = new Vector3(transform.position.x, transform.position.y, _InitPos.z);

            // Reopens the camera to any animation request, since every priority is at least
            // nothing.
            _CameraAnimationPriority = eCameraAnimationPriority.nothing;

            _Animator.Play(_Hash_none, 0, 0);
        }
    }

    //----------------------------------------------------------------
    protected virtual void Update_none()
    {
        // zoom in/out should be outside
    }

    //----------------------------------------------------------------
    protected virtual void Exit_none()
    {
        if (OnAnimStateExit())
        {
        }
    }

    //----------------------------------------------------------------
    protected virtual void Enter_animate()
    {
        if (OnAnimStateEnter())
        {
        }
    }

    //----------------------------------------------------------------
    protected virtual void Update_animate()
    {
        // While the Animator still reports none or fade_out, the requested clip has not taken over
        // yet. Checking normalizedTime then would end the animation at once.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_none)
        {
            return;
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_fade_out)
        {
            return;
        }

        // Once the clip has played through (normalizedTime reaches 1), returns to none. That
        // transition runs Exit_animate and Enter_none right here.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            SetAnimState(eAnimState.none);
        }
    }

    //----------------------------------------------------------------
    protected virtual void Exit_animate()
    {
        if (OnAnimStateExit())
        {
            // Clearing the zoom point ends its effect on the follow target and on the size
            // calculation.
            ZoomPos = Vector3.zero;
        }
    }

    /// <summary>
    /// True if any player reports that it wants the camera zoomed out. CalculateOrthographicSize
    /// uses this only with a single player.
    /// </summary>
    private bool ZoomOutCamera()
    {
        List<PlayerEntity> playerList = GameManager._Instance.GetActiveMapData()._Players;

        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i].ZoomOutCamera() == true)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Target x for follow_players. With one player, a zoom point replaces the player's x. With
    /// several players, the zoom point is averaged in as one extra member: players at x 2 and 6
    /// with a zoom point at 10 give (2 + 6 + 10) / 3 = 6.
    /// </summary>
    private float GetTargetX_follow_players()
    {
        List<PlayerEntity> playerList = GameManager._Instance.GetActiveMapData()._Players;

        if (playerList.Count == 1)
        {
            if (ZoomPos != Vector3.zero)
            {
                return ZoomPos.x;
            }
            else
            {
                return playerList[0].transform.position.x;
            }
        }
        else
        {
            float averageX = 0f;

            float divider = playerList.Count;

            for (int i = 0; i < playerList.Count; i++)
            {
                averageX += playerList[i].transform.position.x;
            }

            if (ZoomPos != Vector3.zero)
            {
                averageX += ZoomPos.x;
                divider++;
            }

            averageX /= divider;

            return averageX;
        }
    }

    /// <summary>
    /// Same weighting as the x target, applied to y and z. The result is y plus 1 plus the z
    /// distance from the camera times Constants.AnimRotationXTan. A subject farther from the camera
    /// in z therefore raises the target y.
    /// </summary>
    private float GetTargetY_follow_players()
    {
        List<PlayerEntity> playerList = GameManager._Instance.GetActiveMapData()._Players;

        if (playerList.Count == 1)
        {
            if (ZoomPos != Vector3.zero)
            {
                return ZoomPos.y + 1f + Mathf.Abs(ZoomPos.z - transform.position.z) * Constants.AnimRotationXTan;
            }
            else
            {
                float y = playerList[0].transform.position.y;
                float z = playerList[0].transform.position.z;

                return y + 1f + Mathf.Abs(z - transform.position.z) * Constants.AnimRotationXTan;
            }
        }
        else
        {
            float averageY = 0f;
            float averageZ = 0f;

            float divider = playerList.Count;

            for (int i = 0; i < playerList.Count; i++)
            {
                averageY += playerList[i].transform.position.y;
                averageZ += playerList[i].transform.position.z;
            }

            if (ZoomPos != Vector3.zero)
            {
                averageY += ZoomPos.y;
                averageZ += ZoomPos.z;
                divider++;
            }

            averageY /= divider;
            averageZ /= divider;

            return averageY + 1f + Mathf.Abs(averageZ - transform.position.z) * Constants.AnimRotationXTan;
        }
    }

    /// <summary>
    /// Average x of every BossEntity in the map's damageable entities. Entities of other types are
    /// skipped.
    /// </summary>
    private float GetTargetX_follow_boss()
    {
        float averageX = 0f;

        float divider = 0f;

        for (int i = 0; i < GameManager._Instance.GetActiveMapData().GetDamageableEntities().Count; i++)
        {
            DamageableEntity entity = GameManager._Instance.GetActiveMapData().GetDamageableEntities()[i];
            if (entity is BossEntity)
            {
                divider++;

                averageX += entity.transform.position.x;
            }
        }

        averageX /= divider;

        return averageX;
    }

    /// <summary>
    /// Boss average y plus the same depth offset used for players.
    /// </summary>
    private float GetTargetY_follow_boss()
    {
        float averageY = 0f;
        float averageZ = 0f;

        float divider = 0f;

        for (int i = 0; i < GameManager._Instance.GetActiveMapData().GetDamageableEntities().Count; i++)
        {
            DamageableEntity entity = GameManager._Instance.GetActiveMapData().GetDamageableEntities()[i];
            if (entity is BossEntity)
            {
                divider++;

                averageY += entity.transform.position.y;
                averageZ += entity.transform.position.z;
            }
        }

        averageY /= divider;
        averageZ /= divider;

        return averageY + 1f + Mathf.Abs(averageZ - transform.position.z) * Constants.AnimRotationXTan;
    }

    /// <summary>
    /// Door target x as given. The y getter below applies the same depth offset used for followed
    /// subjects.
    /// </summary>
    private float GetTargetX_target_position()
    {
        return TargetPosition.x;
    }

    private float GetTargetY_target_position()
    {
        float y = TargetPosition.y;
        float z = TargetPosition.z;

        return y + 1f + Mathf.Abs(z - transform.position.z) * Constants.AnimRotationXTan;
    }

    /// <summary>
    /// Camera placement runs in LateUpdate, so it reads positions after the entities' own Update
    /// has moved them this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (GameManager._Instance.GetActiveMapData() == null)
        {
            return;
        }

        if (CameraBehavior == eCameraBehavior.follow_players)
        {
            if (GameManager._Instance.GetActiveMapData()._Players.Count == 0)
            {
                return;
            }

            if ((ZoomPos != Vector3.zero) && !GameManager._Instance.UseFixCameraOrthoTest)
            {
                // With a zoom point active, the camera eases toward the map's zoom size at a
                // faster rate of 10 times the frame time, unless the fixed-ortho test flag is set.
                SetOrthographicSize(CalculateOrthographicSize(GameManager._Instance.CameraOrthographicSizeZoom), 10f * Time.smoothDeltaTime);
            }
            else
            {
                // Size easing factor capped at 0.1. With more than one player it is five times
                // faster, because the framing has to track the spread between players.
                float cameraTime = Mathf.Min(0.1f, Time.smoothDeltaTime);
                if (GameManager._Instance.GetActiveMapData()._Players.Count > 1)
                {
                    cameraTime = Mathf.Min(0.1f, 5f * Time.smoothDeltaTime);
                }
                
                SetOrthographicSize(CalculateOrthographicSize(GameManager._Instance.GetActiveMapData().GetCameraOrthographicSize()), cameraTime);
            }

            // At 60 fps the factor is 5 * 0.0167 ≈ 0.083, capped at 0.1. Right after
            // SetCameraBehavior the multiplier is 0.5, giving ≈ 0.008 and a slow start.
            float x = Mathf.Lerp(transform.position.x, GetTargetX_follow_players(), Mathf.Min(0.1f, FollowPlayersSmoothMultiplier * Time.smoothDeltaTime));
            float y = Mathf.Lerp(transform.position.y, GetTargetY_follow_players(), Mathf.Min(0.1f, FollowPlayersSmoothMultiplier * Time.smoothDeltaTime));

            float extentY = _Camera.orthographicSize;
            float extentX = extentY * Screen.width / Screen.height;

            {//X
                // At default size the camera centre may reach the map's min and max x. When the
                // view grows, the range shrinks by the growth. Example: min 0, max 20, default
                // half-width 8 and current 10 give a range of 2 to 18.
                float min = GameManager._Instance.GetActiveMapData().GetCameraMinX() - ExtentXDefault + extentX;
                float max = GameManager._Instance.GetActiveMapData().GetCameraMaxX() + ExtentXDefault - extentX;

                x = Mathf.Clamp(x, min, max);

                // If the view is wider than the allowed span the range inverts. For example, a
                // half-width of 20 in the case above gives min 12 and max 8. The clamp result is
                // then replaced by the midpoint of the map bounds, 10.
                if (min >= max)
                {
                    x = GameManager._Instance.GetActiveMapData().GetCameraMinX() + 0.5f * (GameManager._Instance.GetActiveMapData().GetCameraMaxX() - GameManager._Instance.GetActiveMapData().GetCameraMinX());
                }
            }

            {//Y
                // Same clamp and centring rule as x, using the half-heights.
                float min = GameManager._Instance.GetActiveMapData().GetCameraMinY() - ExtentYDefault + extentY;
                float max = GameManager._Instance.GetActiveMapData().GetCameraMaxY() + ExtentYDefault - extentY;

                y = Mathf.Clamp(y, min, max);

                if (min >= max)
                {
                    y = GameManager._Instance.GetActiveMapData().GetCameraMinY() + 0.5f * (GameManager._Instance.GetActiveMapData().GetCameraMaxY() - GameManager._Instance.GetActiveMapData().GetCameraMinY());
                }
            }

            transform.position = new Vector3(x, y, transform.position.z);
        }

        else if (CameraBehavior == eCameraBehavior.door_exit)
        {
            float cameraTime = Mathf.Min(0.1f, 5f * Time.smoothDeltaTime);
            SetOrthographicSize(CalculateOrthographicSize(GameManager._Instance.GetActiveMapData().GetCameraOrthographicSize()), cameraTime);

            {
                // The rate grows by 0.1 each frame, not per second, so the speed-up depends on
                // frame rate. Once the factor passes 1 it is held at exactly 1 and the camera
                // stays at the target.
                Interpolation += InterpolationDelta * Time.deltaTime;
                InterpolationDelta += 0.1f;
                if (Interpolation > 1f)
                {
                    Interpolation = 1f;
                    InterpolationDelta = 0f;
                }

                float x = Mathf.Lerp(FromPosition.x, GetTargetX_target_position(), Interpolation);
                float y = Mathf.Lerp(FromPosition.y, GetTargetY_target_position(), Interpolation);
                // Depth blends from the starting z back to the camera's initial z along with x and
                // y. Nothing in this branch leaves door_exit.
                float z = Mathf.Lerp(FromPosition.z, _InitPos.z, Interpolation);

                transform.position = new Vector3(x, y, z);
            }
        }

        else if (CameraBehavior == eCameraBehavior.door_enter)
        {
            float cameraTime = Mathf.Min(0.1f, 5f * Time.smoothDeltaTime);
            SetOrthographicSize(CalculateOrthographicSize(GameManager._Instance.GetActiveMapData().GetCameraOrthographicSize()), cameraTime);

            {
                // Snaps to the target in a single frame and then switches to follow_players.
                // Because it assigns the field directly, the smoothing ramp of SetCameraBehavior
                // is not restarted.
                transform.position = new Vector3(GetTargetX_target_position(), GetTargetY_target_position(), _InitPos.z);

                CameraBehavior = eCameraBehavior.follow_players;
            }
        }

        else if (CameraBehavior == eCameraBehavior.minimap)
        {
            // Places the camera at the active map's position plus the main camera's initial
            // position. The offset is zero when GameManager has no camera script.
            Vector3 diffV3 = Vector3.zero;

            if (GameManager._Instance._CameraScript)
            {
                diffV3 = GameManager._Instance._CameraScript._InitPos;
            }

            transform.position = GameManager._Instance.GetActiveMapData().transform.position + diffV3;
        }

        else if (CameraBehavior == eCameraBehavior.character_selection)
        {
            // A time of 0 makes SetOrthographicSize apply the size exactly, with no easing.
            SetOrthographicSize(GameManager._Instance.GetActiveMapData().CharacterSelectionCameraOrthographicSize, 0f);

            transform.position = new Vector3(GameManager._Instance.GetActiveMapData().CharacterSelectionCameraX, GameManager._Instance.GetActiveMapData().transform.position.y + GameManager._Instance.GetActiveMapData().CharacterSelectionCameraY, _InitPos.z);
        }

        else if (CameraBehavior == eCameraBehavior.follow_boss)
        {
            float cameraTime = Mathf.Min(0.1f, Time.smoothDeltaTime);
            SetOrthographicSize(CalculateOrthographicSize(GameManager._Instance.GetActiveMapData().GetCameraOrthographicSize()), cameraTime);

            // Eases toward the bosses at 1 times the frame time, slower than follow_players. The
            // bounds clamp below matches follow_players.
            float x = Mathf.Lerp(transform.position.x, GetTargetX_follow_boss(), Mathf.Min(0.1f, 1f * Time.smoothDeltaTime));
            float y = Mathf.Lerp(transform.position.y, GetTargetY_follow_boss(), Mathf.Min(0.1f, 1f * Time.smoothDeltaTime));

            float extentY = _Camera.orthographicSize;
            float extentX = extentY * Screen.width / Screen.height;

            {//X
                float min = GameManager._Instance.GetActiveMapData().GetCameraMinX() - ExtentXDefault + extentX;
                float max = GameManager._Instance.GetActiveMapData().GetCameraMaxX() + ExtentXDefault - extentX;

                x = Mathf.Clamp(x, min, max);

                if (min >= max)
                {
                    x = GameManager._Instance.GetActiveMapData().GetCameraMinX() + 0.5f * (GameManager._Instance.GetActiveMapData().GetCameraMaxX() - GameManager._Instance.GetActiveMapData().GetCameraMinX());
                }
            }

            {//Y
                float min = GameManager._Instance.GetActiveMapData().GetCameraMinY() - ExtentYDefault + extentY;
                float max = GameManager._Instance.GetActiveMapData().GetCameraMaxY() + ExtentYDefault - extentY;

                y = Mathf.Clamp(y, min, max);

                if (min >= max)
                {
                    y = GameManager._Instance.GetActiveMapData().GetCameraMinY() + 0.5f * (GameManager._Instance.GetActiveMapData().GetCameraMaxY() - GameManager._Instance.GetActiveMapData().GetCameraMinY());
                }
            }

            transform.position = new Vector3(x, y, transform.position.z);
        }

        // Refreshed after any move or resize this frame, so IsCameraSizeXReachedMaxEnabledSize
        // reflects the final view.
        CalculateCameraSizeInWorldCoords();
    }

    //--------------------------------------------------------------------------------------------
    public void DoCameraAnimation(eCameraAnimationPriority priority, string animationID, Vector3 zoomPos)
    {
        // An equal priority passes and replaces the running clip. Only a strictly lower one is
        // dropped until Enter_none resets the priority to nothing.
        if (priority < _CameraAnimationPriority)
        {
            return;
        }

        if (!GlobalManager._Instance.GetCameraShake(false))//enable/disable shake, except for execution
        {
            // When the shake setting is off, only these three priorities are suppressed.
            // execution, last_enemy_die and highest still play.
            if ((priority == eCameraAnimationPriority.knocked) ||
                (priority == eCameraAnimationPriority.bigger_than_knocked) ||
                (priority == eCameraAnimationPriority.spell))
            {
                return;
            }
        }

        _CameraAnimationPriority = priority;
        // Takes one capped easing step toward the map's base size, not toward the player-spread
        // size.
        SetOrthographicSize(GameManager._Instance.GetActiveMapData().GetCameraOrthographicSize(), Mathf.Min(0.1f, Time.smoothDeltaTime));
        _Animator.Play(animationID, 0, 0);
        SetAnimState(eAnimState.animate);
        // Assigned after SetAnimState. If this call re-enters animate, Exit_animate clears the old
        // ZoomPos first and the new zoom point survives.
        ZoomPos = zoomPos;
    }

    //----------------------------------------------------------------
    public void PlayEffect(string effectID, Vector3 worldPos)
    {
        for (int i = 0; i < _Effects.Length; i++)
        {
            EffectProperty effectProperty = _Effects[i];

            if (effectProperty.EffectID != effectID)
            {
                continue;
            }

            GameObject effect = GameManager._Instance.CreateGameObject(effectProperty.EffectPrefab, Vector3.zero, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.game_manager);
            // Parented to the camera and placed at the requested world point in camera space, so
            // the effect keeps its place on screen as the camera moves.
            effect.transform.parent = transform;
            effect.transform.localPosition = transform.InverseTransformPoint(worldPos);
            effect.transform.localRotation = Quaternion.identity;
            if (effectProperty.DurationInSec < 0f)
            {
                effectProperty.DurationInSec = 10f;
            }
            Destroy(effect, effectProperty.DurationInSec);

            // Stop, Clear and Play restart the first child particle system from an empty state.
            ParticleSystem particleSystem = effect.GetComponentInChildren<ParticleSystem>();
            if (particleSystem != null)
            {
                particleSystem.Stop();
                particleSystem.Clear();
                particleSystem.Play();
            }
        }
    }
    
    //----------------------------------------------------------------
    public void SetCameraBehavior(eCameraBehavior cameraBehavior, Vector3 targetPosition)
    {
        CameraBehavior = cameraBehavior;
        TargetPosition = targetPosition;
        FromPosition = transform.position;
        Interpolation = 0f;
        InterpolationDelta = 0.1f;

        if (CameraBehavior == eCameraBehavior.follow_players)
        {
            // Cancels any pending ramp steps from an earlier call. Then 45 calls, 0.2 s apart,
            // each add 0.1, so the multiplier goes from 0.5 to 5.0 after 9 seconds.
            CancelInvoke("SetFollowPlayersSmoothMultiplier");
            for (int i = 1; i <= 45; i++)
            {
                Invoke("SetFollowPlayersSmoothMultiplier", (0.2f * i));
            }

            FollowPlayersSmoothMultiplier = 0.5f;
        }
    }

    //----------------------------------------------------------------
    private void SetFollowPlayersSmoothMultiplier()
    {
        FollowPlayersSmoothMultiplier += 0.1f;
    }

    //----------------------------------------------------------------
    private void SetOrthographicSize(float size, float time)
    {
        // Mathf.Lerp with a factor of 0 would keep the current size, so a time of 0 is handled
        // below as an instant set.
        float result = Mathf.Lerp(_Camera.orthographicSize, size, time);

        if (time == 0f)
        {
            result = size;
        }

        // Copies the size to the sub and night cameras when present, so all layered cameras frame
        // the same area.
        _Camera.orthographicSize = result;
        if (_SubCamera)
        {
            _SubCamera.orthographicSize = result;
        }
        if (_NightCamera)
        {
            _NightCamera.orthographicSize = result;
        }
    }

    //----------------------------------------------------------------
    private float CalculateOrthographicSize(float minSize)
    {
        List<PlayerEntity> playerList = GameManager._Instance.GetActiveMapData()._Players;

        if (playerList.Count > 1)
        {
            // Extremes start at ±infinity, so the first player sets both the min and the max.
            Vector2 viewportPointMin = new Vector2(Mathf.Infinity, Mathf.Infinity);
            Vector2 viewportPointMax = new Vector2(Mathf.NegativeInfinity, Mathf.NegativeInfinity);

            float viewportCalculatedSize = 1f;

            for (int i = 0; i < playerList.Count; i++)
            {
                // Player positions are taken in camera-local space, so the box is measured in the
                // camera's own x and y axes.
                Vector3 p = transform.InverseTransformPoint(playerList[i].transform.position);

                if (p.x < viewportPointMin.x)
                {
                    viewportPointMin.x = p.x;
                }

                {
                    float x = p.x;
                    if (x > viewportPointMax.x)
                    {
                        viewportPointMax.x = x;
                    }
                }

                if (p.y < viewportPointMin.y)
                {
                    viewportPointMin.y = p.y;
                }

                {
                    float y = p.y;
                    if (y > viewportPointMax.y)
                    {
                        viewportPointMax.y = y;
                    }
                }
            }

            // The zoom point widens the box so it stays in view alongside the players.
            if (ZoomPos != Vector3.zero)
            {
                Vector3 zoom = transform.InverseTransformPoint(ZoomPos);

                if (zoom.x < viewportPointMin.x)
                {
                    viewportPointMin.x = zoom.x;
                }
                if (zoom.x > viewportPointMax.x)
                {
                    viewportPointMax.x = zoom.x;
                }

                if (zoom.y < viewportPointMin.y)
                {
                    viewportPointMin.y = zoom.y;
                }
                if (zoom.y > viewportPointMax.y)
                {
                    viewportPointMax.y = zoom.y;
                }
            }

            float width = viewportPointMax.x - viewportPointMin.x;
            float height = viewportPointMax.y - viewportPointMin.y;

            // Padding around the box: 10 by 2 with a zoom point, 8 by 3 without.
            if (ZoomPos != Vector3.zero)
            {
                width += 10f;
                height += 2f;
            }
            else
            {
                width += 8f;
                height += 3f;
            }

            // Width is divided by the aspect ratio to compare it with height. On 16:9, a box of 12
            // by 2 padded to 20 by 5 gives 20 / 1.778 = 11.25. Half of the larger value is 5.625,
            // which is then raised to minSize if needed.
            float wLimit = (float)Screen.width / (float)Screen.height;

            width /= wLimit;

            viewportCalculatedSize = 0.5f * Mathf.Max(height, width);

            viewportCalculatedSize = Mathf.Max(minSize, viewportCalculatedSize);

            return viewportCalculatedSize;
        }
        else
        {
            if (ZoomOutCamera() == true)
            {
                return (1.10f * minSize);
            }
            else
            {
                return minSize;
            }
        }
    }

    /// <summary>
    /// The night camera is shown only for the two midnight weather IDs. The LUT is always applied
    /// to the sub camera. Ambient sound changes only when the ID differs from the one playing, and
    /// an empty ID means no sound.
    /// </summary>
    public void SetWeather(GameManager.eWeatherID weatherID, Texture2D amplifyColorLutTexture, string weatherAudioSoundID)
    {
        switch (weatherID)
        {
            case GameManager.eWeatherID.outside_midnight:
            case GameManager.eWeatherID.outside_midnight_rain:
                {
                    _NightCamera.gameObject.SetActive(true);
                }
                break;

            default:
                {
                    _NightCamera.gameObject.SetActive(false);
                }
                break;
        }

        _SubCamera.gameObject.GetComponent<AmplifyColorEffect>().LutTexture = amplifyColorLutTexture;

        if (weatherAudioSoundID != WeatherAudioSoundID)
        {
            if (WeatherAudioSoundID.Length > 0)
            {
                // Stops the previous ambient before the new one starts, so only one weather loop
                // plays at a time.
                SoundManager._Instance.StopAmbient(gameObject, WeatherAudioSoundID);
            }
            if (weatherAudioSoundID.Length > 0)
            {
                SoundManager._Instance.PlayAmbient(gameObject, weatherAudioSoundID);
            }

            WeatherAudioSoundID = weatherAudioSoundID;
        }
    }
    
    /// <summary>
    /// The ID is appended to both names. For example, 2 plays the sub-camera state lightning_2 and
    /// the sound thunder_outdoor_02, while 12 gives thunder_outdoor_012.
    /// </summary>
    public void DoLightning(int lightningID)
    {
        _SubCameraAnimator.Play("lightning_" + lightningID, 0, 0);
        SoundManager._Instance.PlayAmbient(gameObject, "thunder_outdoor_0" + lightningID);
    }

    /// <summary>
    /// Projects three viewport corners at the near plane: bottom-left, bottom-right and top-right.
    /// Width is their x difference. The vertical span is read from z and divided by
    /// Constants.AnimRotationXCos.
    /// </summary>
    public void CalculateCameraSizeInWorldCoords()
    {
        ViewportToWorldPointP1 = _Camera.ViewportToWorldPoint(new Vector3(0f, 0f, _Camera.nearClipPlane));
        ViewportToWorldPointP2 = _Camera.ViewportToWorldPoint(new Vector3(1f, 0f, _Camera.nearClipPlane));
        ViewportToWorldPointP3 = _Camera.ViewportToWorldPoint(new Vector3(1f, 1f, _Camera.nearClipPlane));

        CameraSizeInWorldCoords.x = Mathf.Abs(ViewportToWorldPointP2.x - ViewportToWorldPointP1.x);
        CameraSizeInWorldCoords.y = Mathf.Abs(ViewportToWorldPointP3.z - ViewportToWorldPointP2.z);

        CameraSizeInWorldCoords.y /= Constants.AnimRotationXCos;
    }

    private Vector3 ViewportToWorldPointP1;
    private Vector3 ViewportToWorldPointP2;
    private Vector3 ViewportToWorldPointP3;
    private Vector2 CameraSizeInWorldCoords;
    
    /// <summary>
    /// True once the visible width is 30 world units or more.
    /// </summary>
    public bool IsCameraSizeXReachedMaxEnabledSize()
    {
        return CameraSizeInWorldCoords.x >= 30f;
    }

    public void ShowHideUI()
    {
        // Any mask other than the initial one counts as the swapped state and goes back to the
        // initial mask. Otherwise the camera renders only layer 5.
        if (_Camera.cullingMask == _InitCullingMask)//show
        {
            _Camera.cullingMask = (1 << 5);
        }
        else//hide
        {
            _Camera.cullingMask = _InitCullingMask;
        }
    }
}
