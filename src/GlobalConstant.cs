/*
 * Central table of string keys and default values shared across the game: asset and effect keys,
 * setting keys with their default values, UI panel and bubble keys, and sound keys. Nothing here
 * is computed or linked together, and each field is just text or a number that other code reads
 * through the field. A key and its matching default are paired only by naming, for example
 * IS_V_SYNC with Setting_IsVSync_Default. Changing a string's text changes what gets looked up,
 * while renaming a field only breaks its callers at compile time.
 */
using UnityEngine;

/// <summary>
/// Holds static readonly fields, read at run time, so they cannot be used as switch case labels or
/// as attribute arguments; only the values used as default parameters are const.
/// </summary>
public class GlobalConstant
{
    #region entity
    /// <summary>
    /// The field name and its text match in most entity keys but not all, so lookups depend on the
    /// text rather than the name; for instance KeyFXStun holds "FX_Vertigo" and KeyCritFont holds
    /// "FXFont_Crit".
    /// </summary>
    public static readonly string KeyGhostEnemy = "GhostEnemy";

    public static readonly string KeyCoinGold = "CoinGold";
    public static readonly string KeyCoinSilver = "CoinSilver";
    public static readonly string KeyCore = "Core";
    public static readonly string KeyIconQTE = "IconQTE";
    public static readonly string KeyIconChat = "IconChat";

    /// <summary>
    /// The "FX_" prefix is part of the stored text, not a rule applied by code, and keys such as
    /// KeyAreaClear, KeyFlamePool and the BombBoom keys have none.
    /// </summary>
    public static readonly string KeyCritFont = "FXFont_Crit";
    public static readonly string KeyFXHeal = "FX_Healing";
    public static readonly string KeyFXPoison = "FX_Poison";
    public static readonly string KeyFXBurn = "FX_Burn";
    public static readonly string KeyFXEnemyShield = "FX_EnemyShield";
    public static readonly string KeyFXEnchant = "FX_Enchant";
    public static readonly string KeyFXSpeedDown = "FX_SpeedDown";
    public static readonly string KeyFXSpeedDownCold = "FX_SpeedDown_Cold";
    public static readonly string KeyFXSpeedDownFog = "FX_SpeedDown_Fog";
    public static readonly string KeyFXFrozon = "FX_Frozon";
    public static readonly string KeyFXStun = "FX_Vertigo";
    public static readonly string KeyFXStop = "FX_Stop";
    public static readonly string KeyFXAoeAfterCrit = "FX_AoeAfterCrit";
    public static readonly string KeyFXAddDamageS = "FX_AddDamageS";
    public static readonly string KeyFXAddDamagePandaaS = "FX_AddDamagePandaaS";
    public static readonly string KeyFXEmyTrack = "FX_EmyTrack";
    public static readonly string KeyFXPoisonProcess = "FX_PoisonProcess";

    /// <summary>
    /// Each key must be distinct text, because two fields holding the same string would resolve to
    /// the same thing wherever that string is the lookup.
    /// </summary>
    public static readonly string KeyAreaClear = "AreaClear";
    public static readonly string KeyAOEExplosion = "AOEExplosion";
    public static readonly string KeyFlamePool = "FlamePool";
    public static readonly string KeyFlamePoolPlayer = "FlamePoolPlayer";
    public static readonly string KeyPoisonCircle = "PoisonCircle";
    public static readonly string KeyTrackBullet= "TrackBullet";

    /// <summary>
    /// The S, M, L and XL sizes exist only as separate keys, and nothing here maps a number to a
    /// size, so a caller chooses a size by choosing a field.
    /// </summary>
    public static readonly string KeyFXBombBoomS = "BombBoom_S";
    public static readonly string KeyFXBombBoomM = "BombBoom_M";
    public static readonly string KeyFXBombBoomL = "BombBoom_L";
    public static readonly string KeyFXSmokeS = "FX_SmokeS";
    public static readonly string KeyFXSmokeM = "FX_SmokeM";
    public static readonly string KeyFXSmokeL = "FX_SmokeL"; 
    public static readonly string KeyFXSmokeXL = "FX_SmokeXL";
    public static readonly string KeyFXSmokeHitGround = "FX_SmokeHitGround";
    public static readonly string KeyFXEnemySpawn = "FX_EnemySpawn";
    public static readonly string KeyDeathScytheSoul = "DeathScytheSoul";

