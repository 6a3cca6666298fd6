/*
 * Fakes a thrown object's arc in a flat 2D view. shadowPosition moves along `direction` on the
 * ground, and casingHeight is added to y for the drawn position. SetDirection randomises speed,
 * lift, spin and heading and must be called before the object moves. FixedUpdate then applies
 * gravity, bounces with shrinking lift, reflects off Terrain and Default colliders, and calls End
 * once the lift is spent. End sets the final sorting layer and raises OnDropEnd.
 */
using System;
using Mirror;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DropObject : NetworkBehaviour
{
    /// <summary>
    /// Runs on every client so the sorting layer a server-side networked object picks is shown
    /// everywhere.
    /// </summary>
    [ClientRpc]
    protected void RpcSetLayer(string layer) {
        if (sr != null) {
            sr.sortingLayerName = layer;
        }

    }

    public bool onlyServer = false;

    public float speedMin = 0.03f;
    public float speedMax = 0.05f;
    public float verticalSpeedMin = 0.03f;
    public float verticalSpeedMax = 0.06f;

    /// <summary>
    /// Added to the vertical speed every FixedUpdate step.
    /// </summary>
    private float gravity = -0.004f;
    /// <summary>
    /// Once a bounce leaves the starting lift at or below this value, the drop ends.
    /// </summary>
    private float verticalSpeedStartMin = 0.005f;
    public float directionMin = -30;
    public float directionMax = 30;
    public float angularSpeedMin = -2;
    public float angularSpeedMax = 2;
    public float bounce_min = 0.01f;
    public float bounce_max = 0.02f;
    public string finalLayer;



    /// <summary>
    /// Ground distance per step; it shrinks by 0.7 on each bounce and each collision.
    /// </summary>
    protected float speed;

    private float verticalSpeed;
    private float casingHeight;
    private float verticalSpeedStart;

    protected Vector3 direction;

    private float angle;
    private float angularSpeed;

    private Vector3 shadowPosition;

    public SoundMod soundMod;
    protected bool isDropEnd;
    public Action OnDropEnd;

    private SpriteRenderer sr;

    /// <summary>
    /// Captured in Awake and restored at each SetDirection, undoing the finalLayer set by End.
    /// </summary>
    private string initalLayer;

    /// <summary>
    /// True when a NetworkIdentity is present; only then are layer changes sent as RPCs.
    /// </summary>
    private bool isNetwork;

    protected virtual void Awake() {
        sr = GetComponent<SpriteRenderer>();
        if (sr != null) {
            initalLayer = sr.sortingLayerName;
        }
        // Mirror component
        
        isNetwork = GetComponent<NetworkIdentity>() != null;
    }

    public virtual void SetDirection(Vector3 direction) {

        speed = UnityEngine.Random.Range(speedMin, speedMax);
        verticalSpeedStart = UnityEngine.Random.Range(verticalSpeedMin, verticalSpeedMax);
        verticalSpeed = verticalSpeedStart;
        angle = 0;
        angularSpeed = UnityEngine.Random.Range(angularSpeedMin, angularSpeedMax);
        var newDirectionAngle = UnityEngine.Random.Range(directionMin, directionMax);
        var quaternion = Quaternion.Euler(0, 0, newDirectionAngle);
        // Turns the given direction about z by a random angle; with defaults it is between -30 and
        // 30 degrees.
        this.direction = quaternion * direction;
        shadowPosition = transform.position;
        isDropEnd = false;

        if (soundMod != null) {
            soundMod.Play();
        }

        // if as a net obj, just sync at server
        if (initalLayer != null && initalLayer != "") {
            if (isNetwork && isServer) {
                RpcSetLayer(initalLayer);
            } else {
                sr.sortingLayerName = initalLayer;
            }
        }
    }

    public void SetDirection(Vector3 direction, int yOrder) {
        SetDirection(direction);

        // Set after SetDirection; the first bounce replaces it through ChangeSortingOrder.
        sr.sortingOrder = yOrder;
    }

    protected virtual void End() {
        isDropEnd = true;
        
        // if as a net obj, just sync at server
        if (finalLayer != null && finalLayer != "") {
            if (isNetwork && isServer) {
                RpcSetLayer(finalLayer);
            } else {
                sr.sortingLayerName = finalLayer;
            }
        }

        if (OnDropEnd != null) {
            OnDropEnd();
        }
    }

    protected virtual void FixedUpdate()
    {
        // With onlyServer set, clients skip the simulation entirely.
        if (onlyServer && !NetworkServer.active) {
            return;
        }

        if (isDropEnd) {
            return;
        }

        verticalSpeed += gravity;
        casingHeight += verticalSpeed;

        angle += angularSpeed;

        // Each ground contact lowers the starting lift. Example with defaults: lift begins at
        // 0.03–0.06 and each contact takes off 0.01–0.02, so the drop ends after a few bounces.
        // Until then it relaunches at the lower lift with new spin and 70% speed.
        if (casingHeight <= 0) {
            casingHeight = 0;
            verticalSpeed = 0;
            verticalSpeedStart -= UnityEngine.Random.Range(bounce_min, bounce_max);
            if (verticalSpeedStart <= verticalSpeedStartMin) {
                End();
            } else {
                angularSpeed = UnityEngine.Random.Range(angularSpeedMin, angularSpeedMax);
                verticalSpeed = verticalSpeedStart;
                speed *= 0.7f;
            }

            ChangeSortingOrder();
        }

        // `angle` accumulates, so each step rotates by a growing amount rather than by a fixed
        // spin rate.
        transform.Rotate(new Vector3(0, 0, angle));

        // Casts a 0.3-radius circle from the ground position ahead by speed/10. It reflects only
        // off a non-trigger surface the object is moving into (dot below zero).
        var hit = Physics2D.CircleCast(shadowPosition, 0.3f, direction, speed / 10, 1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("Default"));
        if (hit && !hit.collider.isTrigger && Vector3.Dot(direction, hit.normal) < 0) {
            direction = Vector3.Reflect(direction, hit.normal);
        }
        
        shadowPosition += direction * speed;

        var currentPosition = shadowPosition;
        currentPosition.y += casingHeight;
        transform.position = currentPosition;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        ContactPoint2D[] points = new ContactPoint2D[2];
        coll.GetContacts(points);

        // Only the first contact is used. A contact within 45 degrees of straight up flips the
        // vertical direction; any other contact flips the horizontal one.
        var angle = Mathf.Abs(Vector2.Angle(points[0].point - (Vector2)transform.position, Vector3.up));
        if (angle < 45) {
            direction.y = -direction.y;
        } else {
            direction.x = -direction.x;
        }
        
        
        speed *= 0.7f;

        ChangeSortingOrder();
    }

    protected void ChangeSortingOrder() {
        // Lower objects get higher orders and draw in front; for example, y=1.23 gives order -123.
        var orderY = -(int) (transform.position.y * 100);
        if (sr != null) {
            sr.sortingOrder = orderY;
        }
    }
}
