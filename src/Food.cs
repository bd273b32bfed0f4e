/// <summary>
/// Serializable record whose single field flags food as poisonous.
/// </summary>
[System.Serializable]
public class Food
{
    public bool poison;
}