    /// <summary>
    /// KeyFXHitShield and KeyFxShieldHit hold "FX_HitShield" and "FX_ShieldHit", which differ only
    /// in word order, and KeySoundHitShield is a third, separate "HitShield" key; mixing them up
    /// loads a different asset.
    /// </summary>
    public static readonly string KeyFXHitShield = "FX_HitShield";
    public static readonly string KeyFXGetShield = "FX_GetShield";

    public static readonly string KeyFragmentEntity = "FragmentEntity";
    public static readonly string KeyFragmentStableEntity = "FragmentStableEntity";
    public static readonly string KeyPieceBlowEntity = "PieceBlowEntity";

    /// <summary>
    /// Warning effects come as an L and S pair here and as a Line and LineB pair further down, and
    /// all four are independent keys.
    /// </summary>
    public static readonly string KeyFXBulletCleanerM = "FX_BulletCleanerM";
    public static readonly string KeyFXStopAround = "FX_StopAround";
    public static readonly string KeyFXStunEnemy = "FX_StunEnemy";
    public static readonly string KeyFXAttackWarningL = "FX_AttackWarningL";
    public static readonly string KeyFXAttackWarningS = "FX_AttackWarningS"; 

    public static readonly string KeyFXCopyPetShow = "FX_CopyPetShow";
    public static readonly string KeyFXCopyPetHide = "FX_CopyPetHide";
    public static readonly string KeyFXSoldWeapon = "FX_SoldWeapon";
    public static readonly string KeyFXCopyPeting = "FX_CopyPeting";

    public static readonly string KeyFXAttackWarningLine = "FX_AttackWarningLine";

    public static readonly string KeySCboy = "SCboy";

    public static readonly string KeyFXAttackWarningLineB = "FX_AttackWarningLineB";

    public static readonly string KeyFXAlertWave = "FX_AlertWave";

    public static readonly string KeyFxChestOpen = "FX_ChestOpen";

    public static readonly string KeyFxShieldHit = "FX_ShieldHit";

    public static readonly string KeyPanelCantDodgeTip = "PanelCantDodgeTip";

    public static readonly string KeyRoomExitSmoke = "RoomExitSmoke";
    public static readonly string KeyBulletEnemyDot = "BulletEnemyDot";

    public static readonly string KeyShopSoldOutSign = "ShopSoldOutSign";
    #region 配置注释
    /// <summary>
    /// FX_CopyPetShow，宠物出现
    /// FX_CopyPetHide，宠物消失
    /// FX_SoldWeapon，出售武器
    /// FX_CopyPeting，宠物gif生成
    /// FX_AttackWarningLine，战地勘测警告线
    /// SCboy，商店门口角色
    /// FX_AttackWarningLineB,保镖战地勘测警告线
    /// FX_AlertWave,警告波
    /// FX_ChestOpen,宝箱打开特效
    /// FX_ShieldHit, 武器技能-格挡成功，展示挡的动画
    /// FX_HitShield,玩家的防御盾被击中
    /// FX_GetShield,玩家获得防御盾
    /// CoinGold,100元
    /// CoinSilver,10元
    /// PanelCantDodgeTip，人狼-受击时无法闪避的提示
    /// 
    ///RoomExitSmoke 出口烟雾
    ///BulletEnemyDot 敌人子弹-毒 
    ///ShopSoldOutSign 售出标志
    /// </summary>
    #endregion
    #endregion

    #region setting
    public static readonly string LANGUAGE = "GameLanguage";
    /// <summary>
    /// These three use spaced, mixed-case text, unlike the upper-case keys below, and must match
    /// exactly, spaces and case included.
    /// </summary>
    public static readonly string SCREEN_WIDTH = "Screenmanager Resolution Width";
    public static readonly string SCREEN_HEIGHT = "Screenmanager Resolution Height";
    public static readonly string SCREEN_FULL = "Screenmanager Is Fullscreen mode";

