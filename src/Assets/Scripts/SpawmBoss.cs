/*
 * Spawns the boss prefab at this object's position every timeSpawm seconds, the first after one
 * full wait (5 s, 10 s and so on by default), and counts the spawns in countboss.
 */
using UnityEngine;
using System.Collections;

public class SpawmBoss : MonoBehaviour {

    public static int countboss;

    [SerializeField]
    GameObject boss;

    [SerializeField]
    float timeSpawm = 5f;

    void Start() {
        // The count is static and shared by every spawner, so each spawner's Start resets it.
        countboss = 0;
        StartCoroutine(Spawm());
    }

    IEnumerator Spawm() {
        while (true) {
            yield return new WaitForSeconds(timeSpawm);
            Instantiate(boss, transform.position, Quaternion.identity);
            countboss++;
        }
    }
}
