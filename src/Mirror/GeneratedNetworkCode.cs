/*
 * Serializes DamageInfo, AttackInfo, string arrays and Character arrays to and from Mirror's
 * NetworkWriter and NetworkReader. Each write method emits fields in a fixed order and its read
 * counterpart consumes them in that same order, so any change to one must be matched in the other.
 * Enums travel as packed 32-bit integers and floats as singles. Arrays carry a length prefix, with
 * -1 standing for null, and readers reject a count larger than the bytes left.
 */
using System.IO;
using System.Runtime.InteropServices;
using NorbeVex;

namespace Mirror
{
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        public GeneratedNetworkCode()
        {
        }

        public static void _WriteDamageInfo_None(NetworkWriter writer, DamageInfo value)
        {
            writer.WritePackedInt32(value.ownerID);
            // Enum fields are cast to int, so even a value outside the defined members round-trips
            // unchanged.
            writer.WritePackedInt32((int)value.faction);
            writer.WriteSingle(value.damage);
            writer.WriteBoolean(value.isCrit);
            writer.WritePackedInt32((int)value.category);
            writer.WritePackedInt32((int)value.attribute);
            writer.WriteVector2(value.forceVector);
            writer.WriteVector3(value.position);
        }

        /// <summary>
        /// Object initializer assignments run in textual order, so the reads follow the exact write
        /// sequence above.
        /// </summary>
        public static DamageInfo _ReadDamageInfo_None(NetworkReader reader)
        {
            return new DamageInfo
            {
                ownerID = reader.ReadPackedInt32(),
                faction = (Faction)reader.ReadPackedInt32(),
                damage = reader.ReadSingle(),
                isCrit = reader.ReadBoolean(),
                category = (DamageCategory)reader.ReadPackedInt32(),
                attribute = (DamageAttribute)reader.ReadPackedInt32(),
                forceVector = reader.ReadVector2(),
                position = reader.ReadVector3()
            };
        }

        public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
        {
            // Null and empty stay distinct: null writes -1, while an empty array writes 0 and no
            // elements.
            if (value == null)
            {
                writer.WritePackedInt32(-1);
            }
            else
            {
                int num = value.Length;
                writer.WritePackedInt32(num);
                for (int i = 0; i < value.Length; i++)
                {
                    writer.WriteString(value[i]);
                }
            }
        }

        public static string[] _ReadArrayString_None(NetworkReader reader)
        {
            int num = reader.ReadPackedInt32();
            if (num < 0)
            {
                return null;
            }
            // Guards the allocation: a count above the remaining bytes, such as 50 with 10 left,
            // throws EndOfStreamException before the array is created.
            if (num > reader.Length - reader.Position)
            {
                throw new EndOfStreamException("Received array that is too large: " + num);
            }
            string[] array = new string[num];
            for (int i = 0; i < num; i++)
            {
                // Elements are read in the same order the writer emitted them.
                array[i] = reader.ReadString();
            }
            return array;
        }

        /// <summary>
        /// Same field order as the AttackInfo declaration; _ReadAttackInfo_None must read in
        /// exactly this sequence.
        /// </summary>
        public static void _WriteAttackInfo_None(NetworkWriter writer, AttackInfo value)
        {
            writer.WritePackedInt32(value.ownerID);
            writer.WritePackedInt32((int)value.faction);
            writer.WriteVector3(value.aimPivot);
            writer.WriteVector2(value.direction);
            // accumulatedLevel is packed like the enums, while critRateAdd is written as a raw
            // single.
            writer.WritePackedInt32(value.accumulatedLevel);
            writer.WriteSingle(value.critRateAdd);
        }

        public static AttackInfo _ReadAttackInfo_None(NetworkReader reader)
        {
            return new AttackInfo
            {
                ownerID = reader.ReadPackedInt32(),
                faction = (Faction)reader.ReadPackedInt32(),
                aimPivot = reader.ReadVector3(),
                direction = reader.ReadVector2(),
                accumulatedLevel = reader.ReadPackedInt32(),
                critRateAdd = reader.ReadSingle()
            };
        }

        public static void _WriteArrayCharacter_None(NetworkWriter writer, Character[] value)
        {
            if (value == null)
            {
                // Same null convention as the string array writer: -1 marks a null array.
                writer.WritePackedInt32(-1);
            }
            else
            {
                int num = value.Length;
                writer.WritePackedInt32(num);
                for (int i = 0; i < value.Length; i++)
                {
                    // Each Character is sent as its integer value, packed like the other enums.
                    writer.WritePackedInt32((int)value[i]);
                }
            }
        }

        public static Character[] _ReadArrayCharacter_None(NetworkReader reader)
        {
            int num = reader.ReadPackedInt32();
            if (num < 0)
            {
                return null;
            }
            // Same size check as the string reader, applied before allocating the Character array.
            if (num > reader.Length - reader.Position)
            {
                throw new EndOfStreamException("Received array that is too large: " + num);
            }
            Character[] array = new Character[num];
            for (int i = 0; i < num; i++)
            {
                // Casting back from int accepts any integer, including one that matches no
                // Character member.
                array[i] = (Character)reader.ReadPackedInt32();
            }
            return array;
        }
    }
}
