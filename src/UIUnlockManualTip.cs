/*
 * Unlock popup for an achievement or creature that stays for four seconds of unscaled time, so it
 * still expires while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using NorbeVex;

public class UIUnlockManualTip : MonoBehaviour
{
	public Image itemImage;
	public Localize titleText;
	public Localize nameText;

	private float timer;
	private float dispearTime = 4f;

	private void Update()
	{
		timer += Time.unscaledDeltaTime;

		if (timer > dispearTime)
		{
			gameObject.SetActive(false);
		}
	}

	public void Show(string key)
	{
		var dataManager = GameManager.GetManager<DataManager>();
		// A key matching an achievement type name shows achievement art at native size. Any other
		// key is treated as a creature, and its sprite is fitted inside 150 by 150.
		var achievementDefine = dataManager.config.Achievement.Find(x => x.AchievementType.ToString() == key);

		Sprite sprite;
		if (achievementDefine == null)
		{
			sprite = dataManager.GetSpriteByKey(key);
			titleText.Term = "menu_label_creatureUnlockTip";
			nameText.Term = key;
		}
		else
		{
			sprite = Resources.Load<Sprite>("Textures/Achievements/" + key);
			titleText.Term = "menu_label_achievementUnlockTip";
			nameText.Term = "achievement_title_" + key;
		}
		// Without a sprite the tip is not shown and the timer is not reset, though the text terms
		// have already changed.
		if (sprite == null)
		{
			return;
		}
		itemImage.sprite = sprite;

		if (achievementDefine == null)
		{
			var maxSize = new Vector2(150, 150);
			itemImage.rectTransform.sizeDelta = GlobalFunction.GetMaxSize(itemImage.sprite.textureRect.size, maxSize);
		}
		else
		{
			itemImage.SetNativeSize();
		}
		timer = 0f;
		// Toggling the object off and on re-fires its enable callbacks, even when the tip is
		// already visible.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}
}
