/// <summary>
/// Map cell kinds, stored as a byte and starting at 1.
/// </summary>
public enum GridType : byte { Soil = 1, Terrain = 2 }
