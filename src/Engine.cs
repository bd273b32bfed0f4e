using UnityEngine;

/// <summary>
/// General options in the game
/// </summary>
public static class Engine
{
    /// <summary>
    /// Area that our player can go in (x, -x) and (y, -y)
    /// </summary>
    public const int fieldSize = 2;

    public const int fixedFrameRate = 30;

    /// <summary>
    /// amount of body parts in body
    /// </summary>
    public const int bonesInSkieleton = 9;
    /// <summary>
    /// In body improvement (abilities (bodyparts), passive abilities (creature improvement))
    /// </summary>
    public const int amountOfAbilities = 4;
    public const int amountOfAbilityLevels = 5;


    /// <summary>
    /// that maximal speed of moving hand or leg laying on ground
    /// </summary>
    public const int liftSpeed = 4;

    public const float beginningHeight = -0.8f;

    /// <summary>
    /// A maximal amount of stamina
    /// </summary>
    public const int maxStamina = 100;

    /// <summary>
    /// scoreMultiplier + 5 * level = chance on asking creature on getting a point (DNA * points)
    /// </summary>
    public const int scoreMultiplier = 5;

    public const int amountOfLevels = 40;
    /// <summary>
    /// How many maps do we have to save before jumping onto others
    /// </summary>
    public const int mapPerLand = 8;

    /// <summary>
    /// The Enemy speed is always multiplied by it. Good property
    /// </summary>
    public const float enemySlowdown = 0.75f;

    /// <summary>
    /// Start health of each body part 
    /// </summary>
    public const int healthPerSize = 50;
    /// <summary>
    /// Additional health if body part have points
    /// </summary>
    public const int healthPerUnit = 5;
    /// <summary>
    /// 1 body point = 0.01 in size
    /// if healthPerSize is 50...
    /// 50 = 1 part
    /// 51 = 1*size part + 1 part with points
    /// </summary>
    public const float sizePerUnit = 0.01f;

    /// <summary>
    /// 1 unit = 0.025 DNA / -1 unacceptable
    /// </summary>
    public const float dnaPerUnit = 0.025f;

    public const int durationOfFoodPoisoning = 6;
    public const int durationOfSpikePoisoning = 4;

    /// <summary>
    /// Shared yield instructions, created once so coroutines allocate nothing when they wait.
    /// </summary>
    public static readonly WaitForSeconds swimmingTester = new WaitForSeconds(0.1f);
    public static readonly WaitForSeconds growingTime = new WaitForSeconds(15);
}
