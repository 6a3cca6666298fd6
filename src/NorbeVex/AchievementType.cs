/*
 * Lists every achievement the game knows; a row of the Achievement table names one of these
 * through its AchievementType field. The members fall into kill, death, clear, money, loot and
 * unlock achievements. The enum stores no numbers, so any counting comes from that row's Progress
 * and Stats.
 */
namespace NorbeVex
{
    /// <summary>
    /// Achievements; the name is the key on every platform.
    /// </summary>
    public enum AchievementType
    {
        kill_apple_100,
        kill_pear_100,
        kill_melon_100,
        kill_boss_towser,
        kill_boss_cactus,
        kill_boss_cake,
        kill_boss_spider,
        kill_boss_pearGod,
        kill_boss_treeMom,
        kill_boss_drameLin,
        kill_boss_durian,
        kill_boss_ghost,
        kill_boss_threeSnake,
        dead_first_time,
        dead_10_times,
        dead_medic_master,
        clear_hard_mode_3,
        clear_hard_mode_6,
        clear_hard_mode_10,
        clear_normal_mode,
        clear_alpha,
        clear_ponpon,
        clear_tokoroa,
        clear_emy,
        clear_pandaa,
        clear_appleMan,
        clear_hunter,
        clear_mirai,
        clear_boborot,
        clear_duo,
        keep_all_money,
        loot_money_10000,
        loot_random_chest,
        unlock_weapon_40,
        unlock_weapon_80,
        unlock_enemy_all,
    }
}
