using System.Collections.Generic;
using DG.Tweening;
using NorbeVex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local player's HUD: avatar, coins, HP and shield (as a bar or as hearts), dodge energy,
/// weapon icons and stars, ammo, gadget cooldown and the robot's HP. Setup binds it to one player;
/// from then on it only reacts to that player's events, and it goes when the player goes.
/// </summary>
public class UIPlayerHUD : MonoBehaviour
{
    /// <summary>
    /// Normal shows the HP bar and shield pips. Simple and Heart both show hearts, one per HP
    /// point: Heart is sent when the small-HP mode starts, Simple when the view is refreshed while
    /// it is on.
    /// </summary>
    public enum HpUIMode
    {
        Normal,
        Simple,
        Heart,
    }

    [Header("Player")]
    public Image avatar;
    public Text coinText;

    [Header("HP")]
    public GameObject normalHpGroup;
    public UIPlayerHUDHpBar hpBar;
    public UIPlayerHUDShield shield;
    public UIHeart heart;

    [Header("Energy")]
    /// <summary>One item per dodge charge.</summary>
    public UIPlayerHUDEnergyItem[] energyItems;

    [Header("Weapons")]
    /// <summary>The bar at the bottom holding weapons, ammo and gadget.</summary>
    public GameObject bottomPanel;
    /// <summary>Icons of the carried weapons, the one in hand first.</summary>
    public Image[] weaponIcon;
    /// <summary>Stars of the weapon in hand; the first StarRate of them are shown.</summary>
    public GameObject[] weaponStars;
    public GameObject ammoGroup;
    public Text ammoText;
    public Image ammoBar;

    [Header("Gadget")]
    public GameObject gadgetGroup;
    public Image gadgetIcon;
    /// <summary>Fills while the gadget recharges; full once a use is ready.</summary>
    public Image gadgetCdBar;
    /// <summary>The remaining share of the running gadget effect.</summary>
    public Image gadgetUseBar;
    /// <summary>Uses ready, shown only for gadgets with more than one charge.</summary>
    public Text gadgetCount;

    [Header("Robot")]
    public GameObject robotGroup;
    public Image robotHpBar;

    protected PlayerObject player;
    /// <summary>True while the weapon in hand fires from an energy bar instead of a magazine.</summary>
    protected bool isEnergyAmmo;

    private bool isSetup;
    private HpUIMode hpUIMode = HpUIMode.Normal;
    private float currentHp;
    private float maxHp;
    private float currentShield;

    protected virtual void Awake()
    {
        shield.Init();
        heart.Init();
        heart.gameObject.SetActive(false);
        // Hidden until the player reports a gadget.
        gadgetGroup.SetActive(false);
        if (robotGroup != null)
        {
            robotGroup.SetActive(false);
        }

        EventDispatcher.Instance.AddListener<PanelWeaponOpenEvent>(OnPanelWeaponOpen);
        EventDispatcher.Instance.AddListener<PanelWeaponCloseEvent>(OnPanelWeaponClose);
    }

    protected virtual void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<PanelWeaponOpenEvent>(OnPanelWeaponOpen);
        EventDispatcher.Instance.RemoveListener<PanelWeaponCloseEvent>(OnPanelWeaponClose);