    /// <summary>
    /// For these keys the text mirrors the field name, so BGM_VOLUME looks up "BGM_VOLUME"; their
    /// defaults are the Setting_*_Default fields with matching names further down.
    /// </summary>
    public static readonly string BGM_VOLUME = "BGM_VOLUME";
    public static readonly string SFX_VOLUME = "SFX_VOLUME";
    public static readonly string SHAKE_VOLUME = "SHAKE_VOLUME";
    public static readonly string IS_JOYSTICK_VIBRATE = "IS_JOYSTICK_VIBRATE";
    public static readonly string IS_POST_PROCESS = "IS_POST_PROCESS";
    public static readonly string IS_V_SYNC = "IS_V_SYNC";
    public static readonly string IS_WEATHER = "IS_WEATHER";

    public static readonly string IS_AUTO_AIM_MOBILE = "IS_AUTO_AIM_MOBILE";
    public static readonly string ASSIST_AIM_STYLE = "ASSIST_AIM_STYLE";
    public static readonly string IS_HIGH_FRAME_RATE = "IS_HIGH_FRAME_RATE"; 
    public static readonly string IS_LEFT_JOYSTICK_FIX = "IS_LEFT_JOYSTICK_FIX";
    /// <summary>
    /// The text carries a "_2" suffix that the field name lacks, so every lookup through this field
    /// uses the suffixed text and will not match an entry stored under plain
    /// "IS_POST_PROCESS_MOBILE".
    /// </summary>
    public static readonly string IS_POST_PROCESS_MOBILE = "IS_POST_PROCESS_MOBILE_2";

    public static readonly string IS_HIGH_RESOLUTION = "IS_HIGH_RESOLUTION";
    public static readonly string IS_WEATHER_MOBILE = "IS_WEATHER_MOBILE";

    public static readonly string IS_JOYSTICK_HUD_MOBILE = "IS_JOYSTICK_HUD_MOBILE";

    /// <summary>
    /// PASS_GUIDE is named in the reverse order of its text "GUIDE_PASS", and lookups meet on the
    /// text.
    /// </summary>
    public static readonly string PASS_GUIDE = "GUIDE_PASS";
    public static readonly string FRUIT_CORE = "FRUIT_CORE";
    public static readonly string IS_CHINESE = "IS_CHINESE";
    public static readonly string IS_PASS_ID_CHECK = "IS_PASS_ID_CHECK";
    public static readonly string LAYOUT_SCALE = "LAYOUT_SCALE";
    #endregion

    /// <summary>
    /// Setting_DodgeEnergyOnce has no matching key in the setting region, and neither does
    /// Setting_CoinToCoreRate; each of the other defaults lines up with one key above by name.
    /// </summary>
    public static readonly float Setting_DodgeEnergyOnce = 1f;
    public static readonly float Setting_BGMVolume_Default = 0.8f;
    /// <summary>
    /// The int literal 1 converts to 1f, the same value as the shake default, while the BGM default
    /// is lower at 0.8f.
    /// </summary>
    public static readonly float Setting_SFXVolume_Default = 1;
    public static readonly float Setting_ShakeVolume_Default = 1f;
    public static readonly bool Setting_IsJoystickVibrate_Default = true;
    public static readonly bool Setting_IsPostProcess_Default = true;
    public static readonly bool Setting_IsVSync_Default = false;
    public static readonly bool Setting_IsWeather_Default = true;
    /// <summary>
    /// This default pairs with SCREEN_FULL, whose text follows a different naming style from the
    /// other setting keys.
    /// </summary>
    public static readonly bool Setting_IsFullScreen_Default = true;
    public static readonly bool Setting_IsAutoAim_Mobile_Default = true;
    public static readonly bool Setting_IsHighFrameRate_Default = true;
    public static readonly bool Setting_IsLeftJoystickFix_Default = false;
    /// <summary>
    /// Desktop and mobile variants of an option have separate keys and separate defaults, and the
    /// defaults differ: post-processing and weather are true for the desktop keys but false for the
    /// mobile keys.
    /// </summary>
    public static readonly bool Setting_IsPostProcessMobile_Default = false;
    public static readonly bool Setting_IsHighResolution_Default = true;
    public static readonly bool Setting_IsWeatherMobile_Default = false;
    public static readonly bool Setting_IsJoystickHudMobile_Default = false;

    /// <summary>
    /// It is an int rather than a bool, so ASSIST_AIM_STYLE can hold more than two choices, and its
    /// default is 1.
    /// </summary>
    public static readonly int Setting_AssistAimStyle_Default = 1;

