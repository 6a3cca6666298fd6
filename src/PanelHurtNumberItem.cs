/*
 * A pooled floating damage number that queues hits and shows them one at a time. Push adds entries
 * to a list. Update shows the first queued entry when idle, moves on to the next once minDuration
 * has passed, and returns the object to the pool after maxDuration if nothing is queued. Show
 * resets the timer, restarts the object and picks crit or normal styling. PutBack fires OnPutBack
 * and then clears its subscribers.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System;
using NorbeVex;







public class PanelHurtNumberItem : MonoBehaviour
{
    public TextMeshProUGUI text;
    public TextMeshProUGUI textCrit;

    public float minDuration = 0.1f;
    public float maxDuration = 2;
    float showTimer;
    /// <summary>
    /// Pending hits, always taken from index 0 in arrival order.
    /// </summary>
    List<HurtNumberData> datas = new List<HurtNumberData>();

    bool isShowing;

    Animator animator;

    public event Action OnPutBack;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }



    public void Push(Vector3 pos, float num, bool isCrit, DamageAttribute attribute)
    {
        datas.Add(new HurtNumberData() { pos = pos, num = num, isCrit =   isCrit,attribute=attribute});
    }

    void Update()
    {
        if (!isShowing && datas.Count != 0)
        {
            Show(datas[0]);
        }
        showTimer += Time.deltaTime;

        // With maxDuration 2, the item goes back to the pool two seconds after its last Show if
        // nothing new has been pushed.
        if (showTimer > maxDuration && datas.Count == 0)
        {
            PutBack();
        }
        else if (showTimer > minDuration && datas.Count != 0)
        {
            Show(datas[0]);
        }
    }

    private void Show(HurtNumberData data)
    {
        showTimer = 0;
        // Drops the shown entry so the next Show takes the following one.
        datas.Remove(data);
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        transform.position = data.pos + GlobalFunction.GetRandomOffset(0,0.4f);
        if (data.isCrit)
        {
            animator.Play("numberXL_Out");
            textCrit.text = Mathf.RoundToInt(data.num).ToString();
            // Font size grows with damage: 30 gives 100, and it is capped at 120 from 50 upward.
            textCrit.fontSize = Mathf.Min(120, 70 + data.num);
            // As the first sibling, a crit is drawn beneath the other numbers in the same parent.
            transform.SetAsFirstSibling();
        }
        else
        {
            animator.Play("numberOut");
            text.text = Mathf.RoundToInt(data.num).ToString();
            // Here 30 damage gives 80, capped at 100 from 50 upward.
            text.fontSize = Mathf.Min(100, 50 + data.num);
            transform.SetAsLastSibling();

            switch (data.attribute)
            {
                case DamageAttribute.Normal:
                    text.color = new Color32(30, 30, 30, 255);
                    break;
                case DamageAttribute.Fire:
                  text.color = Color.red;
                    break;
                case DamageAttribute.Ice:
                    text.color = new Color32(50, 145, 255, 255);
                    break;
                case DamageAttribute.Poison:
                    text.color = new Color32(231, 27, 208, 255);
                    break;
                // Magic, True and any other attribute keep whatever color the text already had.
                case DamageAttribute.Magic:
                    break;
                case DamageAttribute.True:
                    break;
                default:
                    break;
            }


           
        }
        isShowing = true;
    }

    void PutBack()
    {
        isShowing = false;
        PoolManager.SharedInstance.PutBackEntity(gameObject);
        if (OnPutBack != null)
        {
            OnPutBack();
            // Clearing after the call means each subscriber runs once per return to the pool.
            OnPutBack = null;
        }
    }













}
