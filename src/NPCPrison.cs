/*
 * Prison animation controller: its methods set Animator bools, Rescue raises OnRescue, and
 * SetUpLayer temporarily moves the renderers under upTransform to another sorting layer while
 * remembering their original layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCPrison : MonoBehaviour
{
    public Transform upTransform;
    public Transform npcPos;

    private Animator animator;

    public event Action OnRescue;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }


    public void StartRescue()
    {
        animator.SetBool("Rescue", true);
    }

    public void Up()
    {
        animator.SetBool("Up", true);
    }
    
    public void Down()
    {
        animator.SetBool("Up", false);
    }

    public void Rescue()
    {
        OnRescue?.Invoke();
    }
    #region Layer
    private Dictionary<Renderer, string> renderDictionary = new Dictionary<Renderer, string>();

    public void SetUpLayer(string layerName)
    {
        // Restoring first means the saved layers are the true originals: a renderer on Default
        // moved to Front, then to Top, still records Default.
        ResetUpLayer();

        renderDictionary = new Dictionary<Renderer, string>();

        foreach (Renderer renderer in upTransform.GetComponentsInChildren<Renderer>())
        {
            renderDictionary.Add(renderer, renderer.sortingLayerName);

            renderer.sortingLayerName = layerName;
        }
    }

    public void ResetUpLayer()
    {
        // The dictionary is kept, so repeated resets are harmless.
        foreach (KeyValuePair<Renderer, string> item in renderDictionary)
        {
            item.Key.sortingLayerName = item.Value;
        }
    }
    #endregion
}
