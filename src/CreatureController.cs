/*
 * Spawns enemies around the player and removes them when they leave its circular trigger. Update
 * calls CreateEnemy while fewer than 11 enemies are alive and the cooldown has passed. Each new
 * enemy joins one of two static lists by diet, which Carrion and others scan to retarget meat
 * eaters. OnTriggerExit2D routes leaving creatures through DestroyObject, so the count and the
 * lists stay in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatureController : MonoBehaviour
{
    /// <summary>
    /// These lists are static, so they outlive the scene; Start clears them for each new level.
    /// </summary>
    public static List<Enemy> meatEaters = new List<Enemy>();
    public static List<Enemy> plantEaters = new List<Enemy>();

    private const int maxAmountOfEnemies = 11;
    private const float timeBetweenEnemyCreation = 0.27f;
    private const float additionalTimeBetweenEnemyCreation = 0.035f;
    private const float dangerousEnemiesProbability = 0.55f;

    public static int distance;
    public static float probabilityOfWeakPlantEater;

    [Header("State")]
    public int amountOfEnemies;

    public GameObject[] meatEnemies;

    public GameObject[] plantEnemies;
    [Header("Requirement")]
    public new Transform transform;

    private float newCreation;

    private void Start()
    {
        // The spawn distance is 10 units inside the trigger radius, so new enemies start within
        // the area that keeps them.
        distance = (int)(GetComponent<CircleCollider2D>().radius - 10);
        meatEaters.Clear();
        plantEaters.Clear();
    }

    private void Update()
    {
        if (amountOfEnemies >= maxAmountOfEnemies || Time.timeSinceLevelLoad < newCreation)
            return;
        CreateEnemy();
    }

    public static void SendInformationToAggressors(IFood target)
    {
        foreach (var enemy in meatEaters)
        {
            if (enemy.target == target && !target.IsEatable(enemy))
            {
                enemy.EndEat();
                if (target.IsDangerous(enemy))
                    enemy.RunAway(target);
            }
        }
    }

    public static void WipeAggressorsInformation(IFood target)
    {
        foreach (var enemy in meatEaters)
            if (enemy.target == target)
                enemy.EndEat();
    }

    private void CreateEnemy()
    {
        int safety = 0;
        Vector3 position;
        var playerPosition = Library.player.GetPosition();
        do
        {
            position = playerPosition + Main.RandomNormalizedVector3() * distance;
            // After 11 blocked points, the twelfth attempt returns before touching the count or
            // the timer, so Update tries again next frame.
            if (safety++ > 10)
                return;
        } while (!Map.IsEmpty(position, GridType.Terrain));
        GameObject templateEnemy;
        if (Random.value < 0.25f)
            templateEnemy = plantEnemies[(probabilityOfWeakPlantEater < Random.value).ToInt()];
        else
        {
            float randomValue = Random.value;
            // Cubing a random value r skews toward low indices: r below about 0.53 gives 0, below
            // 0.79 gives 1, below 0.94 gives 2, and anything higher gives 3.
            int indexOfDangerousEnemy =
            (int)(randomValue * randomValue * randomValue * 3 + dangerousEnemiesProbability);
            templateEnemy = meatEnemies[indexOfDangerousEnemy];
        }
        var enemyInstance = Instantiate(templateEnemy);

        Enemy enemy = enemyInstance.GetComponent<Enemy>();
        enemy.Begin(position);
        GetCreatureList(enemy).Add(enemy);
        // The gap grows with the population: spawning the fourth enemy puts the next one 0.27 +
        // 0.035 × 4 = 0.41 s later.
        newCreation = Time.timeSinceLevelLoad + timeBetweenEnemyCreation + additionalTimeBetweenEnemyCreation * ++amountOfEnemies;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        Creature creature = Info.GetCreatureFromMeat(collision);
        try
        {
            if (creature)
                DestroyObject(creature as Enemy);
            else
                Destroy(collision.gameObject);
        }
        catch (System.Exception)
        {
            Debug.Log(collision + "\t\t" + collision.transform.position);
        }
    }

    public void DestroyObject(Enemy enemy)
    {
        amountOfEnemies--;
        GetCreatureList(enemy).Remove(enemy);
        Destroy(enemy.gameObject);
    }

    public List<Enemy> GetCreatureList(Enemy enemy) => enemy.meatEater ? meatEaters : plantEaters;

    public void SetPosition(Vector3 position) => transform.position = position;
}
