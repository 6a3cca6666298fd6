/*
 * Finds which controller element is bound to a Rewired action and loads its sprite from Resources
 * under Textures/RewiredIcon/<hardware>/<button>. The search widens in stages. It starts with the
 * player's last active controller, or all keyboard and mouse controllers when that was a keyboard
 * or mouse. It then tries every player on that controller, then the player's own controllers, then
 * every player with every controller. Each stage after the first runs only while buttonIndex is
 * still -1. A lazily created persistent instance holds the category names that are searched.
 */
using Rewired;

using UnityEngine;
using NorbeVex;

// 领取按钮图标的类
public class RewiredActionIcon : MonoBehaviour {

    // 预控制 Dont Destroy On Load 用的参考对象
    static RewiredActionIcon instance;

    public const string Attack = "Attack";

    /// <summary>
    /// Created on first access and kept across scene loads; GetButtonByAction reaches categoryNames
    /// through it.
    /// </summary>
    public static RewiredActionIcon Instance {
        get {
            if (instance == null) {
                GameObject go = new GameObject("RewiredActionIcon");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<RewiredActionIcon>();
            }

            return instance;
        }
    }

    // 希望索引能搜索到的分类名称
    private string[] categoryNames = { "Default", "Menu", "Assignment" };

    // 提供的两个统一接口，分别透过名称或者编号寻找按键对应图标的接口
    public static IconInfo GetIconByAction(string actionName, PlayerObject playerObject) {
        // In single-player, finds the player whose creature matches and uses that player's input
        // id; otherwise player 0 is used. With no match, an empty result with buttonIndex -1 is
        // returned.
        if (JRNetworkManager.Instance.IsSinglePlayer) {
            foreach (SCPlayer p in GameManager.GetManager<LogicManager>().GetPlayers()) {
                if (p.creature == playerObject) {
                    return GetIconByAction(actionName, p.Input.id);
                }
            }
        } else {
            return GetIconByAction(actionName, 0);
        }
        return new IconInfo("", -1, "", null);
    }

    public static IconInfo GetIconByAction(string actionName, int playerId = -1) {
        IconInfo iconInfo = new IconInfo("", -1, "", null);

        Player player = null;
        Controller controller = null;
        System.Collections.Generic.IEnumerable<Controller> controllers = null;

        // 透过编号或者系统变量取得对应控制器物件
        if (playerId == -1) {
            // -1 selects the system player and looks at controllers across all players.
            player = ReInput.players.SystemPlayer;
            controller = ReInput.controllers.GetLastActiveController();
            controllers = ReInput.controllers.Controllers;
        } else {
            player = ReInput.players.GetPlayer(playerId);
            controller = player.controllers.GetLastActiveController();
            controllers = player.controllers.Controllers;
        }

        if (controller != null) {
            // Keyboard and mouse are searched together, so a binding on either is found whichever
            // of them was used last.
            if (controller.type == ControllerType.Mouse || controller.type == ControllerType.Keyboard) {
                foreach (Controller c in controllers) {
                    if (c.type == ControllerType.Keyboard || c.type == ControllerType.Mouse) {
                        GetButtonByAction(player, c, actionName, iconInfo);
                    }
                }
            } else {
                GetButtonByAction(player, controller, actionName, iconInfo);
            }

            // Tries the other players' maps on the same controller, covering actions that are
            // mapped only for another player.
            foreach (Player p in ReInput.players.AllPlayers) {
                if (iconInfo.buttonIndex != -1)
                    break;
                GetButtonByAction(p, controller, actionName, iconInfo);
            }
        }

        // 依照当前设备和玩家索引到指令的图标名称和呈现 Hint 的名称
        foreach (Controller c in controllers) {
            if (iconInfo.buttonIndex != -1)
                break;
            GetButtonByAction(player, c, actionName, iconInfo);
        }

        foreach (Player p in ReInput.players.AllPlayers) {
            foreach (Controller c in ReInput.controllers.Controllers) {
                if (iconInfo.buttonIndex != -1)
                    break;
                GetButtonByAction(p, c, actionName, iconInfo);
            }
        }

        // The sprite is loaded only for a found binding, and Resources.Load gives null when no
        // sprite exists at that path.
        if (iconInfo.buttonIndex != -1) {
            iconInfo.sprite = Resources.Load<Sprite>("Textures/RewiredIcon/" + iconInfo.hardwareName + "/" + iconInfo.buttonName);
        }

        return iconInfo;
    }

    // 解析 ControllerInfo 和 ActionName 的回传路由，实际读取更深层次地对应资料
    private static void GetButtonByAction(Player player, Controller controller, string actionName, IconInfo iconInfo) {
        // 依照希望索引的资料顺序逐迹查询
        foreach (string name in Instance.categoryNames) {
            // Categories are searched in categoryNames order, and every matching element
            // overwrites iconInfo, so the last match wins. A search that finds nothing leaves
            // iconInfo as it was.
            ControllerMap controllerMap = player.controllers.maps.GetFirstMapInCategory(controller, name);
            if (controllerMap != null) {
                foreach (ActionElementMap aem in controllerMap.ElementMapsWithAction(actionName)) {
                    // 回传索引编号
                    iconInfo.buttonIndex = aem.elementIdentifierId;

                    // 依照规则取得前端要使用的换装名称
                    iconInfo.buttonName = ButtonNameFormat(aem.elementIdentifierName);
                    // Keeps only the text before the first space, so "Keyboard 2" becomes
                    // "Keyboard"; a name with no space is kept whole.
                    iconInfo.hardwareName = ControllerNameFormat(controller.name);
                }
            }
        }
    }

    // 换装
    private static string ControllerNameFormat(string originString) {
        // 去除 Controller 后面的编号，仅保留名称
        return originString.Split(' ')[0];
    }

    private static string ButtonNameFormat(string originString) {
        // 先保持原样，贯彻依照换装名称搜寻的思考
        return originString;
    }
}
