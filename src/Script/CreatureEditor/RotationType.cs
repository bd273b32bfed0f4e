namespace Script.CreatureEditor
{
    /// <summary>
    /// How a dragged part is turned on the body. Auto is zero, the default of every entry that
    /// names none.
    /// </summary>
    public enum RotationType { Auto, Leg }
}
