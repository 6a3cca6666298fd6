/*
 * Editor-created asset holding buff names, costs and localization terms for their descriptions.
 */
using UnityEngine;
using I2.Loc;

[CreateAssetMenu(menuName = "NorbeVex/Create BuffData ")]
public class BuffData : ScriptableObject {
	public string[] buffNames;
	public int[] buffCosts;
	[TermsPopup]public string[] buffDescribes;
}
