/*
 * Resizes the cells of a GridLayoutGroup every frame, in edit mode too, so that size.x columns and
 * size.y rows fill the rect inside the padding. SetX and SetY choose which axes are changed.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GridLayoutAutoSize : MonoBehaviour {

    GridLayoutGroup layoutGroup;
    RectTransform rectTransform;

    public Vector2Int size = new Vector2Int(3, 3);
    public bool SetX = true;
    public bool SetY = true;

    void Awake()
    {
        layoutGroup =  GetComponent<GridLayoutGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        if (layoutGroup != null && rectTransform != null)
        {
            Vector2 border = new Vector2(layoutGroup.padding.left + layoutGroup.padding.right, 
                                        layoutGroup.padding.top + layoutGroup.padding.bottom);

            // Example: a 300 by 200 rect with 10 padding on the left and right and size 3 by 3
            // gives cells of about 93.3 by 66.7.
            Vector2 newSize = rectTransform.rect.size - border;
            
            layoutGroup.cellSize = new Vector2(SetX ? newSize.x / size.x: layoutGroup.cellSize.x,SetY ? newSize.y / size.y: layoutGroup.cellSize.y);
        }
    }
}