        if (player != null)
        {
            player.OnHPChanged -= OnHpChanged;
            player.OnShieldChanged -= OnShieldChanged;
            player.OnShieldHealSignChanged -= OnShieldHealSignChanged;
            player.OnHpUIModeChanged -= OnHpUIModeChanged;
            player.OnEnegryChanged -= OnEnegryChanged;
            player.OnCoinChanged -= OnCoinChanged;
            player.OnCoinNotEnough -= OnCoinNotEnough;
            player.OnHpNotEnough -= OnHpNotEnough;
            player.OnAmmoChanged -= OnAmmoChanged;
            player.OnSetupSkill -= OnSetupGadget;
            player.OnSkillUpdate -= OnGadgetUpdate;
            player.OnWeaponChanged -= OnWeaponChanged;
            player.OnAvatarChanged -= OnAvatarChanged;
            player.OnRobotChanged -= OnRobotChanged;
            player.OnRobotHpChanged -= OnRobotHpChanged;
            player.OnUIShow -= OnUIShow;
        }
    }

    /// <summary>
    /// Binds the HUD to the player and asks the player to send every value once, so the HUD fills
    /// at once instead of waiting for the next change.
    /// </summary>
    public virtual void Setup(PlayerObject target)
    {
        player = target;
        isSetup = true;

        player.OnHPChanged += OnHpChanged;
        player.OnShieldChanged += OnShieldChanged;
        player.OnShieldHealSignChanged += OnShieldHealSignChanged;
        player.OnHpUIModeChanged += OnHpUIModeChanged;
        player.OnEnegryChanged += OnEnegryChanged;
        player.OnCoinChanged += OnCoinChanged;
        player.OnCoinNotEnough += OnCoinNotEnough;
        player.OnHpNotEnough += OnHpNotEnough;
        player.OnAmmoChanged += OnAmmoChanged;
        player.OnSetupSkill += OnSetupGadget;
        player.OnSkillUpdate += OnGadgetUpdate;
        player.OnWeaponChanged += OnWeaponChanged;
        player.OnAvatarChanged += OnAvatarChanged;
        player.OnRobotChanged += OnRobotChanged;
        player.OnRobotHpChanged += OnRobotHpChanged;
        player.OnUIShow += OnUIShow;

        player.UpdateUIView();
    }

    private void Update()
    {
        // The HUD goes with its player.
        if (isSetup && player == null)
        {
            Destroy(gameObject);
        }
    }

    #region HP
    private void OnHpChanged(float current, float max)
    {
        currentHp = current;
        maxHp = max;
        UpdateHpView();
    }

    private void OnShieldChanged(float current, float max)
    {
        currentShield = current;
        UpdateHpView();
    }

    private void OnShieldHealSignChanged(float value)
    {
        shield.UpdateHealSign(value);
    }

    private void OnHpUIModeChanged(HpUIMode mode)
    {
        hpUIMode = mode;
        normalHpGroup.SetActive(mode == HpUIMode.Normal);
        heart.gameObject.SetActive(mode != HpUIMode.Normal);
        UpdateHpView();
    }

    private void UpdateHpView()
    {
        if (hpUIMode == HpUIMode.Normal)
        {
            // For example, 30 of 120 HP gives a quarter bar and "30/120".
            hpBar.SetValue(maxHp > 0 ? Mathf.Clamp01(currentHp / maxHp) : 0);
            hpBar.text.text = Mathf.CeilToInt(currentHp) + "/" + Mathf.CeilToInt(maxHp);
            shield.UpdateShield(Mathf.RoundToInt(currentShield));
        }
        else
        {
            // The heart row has one slot per child; a larger max (as before the small-HP mode
            // has lowered it) is drawn up to the slots there are.
            int slots = heart.transform.childCount;
            heart.SetHp(Mathf.Min(Mathf.RoundToInt(currentHp), slots), Mathf.Min(Mathf.RoundToInt(maxHp), slots));
            heart.SetShield(Mathf.Min(Mathf.RoundToInt(currentShield), slots));
        }
    }

    private void OnHpNotEnough()
    {
        Transform group = hpUIMode == HpUIMode.Normal ? normalHpGroup.transform : heart.transform;
        group.DOKill(true);
        group.DOPunchScale(Vector3.one * 0.2f, 0.2f, 10, 1).SetUpdate(true);
    }
    #endregion

    #region Energy, coins, avatar
    /// <summary>
    /// One item per dodge the full bar holds, each filled by its share of the energy: energy 1.5
    /// of 3 shows one full item, one half item and one empty item.
    /// </summary>
    protected virtual void OnEnegryChanged(float currentEnergy, float maxEnergy)
    {
        float once = GlobalConstant.Setting_DodgeEnergyOnce;
        int count = Mathf.CeilToInt(maxEnergy / once);
        for (int i = 0; i < energyItems.Length; i++)
        {
            bool isShown = i < count;
            if (energyItems[i].gameObject.activeSelf != isShown)
            {
                energyItems[i].gameObject.SetActive(isShown);
            }
            if (isShown)
            {
                energyItems[i].SetValue(Mathf.Clamp01(currentEnergy / once - i));
            }
        }
    }

    private void OnCoinChanged(int coin)
    {
        coinText.text = coin.ToString();
    }

    private void OnCoinNotEnough()
    {
        coinText.transform.DOKill(true);
        coinText.transform.DOPunchScale(Vector3.one * 0.3f, 0.2f, 10, 1).SetUpdate(true);
    }

    private void OnAvatarChanged(Sprite sprite)
    {
        avatar.sprite = sprite;
        avatar.SetNativeSize();
    }

    private void OnUIShow(bool isShow)
    {
        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.enabled = isShow;
        }
        else
        {
            gameObject.SetActive(isShow);
        }
    }
    #endregion

    #region Weapons
    /// <summary>
    /// Sent for the ranged weapon in hand. A magazine shows "left/capacity", e.g. "7/12"; an
    /// energy weapon shows only the bar.
    /// </summary>
    protected virtual void OnAmmoChanged(Weapon weapon, float currentAmmo, float magazineCapacity)
    {
        RangedWeapon rangedWeapon = weapon as RangedWeapon;
        isEnergyAmmo = rangedWeapon != null && rangedWeapon.isEnergyAmmo;

        ammoBar.fillAmount = magazineCapacity > 0 ? currentAmmo / magazineCapacity : 0;
        ammoText.text = isEnergyAmmo ? "" : (int)currentAmmo + "/" + (int)magazineCapacity;
    }

    /// <summary>
    /// Icons of the carried weapons in order; slots past the list are hidden. The weapon in hand
    /// then updates its stars and ammo view.
    /// </summary>
    protected virtual void OnWeaponChanged(List<Weapon> weaponList)
    {
        for (int i = 0; i < weaponIcon.Length; i++)
        {
            Weapon weapon = weaponList != null && i < weaponList.Count ? weaponList[i] : null;
            weaponIcon[i].gameObject.SetActive(weapon != null);
            if (weapon == null)
            {
                continue;
            }

            SpriteRenderer renderer = weapon.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                weaponIcon[i].sprite = renderer.sprite;
                weaponIcon[i].SetNativeSize();
            }
        }

        if (weaponList != null && weaponList.Count > 0 && weaponList[0] != null)
        {
            UpdateWeaponRate(weaponList[0]);
        }
    }

    /// <summary>
    /// Stars of the weapon in hand; the ammo view is shown only for ranged weapons.
    /// </summary>
    protected virtual void UpdateWeaponRate(Weapon current)
    {
        int starRate = current.StarRate;
        for (int i = 0; i < weaponStars.Length; i++)
        {
            weaponStars[i].SetActive(i < starRate);
        }

        ammoGroup.SetActive(current.type == Weapon.Type.ranged);
    }

    protected virtual void OnPanelWeaponOpen(PanelWeaponOpenEvent e)
    {
    }

    protected virtual void OnPanelWeaponClose(PanelWeaponCloseEvent e)
    {
    }
    #endregion

    #region Gadget
    /// <summary>
    /// A null gadget hides the gadget view.
    /// </summary>
    protected virtual void OnSetupGadget(SkillItem item)
    {
        gadgetGroup.SetActive(item != null);
        if (item == null)
        {
            return;
        }

        SpriteRenderer renderer = item.GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            gadgetIcon.sprite = renderer.sprite;
            gadgetIcon.SetNativeSize();
        }
    }

    /// <summary>
    /// timer holds the recharge of all charges, duration is one charge. With duration 5 and
    /// countMax 2, timer 7.5 gives a full bar and 1 use ready, and timer 2.5 a half bar.
    /// </summary>
    protected virtual void OnGadgetUpdate(float timer, float duration, int countMax, float useRatio)
    {
        gadgetCdBar.fillAmount = duration > 0 ? Mathf.Clamp01(timer / duration) : 1;
        gadgetUseBar.fillAmount = useRatio;

        int ready = duration > 0 ? Mathf.Min(countMax, (int)(timer / duration)) : countMax;
        gadgetCount.text = countMax > 1 ? ready.ToString() : "";
    }
    #endregion

    #region Robot
    private void OnRobotChanged(bool active)
    {
        if (robotGroup != null)
        {
            robotGroup.SetActive(active);
        }
    }

    private void OnRobotHpChanged(float hp, float hpMax)
    {
        if (robotHpBar != null)
        {
            robotHpBar.fillAmount = hpMax > 0 ? hp / hpMax : 0;
        }
    }
    #endregion
}
