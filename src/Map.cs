/*
 * Static occupancy grid of cells spaced two world units apart: 0 means empty or cleared, 1 a
 * plant, 2 terrain or a placed object. A cell is free for a GridType when its byte is below that
 * type's byte value. World points are halved to index cells, and cell indices are doubled to
 * return world points. width, height and grid must be set before any method runs.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    public static byte[,] grid;
    public static int height;
    public static int width;

    /// <summary>
    /// Searches diamond rings of Manhattan radius 0 to 24 around the start cell and returns the
    /// world point of the first free cell. If no cell is free, it returns the start cell's point
    /// anyway.
    /// </summary>
    public static Vector2Int FindNearlestEmptyPoint(Vector3 position, GridType gridType)
    {
        Vector2Int corePoint = (position / 2).ToVector2Int();
        byte value = (byte)gridType;
        if (!IsOutOfRange(corePoint.x, corePoint.y) && grid[corePoint.x, corePoint.y] < value)
        {
            return corePoint * 2;
        }

        int maximumLoop = 0;
        ushort radius = 0;
        while (maximumLoop++ < 25)
        {
            ushort diameter = 1;
            ushort start = 0;
            // Row y visits x = ±(radius - |y|); radius 2 visits (0,-2), (±1,-1), (±2,0), (±1,1)
            // and (0,2).
            for (int y = -radius; y <= radius; y++)
            {
                for (int x = -start; x <= start; x += diameter)
                {
                    Vector2Int loopPoint = corePoint;
                    loopPoint.x += x;
                    loopPoint.y += y;
                    if (!IsOutOfRange(loopPoint.x, loopPoint.y) && grid[loopPoint.x, loopPoint.y] < value)
                    {
                        return loopPoint * 2;
                    }
                }
                // Mathf.Sign is -1 above the middle row, which widens the rows, and 1 from the
                // middle row on, since Sign(0) is 1.
                start -= (ushort)Mathf.Sign(y);
                diameter = (ushort)(start * 2);
                if (diameter == 0)
                {
                    diameter = 1;
                }
            }
            radius += 1;
        }

        return corePoint*2;
    }

    public static void CreatePlant(Vector2Int point)
    {
        grid[point.x / 2, point.y / 2] = 1;
    }

    public static void DestroyPlant(Vector2Int point)
    {
        grid[point.x / 2, point.y / 2] = 0;
    }

    public static bool IsEmpty(Vector3 position, GridType gridType)
    {
        int x = Mathf.RoundToInt(position.x / 2);
        int y = Mathf.RoundToInt(position.y / 2);

        return !IsOutOfRange(x, y) && grid[x, y] < (byte)gridType;
    }

    private static bool IsOutOfRange(Vector2Int point)
    {
        if (point.x < 0 || point.x >= width || point.y < 0 || point.y >= height)
        {
            return true;
        }
        return false;
    }

    private static bool IsOutOfRange(int x, int y)
    {
        if (x < 0 || x >= width || y < 0 || y >= height)
        {
            return true;
        }
        return false;
    }

    public static void SetGrid()
    {
        Transform transform = new GameObject().transform;

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Only cells with a terrain collider at the cell's world point are marked; all
                // other cells keep their values.
                Collider2D collider = Physics2D.OverlapPoint(new Vector2(x, y)*2, Layer.terrain);
                if (collider)
                {
                    grid[x, y] = 2;
                }
            }
        }
    }
}
