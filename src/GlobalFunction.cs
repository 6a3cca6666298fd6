/*
 * Static helpers for gameplay, input, audio, animation, text and coroutines. Each needs only its
 * arguments and the scene and managers it reaches, with no state of its own. The coroutine helpers
 * form one chain: StartCoroutine creates a temporary host GameObject, CoroutineAddon runs the
 * given routine on it and then destroys the host, and WaitForRpc sends its waiting routine down
 * the same path. The controller helpers nest too, going from every player down to a single
 * controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
using Mirror;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Rewired;
using NorbeVex;
using DG.Tweening;

/// <summary>
/// Component with no behaviour, added to temporary GameObjects so they can run coroutines.
/// </summary>
public class EmptyMonoBehavior : MonoBehaviour { }

public class GlobalFunction
{
    /// <summary>
    /// Weighted random pick that returns an index. With weights (1, 3) the total is 4; a random
    /// point up to 1 gives 0, and above 1 gives 1. Zero weights are skipped, so they are never
    /// chosen, and an empty array returns 0.
    /// </summary>
    public static int Choose(params float[] probs)
    {
        if (probs.Length == 0)
        {
            return 0;
        }

        float total = 0;

        for (int i = 0; i < probs.Length; i++)
        {
            total += probs[i];
        }

        float randomPoint = UnityEngine.Random.Range(0, total);

        float sum = 0;

        for (int i = 0; i < probs.Length; i++)
        {
            if (probs[i] != 0)
            {
                sum += probs[i];
                if (sum >= randomPoint)
                {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Shrinks size to fit inside maxSize and keeps its aspect ratio. (200, 100) with a max of
    /// (100, 100) becomes (100, 50); (100, 400) with a max of (200, 200) becomes (50, 200).
    /// </summary>
    public static Vector2 GetMaxSize(Vector2 size, Vector2 maxSize)
    {
        if (size.x > maxSize.x)
        {
            size = new Vector2(maxSize.x, maxSize.x / size.x * size.y);
        }
        if (size.y > maxSize.y)
        {
            size = new Vector2(maxSize.y / size.y * size.x, maxSize.y);
        }
        return size;
    }

    public static CreatureObject[] GetAreaEnemy(Vector3 pos, float range)
    {
        // Only colliders on the Enemy layer are found, and only their trigger colliders count
        // below, so a creature with two trigger colliders in range is listed twice.
        Collider2D[] targets = Physics2D.OverlapCircleAll(pos, range, (1 << LayerMask.NameToLayer("Enemy")));

        List<CreatureObject> list = new List<CreatureObject>();

        foreach (var t in targets)
        {
            if (t.isTrigger)
            {
                var enemy = t.GetComponentInParent<CreatureObject>();
                if (enemy != null)
                {
                    list.Add(enemy);
                }
            }
        }
        return list.ToArray();
    }

    public static Vector3 GetRandomOffset(float minRange, float maxRange)
    {
        // The integer overload of Random.Range gives whole degrees from 0 to 359.
        return Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.right * UnityEngine.Random.Range(minRange, maxRange);
    }

    public static void GetAttackWarningS(Vector3 pos, Quaternion rot, float maxDistance = -1, float fixedDistance = -1)
    {
        // Warnings are only shown when HardModeDegree is 0 or less.
        if (GameManager.GetManager<LogicManager>().HardModeDegree > 0)
        {
            return;
        }
        ClientManager.Instance.RpcSpawnWarning(GlobalConstant.KeyFXAttackWarningS, pos, rot, maxDistance, fixedDistance);
    }

    public static void GetAttackWarningL(Vector3 startPos, Quaternion rot, float maxDistance = -1, float fixedDistance = -1)
    {
        if (GameManager.GetManager<LogicManager>().HardModeDegree > 0)
        {
            return;
        }
        ClientManager.Instance.RpcSpawnWarning(GlobalConstant.KeyFXAttackWarningL, startPos, rot, maxDistance, fixedDistance);
    }

    /// <summary>
    /// Moves the controllers of every other player onto target.
    /// </summary>
    public static void AddAllControllerToPlayer(Rewired.Player target)
    {
        foreach (Rewired.Player playerWithId in ReInput.players.AllPlayers)
        {
            if (playerWithId != target)
            {
                AddPlayerControllerToPlayer(playerWithId, target);
            }
        }
    }

    public static void AddPlayerControllerToPlayer(Rewired.Player source, Rewired.Player target)
    {
        // The controllers are copied to a list first, because a joystick that moves to target
        // leaves the source collection, and that collection must not change while it is being
        // enumerated.
        List<Controller> list = new List<Controller>();
        foreach (Rewired.Controller controller in source.controllers.Controllers)
        {
            list.Add(controller);
        }
        foreach (var item in list)
        {
            AddControllerToPlayer(item, target);
        }
    }

    public static void AddControllerToPlayer(Rewired.Controller controller, Rewired.Player target)
    {
        // A joystick is reassigned directly. Mouse and keyboard are flags, so they are cleared on
        // every player and then set on target, which leaves exactly one owner. Other controller
        // types are ignored.
        if (controller.type == Rewired.ControllerType.Joystick)
        {
            target.controllers.AddController(controller, true);
        }
        else if (controller.type == Rewired.ControllerType.Mouse)
        {
            foreach (Rewired.Player playerWithId in ReInput.players.AllPlayers)
            {
                if (playerWithId.controllers.hasMouse)
                {
                    playerWithId.controllers.hasMouse = false;
                }
            }
            if (!target.controllers.hasMouse)
            {
                target.controllers.hasMouse = true;
            }
        }
        else if (controller.type == Rewired.ControllerType.Keyboard)
        {
            foreach (Rewired.Player playerWithId in ReInput.players.AllPlayers)
            {
                if (playerWithId.controllers.hasKeyboard)
                {
                    playerWithId.controllers.hasKeyboard = false;
                }
            }
            if (!target.controllers.hasKeyboard)
            {
                target.controllers.hasKeyboard = true;
            }
        }
    }

    public static float GetDbByRatio(float ratio)
    {
        // Mathf.Log10 is the base 10 log, so a ratio of 0.5 gives about -6. A ratio of 0 gives
        // negative infinity, which is floored at -80.
        return Mathf.Max(-80, 20 * Mathf.Log10(ratio));
    }

    public static void CanDestroyOnLoad(GameObject go)
    {
        // Parenting go to an object made in the active scene moves it into that scene. Detaching
        // it then leaves it there as a root, so it unloads with the scene again. Its former parent
        // is not restored.
        GameObject obj = new GameObject();
        go.transform.parent = obj.transform;
        go.transform.parent = null;
        GameObject.Destroy(obj);
    }

    //此设计存在 near的近可能 在这里最低-0.3 ， 所需的结果是 minDistance
    public static Vector3? FindSafePos(Vector3 originPos, float radius = 1f, float minDistance = 0f, float maxDistance = 10f)
    {
        // Sample positions lie on rings radius apart, starting at minDistance. Each ring gets 18
        // samples, and each sample adds a fresh random angle to a 20 degree step. With radius 1,
        // min 0 and max 10, the rings sit at distances 0 to 9. The first sample that
        // EnemySpawn.IsOutMap accepts is returned. If none passes, the search runs again with half
        // the radius while the radius is above 1, and otherwise returns null.
        radius = Mathf.Max(radius, 0.3f);
        int amount = 18;

        for (int i = 0; i < (maxDistance - minDistance) / radius; i++)
        {
            for (int j = 0; j < amount; j++)
            {
                var randomPos = originPos + Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f) + 360 / amount * j) * Vector3.right * (i * radius + minDistance);
                if (!EnemySpawn.IsOutMap(randomPos, radius))
                {
                    return randomPos;
                }
            }
        }

        if (radius > 1)
        {
            return FindSafePos(originPos, radius / 2, minDistance, maxDistance);
        }
        else
        {
            return null;
        }
    }

    // 下落效果
    public static void DropSomeThing(GameObject go, Vector3 endPos, int? targetOrder = null, System.Action callback = null)
    {
        // Each renderer's sorting layer is saved and set to Top so the object draws above
        // everything while it jumps. The saved layers are restored when the tween completes, and
        // targetOrder, if given, then replaces the sorting order.
        Dictionary<Renderer, string> renderDictionary = new Dictionary<Renderer, string>();
        foreach (var render in go.GetComponentsInChildren<Renderer>())
        {
            renderDictionary.Add(render, render.sortingLayerName);
            render.sortingLayerName = "Top";
        }

        InteractiveObject interaction = go.GetComponent<InteractiveObject>();
        if (interaction != null)
        {
            // The "DropSomeThing" key blocks interaction only for the length of the jump.
            interaction.SetNotInteractive("DropSomeThing", true);
        }
        // One jump that is 1.3 to 1.6 high and lasts 0.8 to 1.2 seconds. The position is snapped
        // to endPos on completion, before the callback runs.
        go.transform.DOJump(endPos, UnityEngine.Random.Range(1.3f, 1.6f), 1, UnityEngine.Random.Range(0.8f, 1.2f))
               .SetEase(Ease.InCubic).OnComplete(() =>
               {
                   foreach (var render in renderDictionary)
                   {
                       render.Key.sortingLayerName = render.Value;
                       if (targetOrder != null)
                       {
                           render.Key.sortingOrder = (int)targetOrder;
                       }
                   }
                   if (interaction != null)
                   {
                       interaction.SetNotInteractive("DropSomeThing", false);
                   }
                   go.transform.position = endPos;
                   if (callback != null)
                   {
                       callback();
                   }
               });
    }

    // 计时器的时间表示
    public static string TimeToStringSpecial(float time)
    {
        // second holds the whole minutes and minute holds the remaining seconds. 125.456 gives 2,
        // 5 and 45, which formats as "02:05" followed by ":45" inside a rich-text size tag.
        int second = (int)time / 60;
        int minute = (int)time % 60;
        int millsecond = (int)((time - (int)time) * 100);

        return string.Format("{0:00}:{1:00}<size=-140>:{2:00}</size>", second, minute, millsecond);
    }

    // 计时器的时间表示
    public static string TimeToString(float time)
    {
        int second = (int)time / 60;
        int minute = (int)time % 60;
        int millsecond = (int)((time - (int)time) * 100);

        // 125.456 formats as "02:05:45", where the last field is hundredths.
        return string.Format("{0:00}:{1:00}:{2:00}", second, minute, millsecond);
    }

    public static string TimeToStringShort(float time)
    {
        int second = (int)time / 60;
        int minute = (int)time % 60;

        // Minutes are not padded, so 125.4 gives "2:05".
        return string.Format("{0:0}:{1:00}", second, minute);
    }

    // 委托协程
    public static Action StartCoroutine(IEnumerator coroutine, bool dontDestroy = false)
    {
        // Each call makes its own host object. dontDestroy keeps the host across scene loads.
        GameObject go = new GameObject("CoroutineGO");
        if (dontDestroy)
        {
            GameObject.DontDestroyOnLoad(go);
        }
        EmptyMonoBehavior mono = go.AddComponent<EmptyMonoBehavior>();
        mono.StartCoroutine(CoroutineAddon(mono, coroutine, () =>
        {
            GameObject.Destroy(go);
        }));

        // The returned action cancels the routine by destroying its host. After the routine has
        // finished, the host is already destroyed, so the action does nothing.
        return () =>
        {
            if (go != null)
            {
                GameObject.Destroy(go);
            }
        };
    }

    /// <summary>
    /// Runs action once the network reports every client ready, through the temporary-host
    /// coroutine.
    /// </summary>
    public static void WaitForRpc(NetworkBehaviour netBehaviour, System.Action action, bool dontDestroy = false)
    {
        StartCoroutine(WaitForRpcCoroutine(netBehaviour, action), dontDestroy);
    }

    static IEnumerator WaitForRpcCoroutine(NetworkBehaviour netBehaviour, System.Action action, bool dontDestroy = false)
    {
        // A destroyed netBehaviour compares equal to null in Unity, so the action is dropped if
        // the object is gone by the time the clients are ready.
        yield return new WaitUntil(() => { return JRNetworkManager.Instance.IsClientsReady; });
        // 如果没收到就切了chapter上一个chapter的东西
        if (netBehaviour == null)
        {
            yield break;
        }
        action();
    }

    static IEnumerator CoroutineAddon(MonoBehaviour mono, IEnumerator coroutine, System.Action endAction)
    {
        // Yielding the nested coroutine waits until it has finished before the host is destroyed.
        yield return mono.StartCoroutine(coroutine);
        endAction();
        MonoBehaviour.Destroy(mono.gameObject);
    }

    public static Vector3 GetLocalScale(Transform parent, Vector3 lossyScale)
    {
        // Converts a wanted world scale into a local scale under parent. A parent scale of (2, 2,
        // 1) and a wanted (1, 1, 1) give (0.5, 0.5, 1). With no parent, or a zero axis, the input
        // is returned unchanged.
        if (parent != null && parent.lossyScale.x != 0 && parent.lossyScale.y != 0 && parent.lossyScale.z != 0)
        {
            return new Vector3(lossyScale.x / parent.lossyScale.x, lossyScale.y / parent.lossyScale.y, lossyScale.z / parent.lossyScale.z);
        }
        else
        {
            return lossyScale;
        }
    }

    public static Config GetConfig()
    {
        // Reads the Config text asset from Resources with the tabtoy reader and returns null when
        // the header cannot be read.
        var stream = new MemoryStream((Resources.Load("Config") as TextAsset).bytes);
        var reader = new tabtoy.DataReader(stream);
        if (!reader.ReadHeader())
        {
            return null;
        }
        NorbeVex.Config conf = new NorbeVex.Config();
        NorbeVex.Config.Deserialize(conf, reader);
        return conf;
    }
}
