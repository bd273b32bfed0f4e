using UnityEngine;

/// <summary>
/// Warstwy dostępne w projekcie.
/// </summary>
public static class Layer {
    /// <summary>
    /// These are masks. Terrain combines layers 15, 4 and 0, and water is layer 4, the same as
    /// GameObject.water.
    /// </summary>
    public const int
        @default = 1,

        terrain = 1 << 15 | 1 << 4 | 1 << 0,
        ground = 1 << 15 | 1 << 0,
        water = 1 << 4,
        plant = 1 << 8,
        meat = 1 << 10;

    /// <summary>
    /// Warstwy przypisane do GameObject i możliwe do nadania w Unity.
    /// </summary>
    #region GameObject
    public static class GameObject {
        /// <summary>
        /// Plain layer indices, not masks; 1 &lt;&lt; index gives the mask.
        /// </summary>
        public const int
            water = 4,//Woda
            plant = 8,//Roślina
            plantMouth = 9,//Usta rośliny
            meat = 10,//Mięso
            meatMouth = 11,//Usta mięsa
            duck = 14;//Kaczka
    }
    #endregion
}
