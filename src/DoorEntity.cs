/*
 * Runs a door's open and close cycle: its animator state, its pathfinding block regions and the
 * anchor points for players and camera. Awake records child marker offsets and the polygon
 * colliders, and Initialize plays the state that matches DoorStatus and registers block regions
 * with MapData. OpenTheDoor and CloseTheDoor start the transition on this door and the optional
 * other half, then a coroutine waits for the clip to finish and sets the final status. Block
 * regions exist only while DoorStatus is opened: they are added when the opening coroutine ends
 * and removed as soon as closing starts or the door is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorEntity : Entity
{
    /// <summary>
    /// Hashed once for the class so Play calls skip the string lookup; each must match a state name
    /// in the door's animator.
    /// </summary>
    private static int _Hash_opened = Animator.StringToHash("opened");
    private static int _Hash_opening = Animator.StringToHash("opening");
    private static int _Hash_closing = Animator.StringToHash("closing");
    private static int _Hash_closed = Animator.StringToHash("closed");
    private static int _Hash_locked = Animator.StringToHash("locked");

    public enum eDoorStatus
    {
        opened = 0,
        opening = 10,
        closing = 20,
        closed = 30,
        locked = 40
    }

    public GameManager.eDoorType DoorType;
    public Entity OtherHalfOfDoor;
    /// <summary>
    /// Offsets from the door position, captured in Awake and indexed by player number minus one; a
    /// marker that isn't found stays Vector3.zero, so the getter returns the door's own position.
    /// </summary>
    private Vector3[] SpawnPositions = new Vector3[4];
    private Vector3[] PlayPositions = new Vector3[4];
    private Vector3 CameraPosition;
    public DoorEntity.eDoorStatus DoorStatus;
    /// <summary>
    /// Order matters to SetDynamicPolygonBlockMaps: indices 0, 1 and 2 become the non-block, small
    /// exit and bigger exit regions.
    /// </summary>
    private PolygonCollider2D[] Colliders;
    /// <summary>
    /// The one transition coroutine in flight, stopped before another starts so an old one can't
    /// overwrite DoorStatus later.
    /// </summary>
    private Coroutine _DoorAnimCoroutine;

    protected override void Awake()
    {
        base.Awake();
        Colliders = GetComponents<PolygonCollider2D>();
        // Passing true includes inactive children, so marker objects disabled in the scene are
        // still found.
        Transform[] allChildren = transform.GetComponentsInChildren<Transform>(true);

        foreach (Transform child in allChildren)
        {
            if (child.gameObject.name == "_camera")
            {
                // Stored as an offset rather than a world point, so the getters stay correct if
                // the door moves after Awake.
                CameraPosition = child.position - this.transform.position;
            }
            else if (child.gameObject.name == "_spawn_p1")
            {
                SpawnPositions[0] = child.position - this.transform.position;
            }
            else if (child.gameObject.name == "_spawn_p2")
            {
                SpawnPositions[1] = child.position - this.transform.position;
            }
            else if (child.gameObject.name == "_spawn_p3")
            {
                SpawnPositions[2] = child.position - this.transform.position;
            }
            else if (child.gameObject.name == "_spawn_p4")
            {
                SpawnPositions[3] = child.position - this.transform.position;
            }
            else if (child.gameObject.name == "_play_p1")
            {
                PlayPositions[0] = child.position - this.transform.position;
            }
            else if (child.gameObject.name == "_play_p2")
            {
                PlayPositions[1] = child.position - this.transform.position;
            }
            else if (child.gameObject.name == "_play_p3")
            {
                PlayPositions[2] = child.position - this.transform.position;
            }
            else if (child.gameObject.name == "_play_p4")
            {
                PlayPositions[3] = child.position - this.transform.position;
            }
        }
    }

    public override void Initialize()
    {
        // Repeat calls return here, so block regions and the start animation are set up once.
        if (this._Initialized)
        {
            return;
        }
        base.Initialize();

        SetDynamicPolygonBlockMaps();

        // 어나니메이션 설정, 문의 초기상태 재생, 닫혀있건 열려있건 시작 단계에 맞는 상태로 시작함
        if (this._Animator != null)
        {
            // Opening and closing match no case, so a door that starts mid-transition keeps the
            // animator's default state.
            switch (this.DoorStatus)
            {
                case eDoorStatus.opened:
                    this._Animator.Play(_Hash_opened);
                    if (OtherHalfOfDoor != null)
                    {
                        OtherHalfOfDoor._Animator.Play(_Hash_opened);
                    }
                    break;
                case eDoorStatus.closed:
                    this._Animator.Play(_Hash_closed);
                    if (OtherHalfOfDoor != null)
                    {
                        OtherHalfOfDoor._Animator.Play(_Hash_closed);
                    }
                    break;
                case eDoorStatus.locked:
                    this._Animator.Play(_Hash_locked);
                    if (OtherHalfOfDoor != null)
                    {
                        OtherHalfOfDoor._Animator.Play(_Hash_locked);
                    }
                    break;
            }
        }
    }

    override protected void OnDestroy()
    {
        base.OnDestroy();

        // Unity object truthiness: skipped when MapData is null or already destroyed.
        if (this.MapData)
        {
            this.MapData.RemoveDynamicPolygonBlockMap(this);
        }
    }

    public Vector3 GetSpawnPosition(int playerNum)
    {
        // playerNum is 1-based: player 2 reads SpawnPositions[1], and values outside 1 to 4 throw
        // IndexOutOfRangeException.
        return SpawnPositions[playerNum - 1] + transform.position;
    }

    public Vector3 GetPlayPosition(int playerNum)
    {
        return PlayPositions[playerNum - 1] + transform.position;
    }
    public Vector3 GetCameraPosition()
    {
        return CameraPosition + transform.position;
    }

    void SetDynamicPolygonBlockMaps()
    {
        // A door with no polygon colliders never touches MapData.
        if (Colliders.Length == 0)
            return;

        // Removing first means each call rebuilds this door's regions instead of stacking
        // duplicates, and any status other than opened leaves none.
        MapData.RemoveDynamicPolygonBlockMap(this);

        if (this.DoorStatus != eDoorStatus.opened)
        {
            return;
        }

        if (Colliders[0] != null)
        {
            // GetPath returns the shape's points without the collider offset; adding the offset
            // places them where the collider sits. Example: point (1, 0) with offset (0, 0.5)
            // becomes (1, 0.5).
            Vector2[] lcolliderPath = Colliders[0].GetPath(0);
            for (int i = 0; i < lcolliderPath.Length; i++)
            {
                lcolliderPath[i] += Colliders[0].offset;
            }
            MapData.AddDynamicPolygonBlockMap(this, MapData.eBlockMapCategory.non_block, lcolliderPath);
        }

        MapData.eBlockMapCategory lcategory = MapData.eBlockMapCategory.door_exit_small_area;

        if (this.DoorStatus != eDoorStatus.opened)
        {
            lcategory = MapData.eBlockMapCategory.block_for_all;
        }

        // Indices 1 and 2 are read directly, so the door is expected to carry at least three
        // polygon colliders.
        if (Colliders[1] != null)
        {
            Vector2[] lcolliderPath = Colliders[1].GetPath(0);
            for (int i = 0; i < lcolliderPath.Length; i++)
            {
                lcolliderPath[i] += Colliders[1].offset;
            }
            MapData.AddDynamicPolygonBlockMap(this, lcategory, lcolliderPath);
        }

        if (Colliders[2] != null)
        {
            Vector2[] lcolliderPath = Colliders[2].GetPath(0);
            for (int i = 0; i < lcolliderPath.Length; i++)
            {
                lcolliderPath[i] += Colliders[2].offset;
            }
            MapData.AddDynamicPolygonBlockMap(this, MapData.eBlockMapCategory.door_exit_bigger_area, lcolliderPath);
        }
    }

    public void OpenTheDoor()
    {
        // Locked is not listed here, so a locked door can still be opened.
        switch (this.DoorStatus)
        {
            case eDoorStatus.opening:
            case eDoorStatus.opened:
                return;
        }
        if (this._Animator == null)
        {
            return;
        }
        // Unity can't start a coroutine on an inactive GameObject, so this returns before any
        // state changes.
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        this._Animator.Play(_Hash_opening);
        if (OtherHalfOfDoor != null)
        {
            OtherHalfOfDoor._Animator.Play(_Hash_opening);
        }
        this.DoorStatus = eDoorStatus.opening;

        // Stopping a pending closing coroutine keeps it from setting closed after opening has
        // begun.
        if (_DoorAnimCoroutine != null)
            StopCoroutine(_DoorAnimCoroutine);
        _DoorAnimCoroutine = StartCoroutine(AnimatorPlay_opened_IEnumerator());
    }

    public IEnumerator AnimatorPlay_opened_IEnumerator()
    {
        // After the fixed delay, the loop waits until layer 0's current state has played through
        // once (normalizedTime reaches 1.0).
        yield return new WaitForSeconds(0.5f);
        
        while (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
        {
            yield return null;
        }
        
        this._Animator.Play(_Hash_opened);
        if (OtherHalfOfDoor != null)
        {
            OtherHalfOfDoor._Animator.Play(_Hash_opened);

            // Once the transition ends, the other half drops its unique ordering and is sorted
            // again by its z position.
            OtherHalfOfDoor.UniqueSortingOrder = false;
            OtherHalfOfDoor.SetSortingOrder(OtherHalfOfDoor.transform.position.z);
        }
        this.DoorStatus = eDoorStatus.opened;
        // Regions are added only here, so the door stays blocked for the whole opening animation.
        SetDynamicPolygonBlockMaps();
    }

    public void CloseTheDoor()
    {
        switch (this.DoorStatus)
        {
            case eDoorStatus.locked:
            case eDoorStatus.closing:
            case eDoorStatus.closed:
                return;
        }
        if (this._Animator == null)
        {
            return;
        }
        this._Animator.Play(_Hash_closing);
        if (OtherHalfOfDoor != null)
        {
            OtherHalfOfDoor._Animator.Play(_Hash_closing);
        }
        this.DoorStatus = eDoorStatus.closing;
        // Status is already closing, so this call only removes the regions: the door blocks from
        // the moment closing begins.
        SetDynamicPolygonBlockMaps();

        if (_DoorAnimCoroutine != null)
            StopCoroutine(_DoorAnimCoroutine);
        _DoorAnimCoroutine = StartCoroutine(AnimatorPlay_closed_IEnumerator());
    }

    public IEnumerator AnimatorPlay_closed_IEnumerator()
    {
        yield return new WaitForSeconds(0.5f);
        while (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
        {
            yield return null;
        }

        this._Animator.Play(_Hash_closed);
        if (OtherHalfOfDoor != null)
        {
            OtherHalfOfDoor._Animator.Play(_Hash_closed);

            OtherHalfOfDoor.UniqueSortingOrder = false;
            OtherHalfOfDoor.SetSortingOrder(OtherHalfOfDoor.transform.position.z);
        }
        // The block map is not touched here because the regions were removed when closing started.
        this.DoorStatus = eDoorStatus.closed;
    }

    public void PlayEffect_ability_guidance_of_the_ancients()
    {
        // Stopping first keeps repeated calls from stacking copies of the effect.
        StopEffect_ability_guidance_of_the_ancients();

        // Each door type selects its own effect variant; a type with no case plays nothing.
        switch (DoorType)
        {
            case GameManager.eDoorType.left:
                PlayEffect("ability_guidance_of_the_ancients_180", true, true);
                break;
            case GameManager.eDoorType.right:
                PlayEffect("ability_guidance_of_the_ancients_0", true, true);
                break;
            case GameManager.eDoorType.north:
                PlayEffect("ability_guidance_of_the_ancients_270", true, true);
                break;
            case GameManager.eDoorType.south:
                PlayEffect("ability_guidance_of_the_ancients_90", true, true);
                break;
        }
    }

    public void StopEffect_ability_guidance_of_the_ancients()
    {
        switch (DoorType)
        {
            case GameManager.eDoorType.left:
                StopEffect("ability_guidance_of_the_ancients_180", true);
                break;
            case GameManager.eDoorType.right:
                StopEffect("ability_guidance_of_the_ancients_0", true);
                break;
            case GameManager.eDoorType.north:
                StopEffect("ability_guidance_of_the_ancients_270", true);
                break;
            case GameManager.eDoorType.south:
                StopEffect("ability_guidance_of_the_ancients_90", true);
                break;
        }
    }
}
