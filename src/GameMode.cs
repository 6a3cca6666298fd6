/*
 * The base for game modes: Load and Unload toggle isLoad. A mode is stored as JSON holding the
 * concrete type's full name and rebuilt by reflection through its parameterless constructor.
 * NormalGameMode overrides both methods with empty bodies, so isLoad is not changed for it.
 */
using System;
using SimpleJSON;
using NorbeVex;

public abstract class GameMode
{
    public string describeTerm;
    public bool isLoad;
    
    public virtual void Load() {
        isLoad = true;
    }

    public virtual void Unload() {
        isLoad = false;
    }

    public JSONNode Serialize() {
        return new JSONString(this.GetType().ToString());
    }

    public static GameMode Deserialize(JSONNode json) {
        // The type name is looked up only in the assembly that defines GameMode, so modes declared
        // elsewhere are not found.
        return (GameMode)Activator.CreateInstance(System.Reflection.Assembly.GetAssembly(typeof(GameMode)).GetType(json));
    }
}

public class NormalGameMode : GameMode
{

    public override void Load() {}

    public override void Unload() {}
}
