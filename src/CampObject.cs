/*
 * Shows or hides camp objects depending on whether the person they belong to has been saved, by
 * fading renderer alpha and restarting or stopping particles. Each type folds to its base person
 * for the saved check, and damaged structures use the inverse, so they show only while that person
 * is not saved. Awake makes every object visible, SetVisibility applies the saved check, and
 * DeActivateIfNotVisible then removes the hidden ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampObject : MonoBehaviour
{
    public enum eType
    {
        undefined = 0,

        medic = 100,
        medic_structure = 200,
        medic_structure_damaged = 300,
        vr_specialist = 400,
        vr_specialist_structure = 500,
        vr_specialist_structure_damaged = 600,
        supply_specialist = 700,
        supply_specialist_structure = 800,
        supply_specialist_structure_damaged = 900,
        gunsmith = 1000,
        gunsmith_structure = 1100,
        gunsmith_structure_damaged = 1200,
        camp_trader = 1300,
        camp_trader_structure = 1400,
        camp_trader_structure_damaged = 1500,
    }

    public eType Type;
    private bool Visible = false;

    [HideInInspector]
    private Renderer[] _Renders;
    private ParticleSystem[] _ParticleSystems;

    protected virtual void Awake()
    {
        _Renders = GetComponentsInChildren<Renderer>(true);
        _ParticleSystems = GetComponentsInChildren<ParticleSystem>(true);

        SetVisibleInternal(true);
    }

    /// <summary>
    /// Folds each structure and damaged-structure variant to its base person type. undefined and
    /// any unmatched value stay undefined.
    /// </summary>
    private eType GetSavedPersonType()
    {
        eType type = eType.undefined;

        switch (Type)
        {
            case eType.medic:
            case eType.medic_structure:
            case eType.medic_structure_damaged:
                type = eType.medic;
                break;
            case eType.vr_specialist:
            case eType.vr_specialist_structure:
            case eType.vr_specialist_structure_damaged:
                type = eType.vr_specialist;
                break;
            case eType.supply_specialist:
            case eType.supply_specialist_structure:
            case eType.supply_specialist_structure_damaged:
                type = eType.supply_specialist;
                break;
            case eType.gunsmith:
            case eType.gunsmith_structure:
            case eType.gunsmith_structure_damaged:
                type = eType.gunsmith;
                break;
            case eType.camp_trader:
            case eType.camp_trader_structure:
            case eType.camp_trader_structure_damaged:
                type = eType.camp_trader;
                break;
        }

        return type;
    }

    //------------------------------------------------------------------------------------------------
    public void SetVisibility()
    {
        // Damaged variants invert the result: with the medic saved, the medic and medic_structure
        // show while medic_structure_damaged hides.
        bool visible = GameManager._Instance.IsPersonSaved(GetSavedPersonType());

        switch (Type)
        {
            case eType.medic_structure_damaged:
            case eType.vr_specialist_structure_damaged:
            case eType.supply_specialist_structure_damaged:
            case eType.gunsmith_structure_damaged:
            case eType.camp_trader_structure_damaged:
                visible = !visible;
                break;
        }

        SetVisibleInternal(visible);
    }

    //----------------
    private void SetVisibleInternal(bool visible)
    {
        // Visible starts false, so Awake's call with true passes this check and sets alpha 1 on
        // every renderer.
        if (Visible == visible)
        {
            return;
        }
        
        for (int i = 0; i < _Renders.Length; i++)
        {
            Renderer render = _Renders[i];

            Color color;
            // Keeps each material's RGB and changes only alpha. Reading render.material gives each
            // renderer its own material instance.
            color.r = render.material.color.r;
            color.g = render.material.color.g;
            color.b = render.material.color.b;

            if (visible)
            {
                color.a = 1f;
            }
            else
            {
                color.a = 0f;
            }

            render.material.color = color;
        }

        for (int i = 0; i < _ParticleSystems.Length; i++)
        {
            ParticleSystem particleSystem = _ParticleSystems[i];

            particleSystem.Stop();
            particleSystem.Clear();
            // Particles are always stopped and cleared, and restarted only when shown.
            if (visible)
            {
                particleSystem.Play();
            }
        }

        Visible = visible;
    }

    public void DeActivateIfNotVisible()
    {
        if (Visible)
        {
            return;
        }

        // A hidden object is removed through its smashable entity if it has one, otherwise its
        // door is closed. In both cases the object is deactivated.
        SmashableEntity smashableEntity = GetComponent<SmashableEntity>();
        if (smashableEntity != null)
        {
            smashableEntity.DestroyEntity();
        }
        else
        {
            DoorEntity doorEntity = GetComponent<DoorEntity>();
            if (doorEntity != null)
            {
                doorEntity.CloseTheDoor();
            }
        }
        gameObject.SetActive(false);
    }
}