    /// <summary>
    /// It is an int, so integer arithmetic with it truncates; for example 120 / 50 gives 2, while
    /// 120 * 50 gives 6000.
    /// </summary>
    public static readonly int Setting_CoinToCoreRate = 50;

    #region UIPanel
    /// <summary>
    /// Panel keys hold the field name without its "Key" prefix, so KeyUIEnemyRader holds
    /// "UIEnemyRader" and lookups must use that exact spelling.
    /// </summary>
    public static readonly string KeyUIHomeMenu = "UIHomeMenu";
    public static readonly string KeyUIMultiplayMode = "UIMultiplayMode";
    public static readonly string KeyUILocalMultiplay = "UILocalMultiplay";
    public static readonly string KeyUIPlayerSelect = "UIPlayerSelect";
    public static readonly string KeyUIPause = "UIPause";
    public static readonly string KeyUIGameOver = "UIGameOver";
    public static readonly string KeyUILANGame = "UILANGame";
    public static readonly string KeyUISetting = "UISetting";
    public static readonly string KeyUIManual = "UIManual";
    public static readonly string KeyUIAchievement = "UIAchievement";

    public static readonly string KeyUIWeaponIncrease = "UIWeaponIncrease";
    public static readonly string KeyUIColosseumSelectBuff = "UIColosseumSelectBuff";

    public static readonly string KeyUITab = "UITab";
    public static readonly string KeyUITipWindow = "UITipWindow";
    public static readonly string KeyUIEnemyRader = "UIEnemyRader";

    public static readonly string KeyUIIdCheck = "UIIdCheck";
    public static readonly string KeyUISettingHud = "UISettingHud";
    #endregion

    #region PanelBubble
    /// <summary>
    /// Bubble and panel keys follow the same pattern, and the three price keys are separate
    /// strings, so a caller picks the variant by picking the field.
    /// </summary>
    public static readonly string KeyPanelBubbleChat = "PanelBubbleChat";
    public static readonly string KeyPanelBubbleNote = "PanelBubbleNote";
    public static readonly string KeyPanelMessage = "PanelMessage";
    public static readonly string KeyPanelWeaponInfo = "PanelWeaponInfo";
    public static readonly string KeyPanelPrice = "PanelPrice";
    public static readonly string KeyPanelPriceHp = "PanelPriceHp";
    public static readonly string KeyPanelPriceHpMax = "PanelPriceHpMax";
    public static readonly string KeyPanelCore = "PanelCore";
    public static readonly string KeyPanelTip = "PanelTip";
    public static readonly string KeyPanelUnlockPlayerTip = "PanelUnlockPlayerTip";
    public static readonly string KeyPanelWeaponBuffLevelUp = "PanelWeaponBuffLevelUp";
    #endregion

    #region SoundMod
    /// <summary>
    /// Sound keys drop the "KeySound" part of the field name, so KeySoundPick holds just "Pick".
    /// </summary>
    public static readonly string KeySoundHighlight = "Highlight";
    public static readonly string KeySoundPick = "Pick";
    public static readonly string KeySoundUseMoney = "UseMoney";
    public static readonly string KeySoundNoMoney = "NoMoney";    
    public static readonly string KeySoundDropMoney = "DropMoney";
    public static readonly string KeySoundSoMuchMoney = "SoMuchMoney";
    public static readonly string KeySoundChat = "Chat";
    public static readonly string KeySoundSwitchWeapon = "SwitchWeapon";
    public static readonly string KeySoundDash = "Dash";
    public static readonly string KeySoundHitShield = "HitShield";
    #endregion

    /// <summary>
    /// As a const, 2f is copied into every call site that uses it as a default parameter, so
    /// callers built against an older value keep that value until they are recompiled.
    /// </summary>
    public const float DefaultCritMultiple = 2f;

    /// <summary>
    /// Nested holder for const int codes, which, unlike the readonly fields above, can appear as
    /// switch case labels.
    /// </summary>
    public class PopupWindow
    {
        /// <summary>
        /// YES_NO is 1, and any other code added beside it needs a distinct value so that a switch
        /// on these codes stays unambiguous.
        /// </summary>
        public const int YES_NO = 1;
    }
}
