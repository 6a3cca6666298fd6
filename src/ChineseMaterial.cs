/*
 * At Awake, swaps this object's particle renderer material for cnMaterial when the current
 * localization language name contains "Chinese". Otherwise it leaves the material unchanged.
 */
using UnityEngine;
using I2.Loc;

public class ChineseMaterial : MonoBehaviour
{
    public Material cnMaterial;

	void Awake(){
		ParticleSystemRenderer renderer = GetComponent<ParticleSystemRenderer>();
		string language = LocalizationManager.CurrentLanguage;

		if (renderer&& language.Contains("Chinese"))
		{
			renderer.material = cnMaterial;
		}
	}

}
