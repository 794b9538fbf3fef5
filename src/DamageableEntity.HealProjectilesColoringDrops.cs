/*
 * Adds helpers to the damageable entity for floating heal and damage numbers, thrown objects
 * (break-away pieces, projectiles and loot drops), healing, damage eligibility, vertical reach,
 * renderer tinting and rewards on death. Each item path initializes its object, adds it to
 * MapData.GetItems(), marks it in use and launches it with the shared _ThrowParameters, which is
 * cleared and refilled before every StartThrow or StartThrowInCurve call. Coloring and
 * ColoringClear set the from, to and time fields and then restart ColoringCoroutine, which writes
 * the tint to the renderers each frame. On a kill, DoHPZeroAttackerSet_EnemyEntity picks the
 * attacker who gets credit and applies on-kill effects, and DoHPZeroItemDrops_EnemyEntity spawns
 * loot through CreateItemAndDrop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public partial class DamageableEntity : Entity
{
    /// <summary>
    /// Spawns a floating number near the entity, offset at random within a circle of radius 0.7 *
    /// _Width (a width of 2 allows up to 1.4 units). The animator speed is drawn from 0.5–1.5 and
    /// animHash picks the state to play, so numbers spawned together don't move in step. Heal uses
    /// this with _Hash_heal and a "+N" text.
    /// </summary>
    protected void CreateDamageNumberAnimated( string number, Color color, int animHash )
    {
        Vector2 shift = UnityEngine.Random.insideUnitCircle * 0.7f * _Width;
        // The anchor starts 0.75 of _Height above the root. A chest node replaces it, and the head
        // node is used only when there is no chest node. The same random shift is added in every
        // case.
        Vector3 position = new Vector3( this.transform.position.x + shift.x, 0.75f * _Height + this.transform.position.y + shift.y, this.transform.position.z );
        if ( _ChestNode != null ) position = new Vector3( _ChestNode.transform.position.x + shift.x, _ChestNode.transform.position.y + shift.y, _ChestNode.transform.position.z );
        else
            if ( _HeadNode != null ) position = new Vector3( _HeadNode.transform.position.x + shift.x, _HeadNode.transform.position.y + shift.y, _HeadNode.transform.position.z );
        // The number is created under MapData, so it belongs to the entity's current map.
        GameObject gameObject0 = GameManager._Instance.CreateGameObject( GameManager._Instance.DamageNumberAnimatedUIPrefab, position, Quaternion.identity, GameManager.eParentType.mapdata, MapData );
        Entity entity0 = gameObject0.GetComponent<Entity>();
        entity0.Initialize();
        entity0.FadeOutAndDestroy( 3 );
        entity0._Animator.speed = UnityEngine.Random.Range( 0.5f, 1.5f );
        entity0._Animator.Play( animHash );
        DamageNumber damageNumber0 = gameObject0.GetComponent<DamageNumber>();
        // SetDamage receives the text as given, so any sign or rounding has to be done by the
        // caller.
        damageNumber0.SetDamage( number, color );
    }

    /// <summary>
    /// Uses the same anchor rule as CreateDamageNumberAnimated, with a tighter scatter of 0.5 *
    /// _Width. It spawns the critical marker prefab, passes 2 rather than 3 to FadeOutAndDestroy,
    /// and sets no text or animator state.
    /// </summary>
    private void CreateDamageCritical()
    {
        Vector2 shift = UnityEngine.Random.insideUnitCircle * 0.5f * _Width;
        Vector3 position = new Vector3( this.transform.position.x + shift.x, 0.75f * _Height + this.transform.position.y + shift.y, this.transform.position.z );
        if ( _ChestNode != null ) position = new Vector3( _ChestNode.transform.position.x + shift.x, _ChestNode.transform.position.y + shift.y, _ChestNode.transform.position.z );
        else
            if ( _HeadNode != null ) position = new Vector3( _HeadNode.transform.position.x + shift.x, _HeadNode.transform.position.y + shift.y, _HeadNode.transform.position.z );
        GameObject gameObject0 = GameManager._Instance.CreateGameObject( GameManager._Instance.DamageCriticalUIPrefab, position, Quaternion.identity, GameManager.eParentType.mapdata, MapData );
        Entity entity0 = gameObject0.GetComponent<Entity>();
        entity0.Initialize();
        entity0.FadeOutAndDestroy( 2 );
    }

    /// <summary>
    /// Takes an object that already exists, reskins it with this entity's gameObject name,
    /// registers it as a map item and throws it without damage. The direction is an angle in
    /// degrees. pickableItem decides whether the piece lands on the owner's z or on the owner's z
    /// minus deltaZ.
    /// </summary>
    protected void InitBreakAwayItem( GameObject obj, float direction, float force, float deltaZ, bool pickableItem )
    {
        ItemEntity itemEntity0 = obj.GetComponent<ItemEntity>();
        itemEntity0.Initialize();
        itemEntity0.ChangeSprites( this.gameObject.name, null );
        itemEntity0.UniqueSortingOrder = true;
        // Sorting uses the owner's z minus deltaZ, so a positive deltaZ changes where the piece
        // sorts against the owner.
        itemEntity0.SetSortingOrder( transform.position.z - deltaZ );
        MapData.GetItems().Add( itemEntity0 );
        itemEntity0.SetItemInUse( true );
        itemEntity0.SetAnimState( ItemEntity.eAnimState.break_away );
        // By default the piece flies away from the side the owner faces. Angles above 90 are
        // mirrored. For example, 120 becomes 60 and the throw switches to the facing side, so the
        // XY angle given to the throw always stays at 90 or below.
        bool throwingRight0 = !GetFacingRight();
        if ( direction > 90 )
        {
            direction = 180 - direction;
            throwingRight0 = GetFacingRight();
        }
        // Flips the item to match the owner, then restores the z angle it had before the flip, so
        // only the x and y parts of the flip's rotation are kept.
        if ( itemEntity0.GetFacingRight() != GetFacingRight() )
        {
            Quaternion quat = itemEntity0.transform.rotation;
            itemEntity0.Flip();
            itemEntity0.transform.rotation = Quaternion.Euler( itemEntity0.transform.rotation.eulerAngles.x, itemEntity0.transform.rotation.eulerAngles.y, quat.eulerAngles.z );
        }
        // Moves the visual tilt onto the animation node. It uses the signed
        // Constants.AnimRotationX (positive when the item faces right) and the root's current y
        // and z angles. The root is then reset to identity, so only the node carries the rotation.
        itemEntity0.ModifyAnimNodeRotation( ( itemEntity0.GetFacingRight() ? 1 : -1 ) * Constants.AnimRotationX, itemEntity0.transform.rotation.eulerAngles.y, itemEntity0.transform.rotation.eulerAngles.z );
        itemEntity0.transform.rotation = Quaternion.identity;
        // The piece is moved to the target z, and its y is raised by the z change times
        // Constants.AnimRotationXTan. For example, a piece 0.2 in front of the target z gains 0.2
        // times that factor in y, so its drawn height stays about the same.
        if ( pickableItem )
            itemEntity0.transform.position = new Vector3( itemEntity0.transform.position.x, itemEntity0.transform.position.y + ( itemEntity0.transform.position.z - transform.position.z ) * Constants.AnimRotationXTan, transform.position.z );
        else
            itemEntity0.transform.position = new Vector3( itemEntity0.transform.position.x, itemEntity0.transform.position.y + ( itemEntity0.transform.position.z - ( transform.position.z - deltaZ ) ) * Constants.AnimRotationXTan, transform.position.z - deltaZ );
        itemEntity0._PickableItem = pickableItem;
        // _ThrowParameters is one shared instance used by every launch in this class. It is
        // cleared first so settings from an earlier throw don't leak into this one.
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = false;
        _ThrowParameters.throwingRight = throwingRight0;
        _ThrowParameters.directionXY = direction;
        _ThrowParameters.directionZ = 0;
        _ThrowParameters.force = force;
        _ThrowParameters.randomRotation = true;
        // A piece more than 0.6 above GroundPos.y gets a plain throw. Lower pieces get a curved
        // throw with a random upward force of 5–7, so they still pop up instead of sliding along
        // the ground.
        if ( itemEntity0.transform.position.y - GroundPos.y > 0.6f )
            itemEntity0.StartThrow( _ThrowParameters );
        else
        {
            _ThrowParameters.forceInCurveY = UnityEngine.Random.Range( 5f, 7f );
            itemEntity0.StartThrowInCurve( _ThrowParameters );
        }
    }

    /// <summary>
    /// Dead entities (HP at or below 0) are never healed. The phonendoscope multiplies the amount
    /// by 1.2 before the full-HP check. Example: HP 90 of 100 with a heal of 20 gives 24, shows
    /// "+24", and clamps HP to 100. The shown number is the amount before clamping.
    /// </summary>
    public void Heal( float number )
    {
        if ( _CurrentHP <= 0 )
        {
            return;
        }

        if ( HasPassiveItem( ItemEntity.ePassiveType.phonendoscope ) ) number *= 1.2f;

        float maxHP = GetModifiedPrimaryStatistic( ePrimaryStatistic.hp, _MaxHP );
        // An entity already at or above max HP still shows "+0" and plays the effect, but gains
        // nothing.
        if ( _CurrentHP >= maxHP ) number = 0;

        // Fixed lower and upper bounds for each channel of the heal number's color.
        DOT_color_RMin = 0.188f; DOT_color_RMax = 0.239f;
        DOT_color_GMin = 0.6f; DOT_color_GMax = 0.722f;
        DOT_color_BMin = 0.11f; DOT_color_BMax = 0.145f;

        // Each channel is min + DOT_color_Range * (max − min), so a Range of 0 gives the lower
        // bound and 1 gives the upper. Example: a Range of 0.5 gives r = 0.188 + 0.5 * 0.051 =
        // 0.2135.
        DOT_color.r = DOT_color_RMin + DOT_color_Range * ( DOT_color_RMax - DOT_color_RMin );
        DOT_color.g = DOT_color_GMin + DOT_color_Range * ( DOT_color_GMax - DOT_color_GMin );
        DOT_color.b = DOT_color_BMin + DOT_color_Range * ( DOT_color_BMax - DOT_color_BMin );

        // The "0" format rounds to a whole number, so a heal of 4.8 shows as "+5".
        CreateDamageNumberAnimated( "+" + number.ToString( "0" ), DOT_color, _Hash_heal );

        _CurrentHP += number;

        if ( _CurrentHP > maxHP ) _CurrentHP = maxHP;

        // The HP bar takes a percentage from 0 to 100 of the modified max HP, after clamping.
        SetHPBar( 100 * _CurrentHP / GetModifiedPrimaryStatistic( ePrimaryStatistic.hp, _MaxHP ) );

        PlayEffect( "hp_up", GetFacingRight(), true );
    }

    public void SetDamageable( bool value )
    {
        Damageable = value;
    }

    public bool GetDamageable()
    {
        return Damageable;
    }

    /// <summary>
    /// The kill-all-remaining-enemies mode is checked first and makes even dead entities
    /// damageable. Otherwise the entity must be alive, have no AutoComboAttack running and have the
    /// Damageable flag set.
    /// </summary>
    public virtual bool IsDamageable( DamageableEntity entityWhoAttack )
    {
        if ( MapData.KillAllRemainingEnemiesInProgress ) return true;

        if ( _CurrentHP <= 0 )
        {
            return false;
        }

        if ( AutoComboAttack > 0 ) return false;

        return Damageable;
    }

    /// <summary>
    /// Spawns a damaging projectile at projectileTransform's position plus deltaPosition, using its
    /// rotation. The world z angle of that rotation becomes the XY throw direction. By default the
    /// projectile sorts and lands at the owner's z + 0.02.
    /// </summary>
    protected void CreateProjectile( Transform projectileTransform, Vector3 deltaPosition, GameObject projectilePrefab, float force, float directionZ, bool useOwnerPositionZ = true, float deltaZWhenUseOwnerPositionZ = 0.02f )
    {
        // True when the spawn node's local y angle is within 90° of 180, meaning the node is
        // turned backward. Example: 170 gives DeltaAngle 10 (true), and 0 gives 180 (false). When
        // true, both the throw side and the flip decision are inverted.
        bool localRotationAngle = ( Mathf.Abs( Mathf.DeltaAngle( projectileTransform.localRotation.eulerAngles.y, 180.0f ) ) < 90 );
        GameObject gameObject0 = GameManager._Instance.CreateGameObject( projectilePrefab, deltaPosition == Vector3.zero ? projectileTransform.position : new Vector3( projectileTransform.position.x + deltaPosition.x, projectileTransform.position.y + deltaPosition.y, projectileTransform.position.z + deltaPosition.z ), projectileTransform.rotation, GameManager.eParentType.mapdata, MapData );
        ItemEntity itemEntity0 = gameObject0.GetComponent<ItemEntity>();
        // The team leader is set before Initialize, in the same order as
        // CreateProjectileOnPosition.
        itemEntity0.SetTeamLeaderEntity( GetTeamLeaderEntity() );
        itemEntity0.Initialize();
        if ( useOwnerPositionZ ) itemEntity0.SetSortingOrder( transform.position.z + deltaZWhenUseOwnerPositionZ );
        else itemEntity0.SetSortingOrder( itemEntity0.transform.position.z );
        MapData.GetItems().Add( itemEntity0 );
        itemEntity0.SetItemInUse( true );
        itemEntity0.SetAnimState( ItemEntity.eAnimState.idle );
        bool throwingRight0 = GetFacingRight();
        if ( localRotationAngle ) throwingRight0 = !throwingRight0;
        float directionXY0 = projectileTransform.rotation.eulerAngles.z;
        bool flip0 = itemEntity0.GetFacingRight() != GetFacingRight();
        if ( localRotationAngle ) flip0 = !flip0;
        // Like InitBreakAwayItem, the z angle from before the flip is restored after Flip.
        if ( flip0 )
        {
            Quaternion quat = itemEntity0.transform.rotation;
            itemEntity0.Flip();
            itemEntity0.transform.rotation = Quaternion.Euler( itemEntity0.transform.rotation.eulerAngles.x, itemEntity0.transform.rotation.eulerAngles.y, quat.eulerAngles.z );
        }
        itemEntity0.ModifyAnimNodeRotation( ( itemEntity0.GetFacingRight() ? 1 : -1 ) * Constants.AnimRotationX, itemEntity0.transform.rotation.eulerAngles.y, itemEntity0.transform.rotation.eulerAngles.z );
        itemEntity0.transform.rotation = Quaternion.identity;
        // Only with useOwnerPositionZ is the projectile moved to the owner's z, with y compensated
        // by the tan factor. Otherwise it keeps the z it was spawned at.
        if ( useOwnerPositionZ ) itemEntity0.transform.position = new Vector3( itemEntity0.transform.position.x, itemEntity0.transform.position.y + ( itemEntity0.transform.position.z - transform.position.z ) * Constants.AnimRotationXTan, transform.position.z );
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = true;
        _ThrowParameters.throwingRight = throwingRight0;
        _ThrowParameters.directionXY = directionXY0;
        _ThrowParameters.directionZ = directionZ;
        _ThrowParameters.force = force;
        _ThrowParameters.randomRotation = false;
        itemEntity0.StartThrow( _ThrowParameters );
    }

    /// <summary>
    /// Does the same as CreateProjectile, but takes the position, rotation and the two angles as
    /// values. A caller can therefore fire from a transform state captured earlier. Here
    /// useOwnerPositionZ has no default.
    /// </summary>
    protected void CreateProjectileOnPosition( Vector3 projectileTransform_position, Quaternion projectileTransform_rotation, float projectileTransform_localRotation_eulerAngles_y, float projectileTransform_globalRotation_eulerAngles_z, Vector3 deltaPosition, GameObject projectilePrefab, float force, float directionZ, bool useOwnerPositionZ, float deltaZWhenUseOwnerPositionZ = 0.02f )
    {
        bool localRotationAngle = ( Mathf.Abs( Mathf.DeltaAngle( projectileTransform_localRotation_eulerAngles_y, 180.0f ) ) < 90 );
        GameObject gameObject0 = GameManager._Instance.CreateGameObject( projectilePrefab, deltaPosition == Vector3.zero ? projectileTransform_position : new Vector3( projectileTransform_position.x + deltaPosition.x, projectileTransform_position.y + deltaPosition.y, projectileTransform_position.z + deltaPosition.z ), projectileTransform_rotation, GameManager.eParentType.mapdata, MapData );
        ItemEntity itemEntity0 = gameObject0.GetComponent<ItemEntity>();
        itemEntity0.SetTeamLeaderEntity( GetTeamLeaderEntity() );
        itemEntity0.Initialize();
        if ( useOwnerPositionZ ) itemEntity0.SetSortingOrder( transform.position.z + deltaZWhenUseOwnerPositionZ );
        else itemEntity0.SetSortingOrder( itemEntity0.transform.position.z );
        MapData.GetItems().Add( itemEntity0 );
        itemEntity0.SetItemInUse( true );
        itemEntity0.SetAnimState( ItemEntity.eAnimState.idle );
        bool throwingRight0 = GetFacingRight();
        if ( localRotationAngle ) throwingRight0 = !throwingRight0;
        // The throw angle comes from the separate global-z argument, not from
        // projectileTransform_rotation.
        float directionXY0 = projectileTransform_globalRotation_eulerAngles_z;
        bool flip0 = itemEntity0.GetFacingRight() != GetFacingRight();
        if ( localRotationAngle ) flip0 = !flip0;
        if ( flip0 )
        {
            Quaternion quat = itemEntity0.transform.rotation;
            itemEntity0.Flip();
            itemEntity0.transform.rotation = Quaternion.Euler( itemEntity0.transform.rotation.eulerAngles.x, itemEntity0.transform.rotation.eulerAngles.y, quat.eulerAngles.z );
        }
        itemEntity0.ModifyAnimNodeRotation( ( itemEntity0.GetFacingRight() ? 1 : -1 ) * Constants.AnimRotationX, itemEntity0.transform.rotation.eulerAngles.y, itemEntity0.transform.rotation.eulerAngles.z );
        itemEntity0.transform.rotation = Quaternion.identity;
        if ( useOwnerPositionZ ) itemEntity0.transform.position = new Vector3( itemEntity0.transform.position.x, itemEntity0.transform.position.y + ( itemEntity0.transform.position.z - transform.position.z ) * Constants.AnimRotationXTan, transform.position.z );
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = true;
        _ThrowParameters.throwingRight = throwingRight0;
        _ThrowParameters.directionXY = directionXY0;
        _ThrowParameters.directionZ = directionZ;
        _ThrowParameters.force = force;
        _ThrowParameters.randomRotation = false;
        itemEntity0.StartThrow( _ThrowParameters );
    }
    public void SetMidAir( bool value )
    {
        MidAir = value;
    }

    public virtual bool IsMidAir()
    {
        return MidAir;
    }

    /// <summary>
    /// Returns a vertical reach toward enemy. If the enemy is above the given position, the base is
    /// 0.7 of this entity's height. Otherwise it is the enemy's height minus 0.6 /
    /// Constants.AnimRotationXCos, with a floor of 0.5. Mid-air cases only ever raise this value,
    /// except for the SpecialEntity case, which replaces it.
    /// </summary>
    protected float GetEntityInteractionDistanceY( DamageableEntity enemy, Vector3 position )
    {
        float ret = 0;

        if ( enemy.transform.position.y > position.y ) ret = _Height * 0.7f;
        else ret = Mathf.Max( enemy._Height - 0.6f / Constants.AnimRotationXCos, 0.5f );

        // Example: an airborne CharacterEntity facing a grounded enemy with height 1.5, while
        // MatchTime > 0 and that enemy is EnemyWillBeDamaged, gets at least max(4, 3) = 4. Against
        // any other grounded enemy the floor is max(2, height). With MatchTime at 0 or below it is
        // max(3, height).
        if ( IsMidAir() && !enemy.IsMidAir() )
        {
            if ( this is CharacterEntity )
            {
                // The flying floor of 1.1 * MinDistanceFromGround only applies inside the
                // CharacterEntity branch.
                if ( this is FlyingEnemyEntity ) ret = Mathf.Max( 1.1f * MinDistanceFromGround, ret );

                if ( MatchTime > 0 )
                {
                    if ( EnemyWillBeDamaged == enemy )
                        ret = Mathf.Max( Mathf.Max( 4, 2 * enemy._Height ), ret );
                    else
                        ret = Mathf.Max( Mathf.Max( 2, enemy._Height ), ret );
                }
                else
                    ret = Mathf.Max( Mathf.Max( 3, enemy._Height ), ret );
            }

            // This assignment replaces all earlier values with max(enemy height, 0.5) instead of
            // combining with them.
            if ( this is SpecialEntity ) ret = Mathf.Max( enemy._Height, 0.5f );
        }

        // When both are airborne, only CharacterEntity gets adjusted, and the MatchTime floor is
        // max(2, enemy height).
        if ( IsMidAir() && enemy.IsMidAir() && this is CharacterEntity )
        {
            if ( this is FlyingEnemyEntity ) ret = Mathf.Max( 1.1f * MinDistanceFromGround, ret );

            if ( MatchTime > 0 ) ret = Mathf.Max( Mathf.Max( 2, enemy._Height ), ret );
        }

        return ret;
    }

    /// <summary>
    /// The tween starts from the color last written, not from the base, so a tween that gets
    /// interrupted carries on without a jump. Both the stop and the start use the method name
    /// string. With defineColoringBase set, the target also becomes the color that ColoringClear
    /// returns to.
    /// </summary>
    public void Coloring( float transitionTime, Color targetColor, bool defineColoringBase = true )
    {
        _ColoringTime = transitionTime;
        _ColoringFromColor = _ColoringCurrentColor;
        _ColoringToColor = targetColor;
        this.StopCoroutine( "ColoringCoroutine" );
        this.StartCoroutine( "ColoringCoroutine" );
        if ( defineColoringBase ) _ColoringBase = targetColor;
    }

    /// <summary>
    /// Tweens from the current color back to _ColoringBase, the last base set by Coloring or
    /// ColoringImmediately.
    /// </summary>
    public void ColoringClear( float transitionTime )
    {
        _ColoringTime = transitionTime;
        _ColoringFromColor = _ColoringCurrentColor;
        _ColoringToColor = _ColoringBase;
        this.StopCoroutine( "ColoringCoroutine" );
        this.StartCoroutine( "ColoringCoroutine" );
    }

    /// <summary>
    /// Steps t by Time.deltaTime while t &lt;= _ColoringTime and blends RGB by t / _ColoringTime.
    /// Example: 0.25 s at 0.1 s frames blends at t = 0, 0.1 and 0.2, then t = 0.3 ends the loop.
    /// The final block sets the exact target, because the last blend stops short of it.
    /// </summary>
    IEnumerator ColoringCoroutine()
    {
        // Only RGB is blended. Each renderer keeps its own material alpha, which is read fresh on
        // every write.
        for ( float t = 0; t <= _ColoringTime; t += Time.deltaTime )
        {
            _ColoringCurrentChannels.r = Mathf.Lerp( _ColoringFromColor.r, _ColoringToColor.r, t / _ColoringTime );
            _ColoringCurrentChannels.g = Mathf.Lerp( _ColoringFromColor.g, _ColoringToColor.g, t / _ColoringTime );
            _ColoringCurrentChannels.b = Mathf.Lerp( _ColoringFromColor.b, _ColoringToColor.b, t / _ColoringTime );
            // _RendersToColoring, when set, replaces _Renders completely. _ColoringCurrentColor is
            // written only inside these loops, so with no renderers it keeps its old value, and
            // the next tween starts from there.
            if ( _RendersToColoring != null )
                foreach ( Renderer r in _RendersToColoring )
                {
                    _ColoringCurrentColor.r = _ColoringCurrentChannels.r;
                    _ColoringCurrentColor.g = _ColoringCurrentChannels.g;
                    _ColoringCurrentColor.b = _ColoringCurrentChannels.b;
                    _ColoringCurrentColor.a = r.material.color.a;
                    r.material.color = _ColoringCurrentColor;
                }
            else
                foreach ( Renderer r in _Renders )
                {
                    _ColoringCurrentColor.r = _ColoringCurrentChannels.r;
                    _ColoringCurrentColor.g = _ColoringCurrentChannels.g;
                    _ColoringCurrentColor.b = _ColoringCurrentChannels.b;
                    _ColoringCurrentColor.a = r.material.color.a;
                    r.material.color = _ColoringCurrentColor;
                }
            yield return null;
        }
        if ( _RendersToColoring != null )
            foreach ( Renderer r in _RendersToColoring )
            {
                _ColoringCurrentColor.r = _ColoringToColor.r;
                _ColoringCurrentColor.g = _ColoringToColor.g;
                _ColoringCurrentColor.b = _ColoringToColor.b;
                _ColoringCurrentColor.a = r.material.color.a;
                r.material.color = _ColoringCurrentColor;
            }
        else
            foreach ( Renderer r in _Renders )
            {
                _ColoringCurrentColor.r = _ColoringToColor.r;
                _ColoringCurrentColor.g = _ColoringToColor.g;
                _ColoringCurrentColor.b = _ColoringToColor.b;
                _ColoringCurrentColor.a = r.material.color.a;
                r.material.color = _ColoringCurrentColor;
            }
    }

    /// <summary>
    /// Sets the tint at once without blending. It does not stop a running ColoringCoroutine, so a
    /// tween already in progress keeps writing its own values on later frames.
    /// </summary>
    public void ColoringImmediately( Color targetColor, bool defineColoringBase )
    {
        if ( _RendersToColoring != null )
            foreach ( Renderer r in _RendersToColoring )
            {
                _ColoringCurrentColor.r = targetColor.r;
                _ColoringCurrentColor.g = targetColor.g;
                _ColoringCurrentColor.b = targetColor.b;
                _ColoringCurrentColor.a = r.material.color.a;
                r.material.color = _ColoringCurrentColor;
            }
        else
            foreach ( Renderer r in _Renders )
            {
                _ColoringCurrentColor.r = targetColor.r;
                _ColoringCurrentColor.g = targetColor.g;
                _ColoringCurrentColor.b = targetColor.b;
                _ColoringCurrentColor.a = r.material.color.a;
                r.material.color = _ColoringCurrentColor;
            }
        if ( defineColoringBase ) _ColoringBase = targetColor;
    }

    /// <summary>
    /// Sets the base tint at once. Like ColoringImmediately, it leaves any running tween alone.
    /// </summary>
    public void ColoringClearImmediately()
    {
        if ( _RendersToColoring != null )
            foreach ( Renderer r in _RendersToColoring )
            {
                _ColoringCurrentColor.r = _ColoringBase.r;
                _ColoringCurrentColor.g = _ColoringBase.g;
                _ColoringCurrentColor.b = _ColoringBase.b;
                _ColoringCurrentColor.a = r.material.color.a;
                r.material.color = _ColoringCurrentColor;
            }
        else
            foreach ( Renderer r in _Renders )
            {
                _ColoringCurrentColor.r = _ColoringBase.r;
                _ColoringCurrentColor.g = _ColoringBase.g;
                _ColoringCurrentColor.b = _ColoringBase.b;
                _ColoringCurrentColor.a = r.material.color.a;
                r.material.color = _ColoringCurrentColor;
            }
    }

    private void ColoringClear()
    {
        // A clear with a fixed 0.1 s transition.
        ColoringClear( 0.1f );
    }

    private void ColoringTo_Color_dot_fire()
    {
        // A 0.25 s tween to the fire tint that also sets it as the base, so later clears return to
        // the fire tint and not the earlier base.
        Coloring( 0.25f, Constants.Color_dot_fire, true );
    }

    /// <summary>
    /// With CalculateNearestXFromWidth set, the entity is treated as the span x ± _Width / 2. A
    /// fromX strictly inside the span is returned unchanged, and otherwise the nearer edge is
    /// returned. Example: x 10 and width 2 give a span of 9–11, so 12 returns 11 and 10.5 returns
    /// 10.5. Without the flag the centre x is returned.
    /// </summary>
    public float GetNearestX( float fromX )
    {
        if ( CalculateNearestXFromWidth )
        {
            float x0 = transform.position.x - 0.5f * _Width;
            float x1 = transform.position.x + 0.5f * _Width;
            if ( ( x0 < fromX ) && ( fromX < x1 ) ) return fromX;
            else
                if ( Mathf.Abs( x0 - fromX ) < Mathf.Abs( x1 - fromX ) ) return x0;
            else
                return x1;
        }
        return transform.position.x;
    }

    /// <summary>
    /// Empty in this class. Overriding classes supply the reaction.
    /// </summary>
    public virtual void ReactForAttackFromBack( bool hpZero, bool forceFlip = false )
    {
    }

    public void SetUnstoppable( bool value )
    {
        Unstoppable = value;
    }

    public bool IsUnstoppable()
    {
        return Unstoppable;
    }

    /// <summary>
    /// The removal uses the map held before the base call, and the add uses the map MapData holds
    /// after it. This keeps the entity registered with exactly one map.
    /// </summary>
    public override void SetMapData( MapData mapData )
    {
        if ( MapData != null ) MapData.RemoveDamageableEntity( this );

        base.SetMapData( mapData );

        MapData.AddDamageableEntity( this );
    }

    /// <summary>
    /// A null prefab is ignored. The item is created at the entity's root, and its release point is
    /// moved afterwards. With collisionWithEntitiesEnabled false, collision with entities is turned
    /// off and EnableCollisionWithEntities is invoked one second later, so the item can leave its
    /// owner without touching it.
    /// </summary>
    public void CreateItemAndDrop( GameObject prefab, float forceMultiplier = 1f, bool collisionWithEntitiesEnabled = true )
    {
        if ( prefab == null ) return;

        GameObject itemGo = GameManager._Instance.CreateGameObject( prefab, transform.position, Quaternion.identity, GameManager.eParentType.mapdata, MapData );
        ItemEntity itemEntity = itemGo.GetComponent<ItemEntity>();
        itemEntity.Initialize();

        if ( !collisionWithEntitiesEnabled )
        {
            itemEntity.CollisionWithEntitiesEnabled = false;
            itemEntity.Invoke( "EnableCollisionWithEntities", 1 );
        }

        itemEntity.UniqueSortingOrder = true;
        MapData.GetItems().Add( itemEntity );
        itemEntity.SetItemInUse( true );
        itemEntity.SetAnimState( ItemEntity.eAnimState.idle );
        itemEntity.ImpactEnabled = false;

        // The default release point is 0.5 above the root. It is also used whenever a hand
        // position falls inside a block.
        Vector3 releasePosition = new Vector3( transform.position.x, 0.5f + transform.position.y, transform.position.z );

        //бросание лута из рук
        if ( this is EnemyEntity )
        {
            // Infected animals and army machines drop from the default point. Other enemies use
            // the right-hand weapon node when they have one.
            switch ( ( this as EnemyEntity )._EnemyCategory )
            {
                case EnemyEntity.eEnemyCategory.infected_animal:
                case EnemyEntity.eEnemyCategory.army_machine:
                    break;
                default:
                    Transform t = ( this as EnemyEntity ).GetNodeTransform_right_hand_weapon_z( itemEntity );
                    if ( t != null )
                    {
                        releasePosition = t.position;
                        if ( MapData.IsBlock( releasePosition, true ) ) releasePosition = new Vector3( transform.position.x, 0.5f + transform.position.y, transform.position.z );
                    }
                    break;
            }
        }
        else
            if ( this is CharacterEntity )
        {
            releasePosition = ( this as CharacterEntity ).GetNodeTransform_right_hand_weapon_z( itemEntity ).transform.position;
            if ( MapData.IsBlock( releasePosition, true ) ) releasePosition = new Vector3( transform.position.x, 0.5f + transform.position.y, transform.position.z );
        }

        // The tilt is moved to the animation node as in the other throws. The item is then placed
        // at the release x and y, with y compensated for the difference between the release z and
        // the owner's z.
        itemEntity.ModifyAnimNodeRotation( ( itemEntity.GetFacingRight() ? 1 : -1 ) * Constants.AnimRotationX, itemEntity.transform.rotation.eulerAngles.y, itemEntity.transform.rotation.eulerAngles.z );
        itemEntity.transform.rotation = Quaternion.identity;
        itemEntity.transform.position = new Vector3( releasePosition.x, releasePosition.y + ( releasePosition.z - transform.position.z ) * Constants.AnimRotationXTan, transform.position.z );

        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = false;
        // The throw is random: either side with even odds, an XY angle of 20–80, a Z angle from
        // −90 to 90, a force of 1.5–2.8 and a curve lift of 6–8. Both force values are scaled by
        // forceMultiplier, so 1.5 gives a force of 2.25–4.2 and a lift of 9–12.
        _ThrowParameters.throwingRight = ( UnityEngine.Random.value < 0.5f );
        _ThrowParameters.directionXY = UnityEngine.Random.Range( 20f, 80f );
        _ThrowParameters.directionZ = UnityEngine.Random.Range( -90f, 90f );
        _ThrowParameters.force = forceMultiplier * UnityEngine.Random.Range( 1.5f, 2.8f );
        _ThrowParameters.forceInCurveY = forceMultiplier * UnityEngine.Random.Range( 6f, 8f );
        _ThrowParameters.rotation = 0;
        _ThrowParameters.randomRotation = false;
        itemEntity.StartThrowInCurve( _ThrowParameters );
    }

    /// <summary>
    /// Blueprint rolls use the highest modified luck among players. With no players, or when every
    /// player's luck is 0 or below, that luck is 0.
    /// </summary>
    public void DoHPZeroItemDrops_EnemyEntity( float attackerLuckPercent, EnemyEntity.eEnemyCategory enemyCategory )
    {
        List<GameObject> itemPrefabs = null;

        float maxPlayerLuck = 0;
        foreach ( PlayerEntity char0 in MapData._Players ) if ( maxPlayerLuck < char0.GetModifiedLuck() ) maxPlayerLuck = char0.GetModifiedLuck();

        // The 100 extra money drops are made before the category switch, so allies with
        // NeedExtraRewardWhenDie set also produce them.
        if ( NeedExtraRewardWhenDie )
            for ( int i = 0; i < 100; i++ )
                CreateItemAndDrop( GameManager._Instance._Items_autopick_money[ UnityEngine.Random.Range( 0, GameManager._Instance._Items_autopick_money.Length ) ], 1, true );

        switch ( enemyCategory )
        {
            case EnemyEntity.eEnemyCategory.ally:
                break;

            case EnemyEntity.eEnemyCategory.elite:
                itemPrefabs = GameManager._Instance.GetItemDropByEliteEnemy();
                foreach ( GameObject prefab in itemPrefabs ) CreateItemAndDrop( prefab, 1.5f, true );

                GameObject blueprintPrefab = null;
                // An elite gives a blueprint 50% of the time on mission_1 and 25% on mission_2,
                // and never on other mission types.
                switch ( GameManager._Instance.ActiveMissionType )
                {
                    case GameManager.eMissionType.mission_1:
                        if ( UnityEngine.Random.value < 0.5f )
                            blueprintPrefab = GameManager._Instance.GetRandomBluePrintPrefab( maxPlayerLuck );
                        break;

                    case GameManager.eMissionType.mission_2:
                        if ( UnityEngine.Random.value < 0.25f )
                            blueprintPrefab = GameManager._Instance.GetRandomBluePrintPrefab( maxPlayerLuck );
                        break;
                }

                // Unity's object-to-bool test skips a null prefab.
                if ( blueprintPrefab ) CreateItemAndDrop( blueprintPrefab, 1f, true );
                break;

            case EnemyEntity.eEnemyCategory.boss:
                itemPrefabs = GameManager._Instance.GetItemDropByBossEnemyWhenDie();
                foreach ( GameObject prefab in itemPrefabs ) CreateItemAndDrop( prefab, 1.5f, true );

                // Only the first player found with the CD disc gets an extra blueprint, rolled
                // with that player's own luck. The break stops the search, so there is at most one
                // extra per boss.
                foreach ( PlayerEntity char0 in MapData._Players )
                {
                    if ( char0.HasPassiveItem( ItemEntity.ePassiveType.cd_disc ) )
                    {
                        GameObject blueprintPrefab1 = GameManager._Instance.GetRandomBluePrintPrefab( char0.GetModifiedLuck() );
                        if ( blueprintPrefab1 ) CreateItemAndDrop( blueprintPrefab1, 1.5f, true );
                        break;
                    }
                }

                GameObject blueprintPrefab0 = GameManager._Instance.GetRandomBluePrintPrefab( maxPlayerLuck );
                if ( blueprintPrefab0 ) CreateItemAndDrop( blueprintPrefab0, 1f, true );
                break;

            default:
                // Ordinary enemies roll their loot with the attacker's luck percentage, not with
                // maxPlayerLuck.
                itemPrefabs = GameManager._Instance.GetItemDropByLowLevelEnemy( attackerLuckPercent );
                foreach ( GameObject prefab in itemPrefabs ) CreateItemAndDrop( prefab, 1f, true );
                break;
        }
    }

    /// <summary>
    /// Gives credit for the kill to the attacker's team leader when that leader is a player, and
    /// applies that player's on-kill effects. The credited entity is returned. A null attacker
    /// returns null, and nothing is applied.
    /// </summary>
    public DamageableEntity DoHPZeroAttackerSet_EnemyEntity( DamageableEntity entityWhoAttack )
    {
        DamageableEntity ret = entityWhoAttack;
        if ( ret )
        {
            PlayerEntity playerEntity = ret.GetTeamLeaderIfPlayerEntity();
            if ( playerEntity )
            {
                ret = playerEntity;
                playerEntity.TellOrderToPet( PetEntity.ePetType.pig );

                // The monster-eye endurance bonus stacks once per kill, up to 50 times in total,
                // tracked by NumVariablePassiveItem_monster_eye.
                if ( playerEntity.HasPassiveItem( ItemEntity.ePassiveType.monster_eye ) && playerEntity.NumVariablePassiveItem_monster_eye < 50 )
                {
                    playerEntity.DoEnduranceUp( 1f );
                    playerEntity.NumVariablePassiveItem_monster_eye += 1;
                }
            }

            // The kiss-of-death ability has a 10% chance to heal 8 and play its effect. All heals
            // here go through Heal, so they are ignored while the credited entity is dead and are
            // raised by the phonendoscope.
            if ( ret.IsAbilityUnlocked( ItemEntity.eBluePrintType.ability_kiss_of_death ) )
            {
                if ( UnityEngine.Random.value < 0.1f )
                {
                    ret.PlayEffect( "ability_kiss_of_death", ret.GetFacingRight(), true );
                    ret.Heal( 8 );
                }
            }

            if ( ret.HasPassiveItem( ItemEntity.ePassiveType.vampires_false_tooth ) ) ret.Heal( 4 );

            // The syringe refills a credited entity below 20 HP, but only when the victim is an
            // EliteEntity. Example: max 100 and HP 12.5 give Heal((int)87.5 = 87), which leaves
            // 99.5. The Max(1, …) ensures at least 1 is requested.
            if ( ret.HasPassiveItem( ItemEntity.ePassiveType.syringe ) )
                if ( ret._CurrentHP < 20 )
                    if ( this is EliteEntity )
                    {
                        float maxHP = ret.GetModifiedPrimaryStatistic( ePrimaryStatistic.hp, ret._MaxHP );
                        ret.Heal( Mathf.Max( 1, (int)( maxHP - ret._CurrentHP ) ) );
                    }
        // Necromancy and flow are triggered on the credited entity when it has them, whether or
        // not that entity is a player.
        if ( ret.GetExtraStatistic( eExtraStatistic.necromancy ) ) ret.DoExtraStatistic( eExtraStatistic.necromancy );
        if ( ret.GetExtraStatistic( eExtraStatistic.flow ) ) ret.DoExtraStatistic( eExtraStatistic.flow );
        }

        return ret;
    }
}
