/*
 * Each frame reads the hard-mode degree and, when it differs from currentCount, rebuilds the award
 * row: weapons unlocked by boss rush are sorted by lock level and paired with items, with stars
 * lit up to that degree. It then sizes the highlight bar from the degree.
 */
using UnityEngine;
using NorbeVex;

public class PanelBossRushAwardInfo : MonoBehaviour
{
    public PanelBossRushAwardInfoItem[] items;
    public Sprite highlightStarSprite;
    public Sprite unhighlightStarSprite;
    public RectTransform highlighBar;
    public Vector3 barLength;
    
    Canvas canvas;
    
    void Awake()
    {
        canvas = GetComponent<Canvas>();
    }
    
    int currentCount = -1;
    
    void Update()
    {
        var count = GameManager.GetManager<LogicManager>().HardModeDegree;
        
        if(count != currentCount)
        {
            var dataManager = GameManager.GetManager<DataManager>();
            var list = dataManager.config.Weapon.FindAll(x => dataManager.IsNeedUnlockByBossRush(x.LockLevel));
            
            list.Sort((x, y) => x.LockLevel.CompareTo(y.LockLevel));
            
            // The i-th sorted weapon maps to the i-th item, so the counts must match; otherwise
            // the bar sizing below is also skipped this frame.
            if(items.Length != list.Count)
            {
                Debug.LogError("表中boss武器与item数不符");
                return;
            }
            
            for(int i = 0; i < list.Count; i++)
            {
                items[i].Setup(dataManager.IsItemAvailable(list[i].Key));
                // Items 0 through count are lit; e.g. count 2 lights three stars, count -1 none.
                items[i].SetHighlight(count >= i, highlightStarSprite, unhighlightStarSprite);
            }
            
            // Hides the canvas when no weapon unlocks by boss rush.
            canvas.enabled = list.Count != 0;
        }
        
        var size = highlighBar.sizeDelta;
        // barLength packs widths: x base, y per degree, z full; e.g. x=10, y=20, count 3 gives 70.
        size.x = barLength.x + barLength.y * count;
        
        // At or past the last item the bar snaps to the full width z.
        if(count >= items.Length - 1)
            size.x = barLength.z;
        
        highlighBar.sizeDelta = size;
    }
}
