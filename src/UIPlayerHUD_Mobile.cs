/*
 * Extends the player HUD with a touch layout that mirrors the base class's energy, ammo, gadget
 * and weapon displays onto mobile widgets. It also resizes the weapon base to make room for a
 * reload button and swaps the attack and interaction buttons. Setup subscribes to the player's
 * interaction and reload events, and OnDestroy removes those subscriptions. Each LateUpdate
 * reapplies the saved joystick-HUD and auto-aim preferences and the canvas height. A long press on
 * the switch-weapon button opens the weapon info panel.
 */
using DG.Tweening;
using Rewired.ComponentControls;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIPlayerHUD_Mobile : UIPlayerHUD
{
    [Space(20), Header("手机端UI")]
    public TouchController touchController;
    public GameObject controlGo;

    [Header("换弹与换武器")]
    public TouchButton switchButton;
    public RectTransform mobileWeaponBase;
    public RectTransform mobileReload;
    public GameObject mobileReloading;
    public Image mobileWeaponIcon;
    public TextMeshProUGUI mobileMagazineText;
    public GameObject moblieMeleeAmmo;
    public GameObject moblieBulletAmmo;
    public GameObject moblieEnergyAmmo;
    public Image moblieBulletAmmoBar;
    public Image moblieEnergyAmmoBar;
    /// <summary>
    /// x is the narrow width used when no reload button is shown, and y is the wide width that
    /// makes room for it.
    /// </summary>
    public Vector2 mobileWeaponBaseRange = new Vector2(177, 389);

    [Header("攻击与交互")]
    public GameObject mobileInteraction;
    public GameObject mobileAttack;
    public GameObject mobileAttackJoystick_auto;
    public GameObject mobileAttackJoystick;
    public GameObject virtualAttack;

    [Header("冲刺")]
    public CanvasGroup moblieDodgeGroup;
    public Image moblieDodgeBar;
    public TextMeshProUGUI moblieDodgeCountText;

    [Header("技能")]
    public CanvasGroup moblieGadgetGroup;
    public Image gadgetUseBar_mobile;
    public TextMeshProUGUI gadgetCount_mobile;
    public Image moblieGadgetIcon;
    public Image moblieGadgetCdBar;

	[Space(10)]
    public RectTransform dirctionSign;

    [Header("移动")]
    public TouchJoystick moveJoystick;
    public Transform moveJoystickPoint;
    public Transform moveJoystickBorderPoint;
    public RectTransform moveRectTransform;
    public RectTransform moveStick;
    private bool isLeftJoystickFix;

    [Header("武器额外信息面板")]
    public UIWeaponInfo weaponInfo_moblie;
    [Space(10)]
    protected Animator weaponInfoAnimator_moblie;

    private CanvasScaler canvasScaler;

    /// <summary>
    /// True only while the current weapon uses bullet ammo; this widens the weapon base to show the
    /// reload button.
    /// </summary>
    private bool needReload;
    /// <summary>
    /// Time.time of the last switch-button press. Together with isSwitchWeaponButtonDowning, it
    /// decides whether a press has been held longer than 0.4 seconds.
    /// </summary>
    private float switchWeaponButtonDownTime;
    private bool isSwitchWeaponButtonDowning;
    protected override void Awake()
    {
        base.Awake();
        canvasScaler = GetComponent<CanvasScaler>();

        if (weaponInfo_moblie != null)
        {
            weaponInfoAnimator_moblie = weaponInfo_moblie.GetComponent<Animator>();
        }

        NorbeVex.EventDispatcher.Instance.AddListener<NorbeVex.GamePauseEvent>(OnGamePause);
        NorbeVex.EventDispatcher.Instance.AddListener<NorbeVex.GameResumeEvent>(OnGameResume);

        bottomPanel.SetActive(false);
        touchController.gameObject.SetActive(true);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        NorbeVex.EventDispatcher.Instance.RemoveListener<NorbeVex.GamePauseEvent>(OnGamePause);
        NorbeVex.EventDispatcher.Instance.RemoveListener<NorbeVex.GameResumeEvent>(OnGameResume);
        player.OnUpdateInteraction -= OnUpdateInteraction;
        player.OnReloadStart -= OnReloadStart;
        player.OnReloadEnd -= OnReloadEnd;
    }
    void LateUpdate()
    {
        bool isJoystickHud = NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_JOYSTICK_HUD_MOBILE, GlobalConstant.Setting_IsJoystickHudMobile_Default);
        controlGo.SetActive(!isJoystickHud);
        bottomPanel.SetActive(isJoystickHud);

        UpdateSwitchWeaponButtonState();

        // The width stays 2048 while the height scales by the layout factor; for example, a factor
        // of 1.2 gives a height of 1843.2.
        canvasScaler.referenceResolution = new Vector2(2048f, 1536f * GUIListLayoutScale.GetLayoutScale());

        bool isAutoAim = NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_AUTO_AIM_MOBILE, GlobalConstant.Setting_IsAutoAim_Mobile_Default);
        mobileAttackJoystick_auto.SetActive(isAutoAim);
        mobileAttackJoystick.SetActive(!isAutoAim);
    }


    private void OnGamePause(NorbeVex.GamePauseEvent e) { }
    private void OnGameResume(NorbeVex.GameResumeEvent e) { }

    public override void Setup(PlayerObject target)
    {
        base.Setup(target);

        // Applies the saved stick-fix and auto-aim preferences once the player is attached.
        UpdateMobileLeftStickFix(NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_LEFT_JOYSTICK_FIX, GlobalConstant.Setting_IsLeftJoystickFix_Default));
        UpdateMoblieAutoAim(NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_AUTO_AIM_MOBILE, GlobalConstant.Setting_IsAutoAim_Mobile_Default));

        player.OnUpdateInteraction += OnUpdateInteraction;
        target.OnReloadStart += OnReloadStart;
        target.OnReloadEnd += OnReloadEnd;
        OnUpdateInteraction(null, false);
        mobileReloading.SetActive(false);
    }
    protected override void OnEnegryChanged(float currentEnergy, float maxEnergy)
    {
        base.OnEnegryChanged(currentEnergy, maxEnergy);

        // Truncation gives the number of whole dodges available: with a per-dodge cost of 25 and
        // 60 energy, the count is 2 and the bar shows the leftover 10/25 = 0.4.
        int dodgeCount = (int)(currentEnergy / GlobalConstant.Setting_DodgeEnergyOnce);

        float barFillAmount = (currentEnergy - dodgeCount * GlobalConstant.Setting_DodgeEnergyOnce) / GlobalConstant.Setting_DodgeEnergyOnce;
        // When the count equals maxEnergy, the partial bar is forced full.
        if (dodgeCount == maxEnergy)
        {
            barFillAmount = 1f;
        }
        moblieDodgeCountText.text = dodgeCount == 0.0f ? "" : dodgeCount.ToString();
        moblieDodgeGroup.alpha = dodgeCount == 0.0f ? 0.4f : 1;
        moblieDodgeBar.fillAmount = barFillAmount;
    }

    protected override void OnAmmoChanged(Weapon weapon, float currentAmmo, float magazineCapacity)
    {
        base.OnAmmoChanged(weapon, currentAmmo, magazineCapacity);

        // isEnergyAmmo comes from the base class. Energy weapons show a fill bar dimmed to 0.4
        // alpha while the ranged weapon cools down; bullet weapons show a fill bar plus the
        // whole-round count.
        if (isEnergyAmmo)
        {
            moblieEnergyAmmoBar.fillAmount = currentAmmo / magazineCapacity;
            RangedWeapon r = weapon as RangedWeapon;
            Color c = moblieEnergyAmmoBar.color;
            c.a = r.IsCoolDown ? 0.4f : 1f;
            moblieEnergyAmmoBar.color = c;
        }
        else
        {
            moblieBulletAmmoBar.fillAmount = currentAmmo / magazineCapacity;
            mobileMagazineText.text = ((int)currentAmmo).ToString();
        }
    }
    protected override void OnSetupGadget(SkillItem item)
    {
        base.OnSetupGadget(item);
        Sprite sprite = item.GetComponent<SpriteRenderer>().sprite;
        moblieGadgetIcon.sprite = sprite;
        moblieGadgetIcon.SetNativeSize();
    }

    protected override void OnGadgetUpdate(float timer, float duration, int countMax, float useRatio)
    {
        // The base call updates the desktop gadget bar and text first, and the mobile widgets then
        // copy those values.
        base.OnGadgetUpdate(timer, duration, countMax, useRatio);
        // Compares the mobile bar's previous fill with the base bar's new fill, so the punch plays
        // once, at the moment the cooldown reaches full.
        if (moblieGadgetCdBar.fillAmount < 1 && gadgetCdBar.fillAmount == 1)
        {
            // SetUpdate(true) runs the tween on unscaled time, so it still plays when the time
            // scale is zero.
            moblieGadgetCdBar.transform.parent.DOPunchScale(Vector2.one * 0.3f, 0.1f, 10, 1).SetEase(Ease.OutElastic).SetUpdate(true);
        }
        moblieGadgetCdBar.fillAmount = gadgetCdBar.fillAmount;        
        moblieGadgetGroup.alpha = (timer < duration && useRatio <= 0) ? 0.4f : 1;
        gadgetUseBar_mobile.fillAmount = gadgetUseBar.fillAmount;
        gadgetCount_mobile.text = gadgetCount.text;
    }

    protected override void OnWeaponChanged(List<Weapon> weaponList)
    {
        base.OnWeaponChanged(weaponList);
        if (weaponList == null || weaponList.Count == 0)
        {
            return;
        }
        mobileWeaponIcon.sprite = weaponIcon[0].sprite;
        mobileWeaponIcon.rectTransform.sizeDelta = weaponIcon[0].rectTransform.sizeDelta;

        if (weaponInfo_moblie != null)
        {
            weaponInfo_moblie.UpdateWeaponInfo(weaponList[0]);
        }
    }
    protected override void UpdateWeaponRate(Weapon current)
    {
        base.UpdateWeaponRate(current);
        // Weapons with no reload time get the melee ammo display even when they are ranged.
        if (current.type == Weapon.Type.melee || current.reloadTime <= 0)
        {
            moblieMeleeAmmo.SetActive(true);
            moblieBulletAmmo.SetActive(false);
            moblieEnergyAmmo.SetActive(false);
            needReload = false;
        }
        else if (current.type == Weapon.Type.ranged)
        {
            if ((current as RangedWeapon).isEnergyAmmo)
            {
                moblieMeleeAmmo.SetActive(false);
                moblieBulletAmmo.SetActive(false);
                moblieEnergyAmmo.SetActive(true);
                needReload = false;
            }
            else
            {
                moblieMeleeAmmo.SetActive(false);
                moblieBulletAmmo.SetActive(true);
                moblieEnergyAmmo.SetActive(false);
                needReload = true;
            }
        }
        // A weapon type other than melee or ranged, with a positive reload time, leaves the panels
        // and needReload as they were before this resize.
        UpdateWeaponBase();
    }
    private void UpdateWeaponBase()
    {
        // Kills any running size tween so the new one starts from the current width without two
        // tweens fighting.
        mobileWeaponBase.DOKill();
        if (!needReload)
        {
            // Shrinks the base to the narrow width and hides the reload button only after the 0.15
            // s tween completes, so the button stays visible while the base closes.
            mobileWeaponBase.DOSizeDelta(new Vector2(mobileWeaponBaseRange.x, mobileWeaponBase.sizeDelta.y), 0.15f).SetEase(Ease.OutQuart)
                .OnComplete(() =>
                {
                    mobileReload.gameObject.SetActive(false);
                });
            return;
        }
        // Shows the reload button before widening, so it appears as the base opens over 0.2 s with
        // an overshooting ease.
        mobileReload.gameObject.SetActive(true);
        mobileWeaponBase.DOSizeDelta(new Vector2(mobileWeaponBaseRange.y, mobileWeaponBase.sizeDelta.y), 0.2f).SetEase(Ease.OutBack);
    }

    protected void OnReloadStart()
    {
        // During a reload, the reloading indicator replaces the reload button and the base shrinks
        // to the narrow width.
        mobileReloading.SetActive(true);
        mobileReload.gameObject.SetActive(false);
        mobileWeaponBase.DOKill();
        mobileWeaponBase.DOSizeDelta(new Vector2(mobileWeaponBaseRange.x, mobileWeaponBase.sizeDelta.y), 0.15f).SetEase(Ease.OutQuart);
    }
    protected void OnReloadEnd()
    {
        mobileReloading.SetActive(false);
        // Restores the button and the width from needReload, which reflects the weapon held when
        // the reload ends.
        UpdateWeaponBase();
    }
    
    protected virtual void OnUpdateInteraction(IInteraction interaction, bool isAttackOrInteractioning)
    {
        // While attacking or interacting, the buttons keep their current state until a later call
        // arrives with the flag false.
        if (isAttackOrInteractioning)
        {
            return;
        }
        // The cast to MonoBehaviour makes the check use Unity's null comparison, so a destroyed
        // interaction object counts as absent.
        bool canInter = (MonoBehaviour)interaction != null;
        mobileAttack.SetActive(!canInter);
        mobileInteraction.SetActive(canInter);
    }

    public void SetSignDirection(Vector2 v2)
    {
        // The sign is hidden when the squared length is 0.1 or less (a length of about 0.32). For
        // example, (1,0) points the sign right and offsets the stick by 120 units.
        dirctionSign.gameObject.SetActive(v2.sqrMagnitude > 0.1f);
        dirctionSign.transform.rotation = Quaternion.FromToRotation(Vector2.right, v2);
        moveStick.anchoredPosition = v2 * 120;
    }

    public void UpdateMoblieAutoAim(bool value)
    {
        virtualAttack.SetActive(value);
    }
    public void UpdateMobileLeftStickFix(bool value)
    {
        isLeftJoystickFix = value;
    }
    #region EventSystems
    public void UpdateMobileMoveUIPos(BaseEventData data)
    {
        // When the left stick is fixed, the stick keeps its position.
        if(NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_LEFT_JOYSTICK_FIX, GlobalConstant.Setting_IsLeftJoystickFix_Default))
        {
            return;
        }
        PointerEventData eventData = data as PointerEventData;
        if (eventData != null)
        {
            // The radius limit is the distance from the stick's home point to its border point,
            // kept squared so it can be compared without square roots.
            float maxSqrMagnitude = Vector3.SqrMagnitude(moveJoystickBorderPoint.position - moveJoystickPoint.position);

            Vector3 v = (Vector3)eventData.position - moveJoystickPoint.position;
            Vector3 neewPos = eventData.position;
            // A touch beyond the limit puts the stick on the boundary in the touch's direction:
            // with a radius of 100 and a touch 150 away, it lands 100 away. Within the limit, the
            // stick moves to the touch and its raw value is reset to zero.
            if (Vector3.SqrMagnitude(v) > maxSqrMagnitude)
            {
                neewPos = moveJoystickPoint.position + v.normalized * Mathf.Sqrt(maxSqrMagnitude);
            }
            else
            {
                moveJoystick.SetRawValue(Vector2.zero);
            }
            moveRectTransform.position = moveJoystick.transform.position = neewPos;
        }
    }

    public void ResetMobileMoveUIPos()
    {
        moveRectTransform.position = moveJoystick.transform.position = moveJoystickPoint.position;
    }
    #endregion

    #region SwitchWeaponInfo
    public void OnSwitchWeaponButtonDown()
    {
        // LateUpdate opens the info panel once this press has lasted longer than 0.4 seconds.
        switchWeaponButtonDownTime = Time.time;
        isSwitchWeaponButtonDowning = true;
    }
    public void OnSwitchWeaponButtonUp()
    {
        // Only a release after a long hold closes the panel and briefly blocks switching; a short
        // press leaves both alone.
        if (switchWeaponButtonDownTime + 0.4f < Time.time)
        {
            if (weaponInfoAnimator_moblie != null)
            {
                weaponInfoAnimator_moblie.SetBool("IsOpen", false);
            }
            StartCoroutine(ResetPlayerSwitch());
        }
        isSwitchWeaponButtonDowning = false;
    }

    private IEnumerator ResetPlayerSwitch()
    {
        // Switching is blocked under the key "WeaponInfoShow" until the next frame, and the same
        // key must be passed to SetCanSwitch to lift the block.
        if (player != null)
            player.SetCanNotSwitch("WeaponInfoShow");
        yield return 0;
        if (player != null)
            player.SetCanSwitch("WeaponInfoShow");
    }
    private void UpdateSwitchWeaponButtonState()
    {
        if (switchWeaponButtonDownTime + 0.4f < Time.time && isSwitchWeaponButtonDowning && weaponInfoAnimator_moblie != null)
        {
            weaponInfoAnimator_moblie.SetBool("IsOpen", true);
        }
    }

    protected override void OnPanelWeaponOpen(PanelWeaponOpenEvent e)
    {
        base.OnPanelWeaponOpen(e);
        // Only events for this HUD's own player open or close the mobile info panel.
        if (e.player == player && weaponInfoAnimator_moblie != null)
        {
            weaponInfoAnimator_moblie.SetBool("IsOpen", true);
        }
    }
    protected override void OnPanelWeaponClose(PanelWeaponCloseEvent e)
    {
        base.OnPanelWeaponClose(e);
        if (e.player == player && weaponInfoAnimator_moblie != null)
        {
            weaponInfoAnimator_moblie.SetBool("IsOpen", false);
        }
    }
    #endregion
}
