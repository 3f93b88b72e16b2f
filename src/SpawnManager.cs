/*
 * Drives the wave sequence: while GameManager reports the game alive and no EnemyMovement objects
 * remain, it spawns the next wave, and each spawn raises both the wave size and difficulity.
 * Difficulity picks the enemy prefab and, at 5 and 7, the laser coroutine. Lasers start at 5 with
 * the player allowed to jump, switch to a slower random-type stream at 7, and stop once the game
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpawnManager : MonoBehaviour
{
    private float spawnRange = 5f;
    public int numberOfEnemy = 1;
    private float x;
    private float y;
    public int aliveEnemy;
    public int aliveBoss;
    public int difficulity;
    private bool laserOn = false;
    private GameObject player;
    public GameObject[] enemies;
    public GameObject[] laser;
    private GameObject jumpText;
    private PlayerMovement playerMovement;
    private GameManager gameManager;
    private Coroutine co;
    private bool isGameAlive;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player");
        playerMovement = GameObject.Find("Player").GetComponent<PlayerMovement>();
        gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
        jumpText = GameObject.Find("Jump");
    }

    // Update is called once per frame
    void Update()
    {
        isGameAlive = gameManager.isGameAlive;
        aliveEnemy = FindObjectsOfType<EnemyMovement>().Length;
        // Type-0 waves run at difficulity 0 to 4 with 1 to 5 enemies, type-1 waves at 5 and 6, and
        // the type-2 wave at 7 is forced to one enemy; past 7 no branch spawns.
        if (aliveEnemy == 0 && isGameAlive == true)
        {
            if (difficulity < 5)
            {
                laserOn = true;
                spawnEnemy(numberOfEnemy, 0);
            }
            else if (difficulity >= 5 && difficulity < 7)
            {
                spawnEnemy(numberOfEnemy, 1);
            }
            else if (difficulity == 7)
            {
                numberOfEnemy = 1;
                spawnEnemy(numberOfEnemy, 2);
                gameManager.bossIncoming();
            }
        }
        // laserOn is set during the early waves so that this block runs only once, at difficulity
        // 5. It also resets the wave size to 1, so the type-1 waves have 1 and then 2 enemies.
        if (difficulity == 5 && laserOn)
        {
            numberOfEnemy = 1;
            playerMovement.canJump = true;
            laserOn = false;
            co = StartCoroutine(spawnLaser());
        }
        else if (difficulity == 7 && !laserOn)
        {
            // Difficulity reaches 7 inside spawnEnemy, so this switch happens in the same frame as
            // the last type-1 wave, before the type-2 wave spawns.
            StopCoroutine(co);
            numberOfEnemy = 1;
            co = StartCoroutine(spawnLaserOfDestruction());
            laserOn = true;
        }
        else if (!isGameAlive && co != null)
        {
            StopCoroutine(co);
        }
    }

    /// <summary>
    /// Picks a random point in a 10 by 10 square centred on the origin, at a fixed height of 0.7.
    /// </summary>
    private Vector3 spawnPos()
    {
        float x = UnityEngine.Random.Range(-spawnRange, spawnRange);
        float z = UnityEngine.Random.Range(-spawnRange, spawnRange);
        float y = 0.7f;
        return new Vector3(x, y, z);
    }

    void spawnEnemy(int enemyWave, int typeOfEnemy)
    {
        for (int i = 0; i < enemyWave; i++)
        {
            Instantiate(enemies[typeOfEnemy], spawnPos(), transform.rotation);
        }
        numberOfEnemy++;
        difficulity++;
    }

    private IEnumerator spawnLaser()
    {
        while (true)
        {
            // Each laser comes from x = 5 or x = -5 with equal odds and keeps the prefab's own y
            // and z; the integer Range(0, 1) excludes 1, so only index 0 is chosen.
            float xLaserPos = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 5f : -5f;
            int typeOfLaser = UnityEngine.Random.Range(0, 1);
            var laserRandomPos = new Vector3(
                xLaserPos,
                laser[typeOfLaser].transform.position.y,
                laser[typeOfLaser].transform.position.z
            );

            // The position is chosen before the wait, so the first laser appears two seconds after
            // the coroutine starts.
            yield return new WaitForSeconds(2);
            Instantiate(laser[0], laserRandomPos, laser[0].transform.rotation);
        }
    }

    private IEnumerator spawnLaserOfDestruction()
    {
        while (true)
        {
            float xLaserPos = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 5f : -5f;
            int typeOfLaser = UnityEngine.Random.Range(0, laser.Length);
            var laserRandomPos = new Vector3(
                xLaserPos,
                laser[typeOfLaser].transform.position.y,
                laser[typeOfLaser].transform.position.z
            );

            yield return new WaitForSeconds(3);
            Instantiate(laser[typeOfLaser], laserRandomPos, laser[typeOfLaser].transform.rotation);
        }
    }
}
