/*
 * Shows the current run's elapsed game time each frame, read from StatisticManager; the kill,
 * damage and coin counts returned alongside it are ignored.
 */
using UnityEngine;
using TMPro;
using NorbeVex;

public class UITimer : MonoBehaviour
{
	public TextMeshProUGUI timeText;
	
	private void Update()
	{
		float timeGame = 0f;
		int kill = 0;
		int playerDamaged = 0;
		int coinCollected = 0;
		GameManager.GetManager<StatisticManager>().GetOnceData(ref timeGame, ref kill, ref playerDamaged, ref coinCollected);
		timeText.text = GlobalFunction.TimeToStringSpecial(timeGame);
	}
}
