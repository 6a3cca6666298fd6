/*
 * Creates and serves the game's manager objects. The first GetManager call during play
 * instantiates the GameManager prefab, and its Init creates the pool, camera and network objects,
 * then builds the manager list in a fixed order and calls Init on each. Unity's Update and
 * OnDestroy on that object forward to every manager's Update and Release. GetManager returns the
 * first pooled manager assignable to T, or null outside play mode. It also returns null during
 * setup before the list exists.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

namespace NorbeVex
{
    /// <summary>
    /// 独立出各个系统的管理脚本
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// 管理类池
        /// </summary>
        private static List<IManager> managerPool;

        /// <summary>
        /// 获取指定的管理类
        /// </summary>
        public static T GetManager<T>() where T:class
        {
            // 编辑器下的静态变量是全局共享的
            if (!Application.isPlaying) {
                // Returns null while not in play mode, so editor-time calls never start setup.
                return null;
            }
            if (managerPool == null) {
                // 防止初始化递归
                if (IsIniting) {
                    return null;
                }

                IsIniting = true;
                GameObject instance = Instantiate(Resources.Load<GameObject>("GameManager"));
                instance.GetComponent<GameManager>().Init();
                DontDestroyOnLoad(instance);
                IsIniting = false;
            }

            // The first manager in Add order that is a T wins.
            foreach (IManager manager in managerPool) {
                if(manager is T) {
                    return manager as T;
                }
            }

            return null;
        }

        public static bool IsIniting = false;

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // 初始化预制物池管理类
            GameObject poolManager = Instantiate(Resources.Load<GameObject>("PoolManager"));
            DontDestroyOnLoad(poolManager);

            // 初始化音效管理器
            BGMManager bgm = BGMManager.SharedInstance;
            SFXManager sfx = SFXManager.SharedInstance;

            // 网络管理器
            GameObject net = Instantiate(Resources.Load<GameObject>("Prefab/MirrorNetworkManager"));
            DontDestroyOnLoad(net);
            
            // 摄像机
            GameObject cameraObj = Instantiate(Resources.Load<GameObject>("CameraController"));
            DontDestroyOnLoad(cameraObj);
            CameraController.Main = cameraObj.GetComponent<CameraController>();
            
            // 初始化管理类池
            managerPool = new List<IManager>();

            // （常驻）持久化管理
            DataManager dataManager = new DataManager();
            // DataManager is added first, so its Init, which loads config, runs before every other
            // manager's Init.
            managerPool.Add(dataManager);

            // （局内）逻辑系统管理
            LogicManager logicManager = new LogicManager();
            managerPool.Add(logicManager);

            // （局内）关卡管理
            LevelManager levelManager = new LevelManager();
            managerPool.Add(levelManager);

            // （局内）掉落管理
            LootManager lootManager = new LootManager();
            managerPool.Add(lootManager);

            // 成就管理
            AchievementManager achievementManager = new AchievementManager();
            managerPool.Add(achievementManager);

            // UI显示管理
            UIManager uiManager = new UIManager();
            managerPool.Add(uiManager);

            // 数据统计子系统
            StatisticManager statisticManager = new StatisticManager();
            managerPool.Add(statisticManager);

            // 平台管理
            PlatformManager platformManager = new PlatformManager();
            managerPool.Add(platformManager);

            // Init is called only after all managers are in the pool, so any manager's Init can
            // reach every other manager through GetManager.
            foreach (IManager manager in managerPool) {
                manager.Init();
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void OnDestroy()
        {
            // Managers are released in the same order they were initialized.
            foreach (IManager manager in managerPool) {
                manager.Release();
            }
        }

        private void Update()
        {
            foreach (IManager manager in managerPool) {
                manager.Update();
            }
        }
    }
}
