/*
 * Builds a level from tab-separated text in a fixed order: player cell, map width and height, one
 * ground index per cell, then object groups until the text ends. Tiles and objects are
 * instantiated under map, Map's grid is filled and the edge colliders are sized for the land
 * chosen by the static landId. The component destroys itself after one build.
 */
using Script.Map;
using System.IO;
using UnityEngine;

public class MapCreator : MonoBehaviour
{
    public static int landId;
    public Land[] lands;

    [Header("Requirement")]
    public Bound bound;

    public Transform map;
    public Material mapMaterial;
    private Land land;
    private StringReader stringReader;

    public void Beginning(string @string)
    {
        stringReader = new StringReader(@string);

        land = lands[landId];

        // Coordinates in the text are cells and are doubled to get world positions.
        int[] lineArgs = ReadArgs();

        Library.player.SetPosition(new Vector2(lineArgs[0]*2, lineArgs[1]*2));

        lineArgs = ReadArgs();
        Map.width = lineArgs[0];
        Map.height = lineArgs[1];
        Map.grid = new byte[Map.width, Map.height];

        // The grid must exist before CreateEnvironment marks cells. SetGrid runs after the tiles
        // and objects are created so that its terrain probes can find them.
        CreateTerrain();
        CreateEnvironment();
        Map.SetGrid();
        SetBounds();

        MushroomController.mushrooms = land.interactiveObjects;
        mapMaterial.SetTexture("_MainTex", land.texture);

        Library.music.Play(SceneName.Game);

        stringReader.Close();
        Destroy(this);
    }

    /// <summary>
    /// Each group is a line "type&lt;TAB&gt;count" followed by count lines "x&lt;TAB&gt;y". Type 0
    /// or below uses mountain, 1 to food.Length picks food[type-1], and higher types pick
    /// environment[type-food.Length-1]; with 3 foods, type 5 gives environment[1].
    /// </summary>
    private void CreateEnvironment()
    {
        while (stringReader.Peek() != -1)
        {
            int[] lineArguments = ReadArgs();
            GameObject prefab = land.mountain;
            if (lineArguments[0] > 0)
            {
                if (lineArguments[0] <= land.food.Length)
                {
                    prefab = land.food[lineArguments[0] - 1];
                }
                else
                {
                    prefab = land.environment[lineArguments[0] - land.food.Length - 1];
                }
            }

            int length = lineArguments[1];
            for (int i = 0; i < length; i++)
            {
                lineArguments = ReadArgs();

                Transform transform = Instantiate(prefab, map).transform;
                transform.position = new Vector3(lineArguments[0] * 2, lineArguments[1] * 2);
                transform.rotation = Quaternion.Euler(0, 0, Random.value * 360);
                Map.grid[lineArguments[0], lineArguments[1]] = 2;
            }
        }
    }

    private void CreateTerrain()
    {
        // Ground lines are read with x outer and y inner, so the text lists a whole column before
        // the next.
        for (int x = 0; x < Map.width; x++)
        {
            for (int y = 0; y < Map.height; y++)
            {
                Transform transform = Instantiate(land.grounds[int.Parse(stringReader.ReadLine())], map).transform;
                transform.position = new Vector3(x * 2, y * 2);
            }
        }
    }

    private int[] ReadArgs()
    {
        string[] args = stringReader.ReadLine().Split('\t');

        int[] output = new int[args.Length];

        for (int i = 0; i < args.Length; i++)
        {
            output[i] = int.Parse(args[i]);
        }

        return output;
    }

    /// <summary>
    /// The walls frame a world area of width*2 by height*2; with width 10, the bottom wall is
    /// centred at x 10 and is 20 long. The collider named right sits at x 0 and the one named left
    /// at x width*2.
    /// </summary>
    private void SetBounds()
    {
        bound.bottom.offset = new Vector2(Map.width, 0);
        bound.bottom.size = new Vector2(Map.width * 2, 1);

        bound.top.offset = new Vector2(Map.width, Map.height * 2);
        bound.top.size = new Vector2(Map.width * 2, 1);

        bound.right.offset = new Vector2(0, Map.height);
        bound.right.size = new Vector2(1, Map.height * 2);

        bound.left.offset = new Vector2(Map.width * 2, Map.height);
        bound.left.size = new Vector2(1, Map.height * 2);
    }

    [System.Serializable]
    public class Bound
    {
        public CapsuleCollider2D bottom;
        public CapsuleCollider2D top;
        public CapsuleCollider2D right;
        public CapsuleCollider2D left;
    }
}
