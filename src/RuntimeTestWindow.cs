using UnityEngine;

/// <summary>
/// The developers' runtime test window, reachable only in test mode (F5, or the mobile test
/// button). Pop shows it, or hides it when it is shown.
/// </summary>
public class RuntimeTestWindow : MonoBehaviour
{
    private static RuntimeTestWindow instance;

    public static RuntimeTestWindow SharedInstance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("RuntimeTestWindow");
                DontDestroyOnLoad(go);
                go.SetActive(false);
                instance = go.AddComponent<RuntimeTestWindow>();
            }
            return instance;
        }
    }

    public void Pop()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
