/*
 * Checks Mirror's generated serializers: values are written into one NetworkWriter and read back
 * from a NetworkReader over its bytes. The reader moves through the buffer in sequence, so the
 * reads must follow the write order.
 */
using System.IO;
using Mirror;
using NorbeVex;
using UnityEngine;
using Xunit;

public class NetworkCodeTests
{
    [Fact]
    public void DamageAndAttackInfoRoundTripInFieldOrder()
    {
        // Every field gets a non-default value, with a negative ID and a float fraction, so a
        // dropped or swapped field makes Equal fail.
        var damage = new DamageInfo
        {
            ownerID = -7, faction = Faction.Monster, damage = 12.5f, isCrit = true,
            category = DamageCategory.AOE, attribute = DamageAttribute.Fire,
            forceVector = new Vector2(1, -2), position = new Vector3(3, 4, 5)
        };
        var attack = new AttackInfo
        {
            ownerID = 42, faction = Faction.Player, aimPivot = new Vector3(1, 2, 0),
            direction = new Vector2(0, 1), accumulatedLevel = 3, critRateAdd = 0.25f
        };
        var writer = new NetworkWriter();
        GeneratedNetworkCode._WriteDamageInfo_None(writer, damage);
        GeneratedNetworkCode._WriteAttackInfo_None(writer, attack);

        var reader = new NetworkReader(writer.ToArray());
        Assert.Equal(damage, GeneratedNetworkCode._ReadDamageInfo_None(reader));
        Assert.Equal(attack, GeneratedNetworkCode._ReadAttackInfo_None(reader));
        // Position equal to Length means all bytes were used, so neither reader took too few or
        // too many.
        Assert.Equal(reader.Length, reader.Position);
    }

    [Fact]
    public void ArraysKeepNullApartFromEmptyAndRejectOversizedCounts()
    {
        var writer = new NetworkWriter();
        // Null and an empty array are written one after the other and must come back as different
        // values.
        GeneratedNetworkCode._WriteArrayString_None(writer, null);
        GeneratedNetworkCode._WriteArrayString_None(writer, new string[0]);
        GeneratedNetworkCode._WriteArrayCharacter_None(writer, new[] { Character.player_lily, Character.unknown });
        var reader = new NetworkReader(writer.ToArray());
        Assert.Null(GeneratedNetworkCode._ReadArrayString_None(reader));
        Assert.Empty(GeneratedNetworkCode._ReadArrayString_None(reader));
        Assert.Equal(new[] { Character.player_lily, Character.unknown }, GeneratedNetworkCode._ReadArrayCharacter_None(reader));

        var bad = new NetworkWriter();
        // The count claims 1000 strings but only one follows, so reading runs out of bytes.
        bad.WritePackedInt32(1000);
        bad.WriteString("only one");
        Assert.Throws<EndOfStreamException>(() => GeneratedNetworkCode._ReadArrayString_None(new NetworkReader(bad.ToArray())));
    }
}
