/*
 * Base for the manual's weapon and enemy info panels. Init wires the info area's button to
 * ShowDetail, records the info text's layout size and spawns a panel tip under panelTipPoint.
 * CanShowDetail is true only for an unlocked entry whose text needs more height than was recorded,
 * and UpdateDetailTip shows or hides both tip objects from that. Subclasses supply ShowDetail.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public abstract class UIManualPanel : MonoBehaviour {
    public RectTransform infoTransform;
    public Localize infoKeyText;
    public GameObject detailPanelTip;
    public Transform panelTipPoint;
    public PanelTip panelTipPrefab;
    protected PanelTip panelTip;
    public GameObject unlockSign;
    public GameObject lockSign;
    protected bool isUnlocked;
    /// <summary>
    /// Captured once in Init from the LayoutElement's preferred width and height.
    /// </summary>
    protected Vector2 infoInitalSize;

    public abstract void ShowDetail();

    public bool CanShowDetail {
        get {
            // Example: with a recorded height of 120, text wanting 200 gives true if unlocked,
            // while text wanting 100 gives false.
            return infoInitalSize.y < infoKeyText.GetComponent<Text>().preferredHeight && isUnlocked;
        }
    }

    public virtual void Init() {
        infoTransform.GetComponent<Button>().onClick.AddListener(() => { ShowDetail(); });
        LayoutElement infoKeyLayout = infoKeyText.GetComponent<LayoutElement>();
        infoInitalSize = new Vector2(infoKeyLayout.preferredWidth, infoKeyLayout.preferredHeight);
        panelTip = Instantiate(panelTipPrefab, panelTipPoint);
        panelTip.transform.localPosition = Vector3.zero;
        panelTip.transform.localScale = Vector3.one;
    }

    protected void UpdateDetailTip() {
        bool canShow = CanShowDetail;
        // Either tip may be absent, so each is checked for null separately.
        if (detailPanelTip != null) detailPanelTip.SetActive(canShow);
        if (panelTip != null) panelTip.gameObject.SetActive(canShow);
    }

    protected static void SetTerm(Localize localize, string term) {
        if (localize != null) localize.Term = term;
    }

    /// <summary>
    /// Locked entries show "???" in place of their text.
    /// </summary>
    protected static void SetHidden(Localize localize) {
        if (localize == null) return;
        // The term is cleared before the text is written, so "???" is set last.
        localize.Term = "";
        Text text = localize.GetComponent<Text>();
        if (text != null) text.text = "???";
    }
}
