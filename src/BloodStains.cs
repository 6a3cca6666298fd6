/*
 * Once per enable, after `time` seconds, scatters a random number of pooled blood sprites around
 * this object. Each sprite is tinted with the particle system's start colour and given a random
 * scale, rotation and offset. OnEnable resets the timer, so a reused pooled object drops blood
 * again.
 */
using UnityEngine;

public class BloodStains : MonoBehaviour
{
    public float time;
    public GameObject targetObject;
    public int minDrop = 2;
    public int maxDrop = 4;
    public float minScale = 1.0f;
    public float maxScale = 1.2f;
    public float minRotation = -90.0f;
    public float maxRotation = 90.0f;
    public float radius = 0.4f;

    private Color32 bloodColor;
    private float timer;

    // Start is called before the first frame update
    void Start()
    {
        bloodColor = GetComponent<ParticleSystem>().main.startColor.color;
    }

    private void OnEnable() {
        timer = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        // A timer already past `time` means the drop has happened, so the drop runs once per
        // enable. Example with time=1: timer goes from 0.98 to 1.01 in one frame, the check below
        // passes and blood drops; every later frame returns here.
        if (timer > time) {
            return;
        }
        timer += Time.deltaTime;
        if (timer <= time) {
            return;
        }

        DropBlood();
    }

    private void DropBlood() {
        // The integer Random.Range excludes its maximum, so the defaults 2 and 4 give 2 or 3
        // drops.
        var count = Random.Range(minDrop, maxDrop);
        for (var i = 0; i < count; i++) {
            var blood = PoolManager.SharedInstance.GetEntity(targetObject, 1);
            blood.transform.position = transform.position;
            blood.GetComponent<SpriteRenderer>().color = bloodColor;
            blood.transform.localScale = Vector3.one * Random.Range(minScale, maxScale);
            blood.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(minRotation, maxRotation));
            // This overwrites the position set above; the offset falls in a square of side
            // 2*radius centred on this object.
            blood.transform.position = new Vector3(Random.Range(-radius, radius), Random.Range(-radius, radius)) + transform.position;
        }
    }
}
