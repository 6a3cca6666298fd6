/*
 * Fills one player's info panel with avatar, localized name, title, feature and monument list.
 * Init must set the index before the first enable. Networked games always show the local client's
 * player whatever the index. In single-player the panel returns early, leaving its old content,
 * when no player has this index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using NorbeVex;

public class UIInfoPlayer : MonoBehaviour
{
    public Image avatar;
    public Localize nameText;
    public Localize titleText;
    public Localize featureText;
	public Image[] images;
    public Text text;
    [I2.Loc.TermsPopup]
    public string emptyTerm;
    private int playerIndex;

    public void Init(int playerIndex)
    {
        this.playerIndex = playerIndex;
    }

    private void OnEnable()
    {
        PlayerObject player = null;
        if (!JRNetworkManager.Instance.IsSinglePlayer)
        {
            player = ClientManager.Instance.player;
        }
        else 
        {
            List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();
            if (playerIndex >= players.Count)
            {
                return;
            }
            player = players[playerIndex].creature;
        }

        // All three terms come from the player key plus a suffix. Key "k" gives "k_name",
        // "k_title" and "k_feature".
        string term = player.key;
        avatar.sprite = player.Avatar;
        avatar.SetNativeSize();
        nameText.Term = term + "_name";
        titleText.Term = term + "_title";
        featureText.Term = term + "_feature";

        List<int> monumentList = player.monumentList;
        DataManager dataManager = GameManager.GetManager<DataManager>();
        string str = "";
        bool isFirst = true;
		// Shows one monument per image slot and hides unused slots. Monuments beyond the number of
		// images are neither shown nor named.
		for (int i = 0; i < images.Length; i++)
        {
            if(i < monumentList.Count)
            {
                GameObject go = dataManager.GetPrefabByID(monumentList[i]);
                images[i].sprite = go.GetComponent<SpriteRenderer>().sprite;
                images[i].gameObject.SetActive(true);

                // isFirst keeps " / " between names only, never in front of the first.
                if(!isFirst)
                {
                    str += " / ";
                }
                isFirst = false;
                str += LocalizationManager.GetTranslation(go.GetComponent<MonumentItem>().infoTerm);
            }
            else
            {
                images[i].gameObject.SetActive(false);
            }
        }
        // With no monuments the text falls back to the emptyTerm translation.
        if(str == "")
        {
            str += LocalizationManager.GetTranslation(emptyTerm);
        }
        text.text = str;
	}
}
