using UnityEngine;

public partial class GameManager : MonoBehaviour {

    /// <summary>
    /// Values step by ten, which leaves gaps so a new spell can take an unused number without
    /// renumbering the others. invalid is 0, the value an unassigned field of this type holds.
    /// </summary>
    public enum eSpellID {
        invalid = 0,
        enrage = 10,
        eagle_attack = 20,
        acid_cyclone = 30,
        electric_aura = 40,
        meteor_shower = 50,
        drone_attack = 60,
        fallen_arrows = 70,
        lightning = 80,
        supply = 90,
        reinforcement = 100,
        shield = 110,
        music_box = 120,
        oil_bomb = 130,
        buzz_saw = 140,
        bear_trap = 150,
        skeleton = 160,
        badge_rain = 170,
        curse_of_chief = 180,
        weak = 190,
        vulnerable = 200,
        snowstorm = 210,
        barbed_wire = 220,
        electric_orb = 230,
    }

    /// <summary>
    /// Numbers are sparse, so they cannot serve as array indices. not_set is 0, the value an
    /// unassigned field holds.
    /// </summary>
    public enum eWeatherID {
        not_set = 0,
        outside_bright_sun = 10,
        outside_sunset = 12,
        outside_late_sunset = 14,
        outside_smog = 17,
        outside_day_rain_light = 19,
        outside_day_rain = 20,
        outside_midnight = 25,
        outside_midnight_rain = 27,
        inside_dark_dungeon = 30,
        inside_mine = 40,

        /// <summary>
        /// Unique interiors occupy the separate 101 to 110 block.
        /// </summary>
        inside_unique_01 = 101,
        inside_unique_02 = 102,
        inside_unique_03 = 103,
        inside_unique_04 = 104,
        inside_unique_05 = 105,
        inside_unique_06 = 106,
        inside_unique_07 = 107,
        inside_unique_08 = 108,
        inside_unique_09 = 109,
        inside_unique_10 = 110,
    }

}
