/*
 * Destroys its GameObject a few frames after it starts.
 */
using UnityEngine;

//延迟销毁对象
public class LateDestory:MonoBehaviour
{

    float timer;

    void Start()
    {
        timer = 0;
    }

    void Update()
    {
        // The post-increment compares before adding, so the check is 0, then 1, then 2, and the
        // object is destroyed on the third Update.
        if (timer++ > 1)
        {
            Destroy(gameObject);
        }
    }
}
