/*
 * Spawns a wave of waveSize randomly chosen enemy prefabs at this object's position, one every
 * timeBetweenSpawns seconds, and adds each to the current room's Chasers. StartSpawning registers
 * an objective of waveSize with the room before the timer runs. Pause events freeze the timer, and
 * a pause while the death screen is active cancels the wave.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyWave : MonoBehaviour
{
    public int waveSize = 10;
    public List<GameObject> enemyPrefabs;
    public float timeBetweenSpawns;
    float spawnTimer;
    bool paused;
    bool spawning;
    int dudesSpawned;

    public void StartSpawning ()
    {
        // Calls made while a wave is running are ignored, so the room's objective is not
        // registered twice.
        if (spawning)
            return;
        spawning = true;
        Singleton<NestedGameManager>.Instance.currentRoom.NewObjective (waveSize);
        spawnTimer = 0;
        dudesSpawned = 0;
    }

    void OnEnable ()
    {
        NestedGameManager.OnPause += OnPause;
        NestedGameManager.OnResume += OnResume;
    }

    void OnDisable ()
    {
        NestedGameManager.OnPause -= OnPause;
        NestedGameManager.OnResume -= OnResume;
    }

    void OnPause ()
    {
        paused = true;
        if (Singleton<NestedGameManager>.Instance.deathScreen.activeInHierarchy)
        {
            spawning = false;
            dudesSpawned = 0;
            spawnTimer = 0;
        }
    }

    void OnResume ()
    {
        paused = false;
    }

    void Update ()
    {
        if (paused || !spawning)
            return;
        if (spawnTimer > timeBetweenSpawns)
        {
            SpawnDude ();
            spawnTimer = 0;
        }
        else
            spawnTimer += Time.deltaTime;
    }

    void SpawnDude ()
    {
        // The counter rises before the check. With waveSize 10, spawning stops on the tenth spawn,
        // and that tenth enemy is still created.
        dudesSpawned++;
        if (dudesSpawned >= waveSize)
            spawning = false;
        GameObject g = Instantiate (enemyPrefabs[Random.Range (0, enemyPrefabs.Count)], transform.position, Quaternion.identity) as GameObject;
        Singleton<NestedGameManager>.Instance.currentRoom.Chasers.Add (g.GetComponent <ChaserEnemy> ());
    }
}
