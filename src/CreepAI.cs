using UnityEngine;

/// <summary>
/// A creep under "Mobs". It walks to the scene's "Base"; reaching it costs the player a heart.
/// </summary>
public class CreepAI : MonoBehaviour
{
    public float speed = 30f;

    private float stunnedUntil = -1f;
    private float slowedUntil = -1f;

    void Update()
    {
        if (Time.time < stunnedUntil)
        {
            return;
        }

        float currentSpeed = Time.time < slowedUntil ? speed / 2f : speed;
        Vector3 target = GameObject.Find("Base").transform.position;
        transform.position = Vector3.MoveTowards(transform.position, target, currentSpeed * Time.deltaTime);

        if (Vector3.Distance(transform.position, target) < 0.01f)
        {
            Kill(true);
        }
    }

    public void StunForTime(float seconds)
    {
        stunnedUntil = Time.time + seconds;
    }

    public void SlowForTime(float seconds)
    {
        slowedUntil = Time.time + seconds;
    }

    /// <summary>
    /// reachedBase: a heart is lost, and the last one ends the game. Otherwise the creep was killed:
    /// a point is scored and a bonus may drop, which halves the chance of the next drop.
    /// </summary>
    public void Kill(bool reachedBase)
    {
        if (reachedBase)
        {
            GameBase GB = Camera.main.GetComponent<GameBase>();
            if (GB.Hearts > 0)
            {
                GB.Hearts--;
                GB.hgrp[GB.Hearts].SetActive(false);
                if (GB.Hearts == 0)
                {
                    FindObjectOfType<GameUI>().Death();
                }
            }
        }
        else
        {
            FindObjectOfType<GameUI>().Score++;
            if (Random.value < Globals.BonusDropChanceCurrent)
            {
                GameObject bonus = (GameObject)Instantiate(Resources.Load("Bonus"));
                bonus.transform.position = transform.position;
                Globals.BonusDropChanceCurrent /= 2f;
            }
        }

        Destroy(gameObject);
    }
}
