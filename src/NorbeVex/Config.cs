/*
 * Holds every config table as a list of rows and answers lookups of weapons and items by ID and of
 * enemies by Key. Deserialize fills the lists from a tabtoy DataReader, one table name each, and
 * then builds the three lookup dictionaries from those lists. Until Deserialize has run on the
 * instance, the Get methods return their fallback.
 */
using System.Collections.Generic;
using tabtoy;

namespace NorbeVex
{
    /// <summary>
    /// The game's config tables, loaded from Resources "Config".
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Each list is filled by Deserialize from the table of the same name; AddRange appends to
        /// whatever the list already holds.
        /// </summary>
        public List<WeaponDefine> Weapon = new List<WeaponDefine>();
        public List<WeaponBuffDefine> WeaponBuff = new List<WeaponBuffDefine>();
        public List<EnemyDefine> Enemy = new List<EnemyDefine>();
        public List<PetDefine> Pet = new List<PetDefine>();
        public List<PlayerDefine> Player = new List<PlayerDefine>();
        public List<PlayerTalentDefine> PlayerTalent = new List<PlayerTalentDefine>();
        public List<AchievementDefine> Achievement = new List<AchievementDefine>();
        public List<ItemDefine> Item = new List<ItemDefine>();
        public List<ColosseumBuffDefine> ColosseumBuff = new List<ColosseumBuffDefine>();
        public List<RoomSceneDefine> RoomScene = new List<RoomSceneDefine>();
        public List<BossRushDefine> BossRush = new List<BossRushDefine>();

        private readonly Dictionary<int, WeaponDefine> weaponByID = new Dictionary<int, WeaponDefine>();
        private readonly Dictionary<int, ItemDefine> itemByID = new Dictionary<int, ItemDefine>();
        private readonly Dictionary<string, EnemyDefine> enemyByKey = new Dictionary<string, EnemyDefine>();

        /// <summary>
        /// Returns def, which is null unless given, when no weapon row has this ID; GetItemByID
        /// works the same way for items.
        /// </summary>
        public WeaponDefine GetWeaponByID(int id, WeaponDefine def = null)
        {
            return weaponByID.TryGetValue(id, out WeaponDefine ret) ? ret : def;
        }

        public ItemDefine GetItemByID(int id, ItemDefine def = null)
        {
            return itemByID.TryGetValue(id, out ItemDefine ret) ? ret : def;
        }

        public EnemyDefine GetEnemyByKey(string key, EnemyDefine def = null)
        {
            // A null key returns def at once, because Dictionary.TryGetValue throws on a null key.
            return key != null && enemyByKey.TryGetValue(key, out EnemyDefine ret) ? ret : def;
        }

        public static void Deserialize(Config ins, DataReader reader)
        {
            ins.Weapon.AddRange(reader.ReadList<WeaponDefine>("Weapon"));
            ins.WeaponBuff.AddRange(reader.ReadList<WeaponBuffDefine>("WeaponBuff"));
            ins.Enemy.AddRange(reader.ReadList<EnemyDefine>("Enemy"));
            ins.Pet.AddRange(reader.ReadList<PetDefine>("Pet"));
            ins.Player.AddRange(reader.ReadList<PlayerDefine>("Player"));
            ins.PlayerTalent.AddRange(reader.ReadList<PlayerTalentDefine>("PlayerTalent"));
            ins.Achievement.AddRange(reader.ReadList<AchievementDefine>("Achievement"));
            ins.Item.AddRange(reader.ReadList<ItemDefine>("Item"));
            ins.ColosseumBuff.AddRange(reader.ReadList<ColosseumBuffDefine>("ColosseumBuff"));
            ins.RoomScene.AddRange(reader.ReadList<RoomSceneDefine>("RoomScene"));
            ins.BossRush.AddRange(reader.ReadList<BossRushDefine>("BossRush"));

            // The first row of an ID or key answers its lookup.
            foreach (var row in ins.Weapon)
                if (!ins.weaponByID.ContainsKey(row.ID)) ins.weaponByID.Add(row.ID, row);
            // Checking ContainsKey before Add keeps a repeated ID from throwing, as Dictionary.Add
            // does on a duplicate key.
            foreach (var row in ins.Item)
                if (!ins.itemByID.ContainsKey(row.ID)) ins.itemByID.Add(row.ID, row);
            // Enemy rows with a null Key stay in the Enemy list but are left out of the lookup.
            foreach (var row in ins.Enemy)
                if (row.Key != null && !ins.enemyByKey.ContainsKey(row.Key)) ins.enemyByKey.Add(row.Key, row);
        }
    }
}
