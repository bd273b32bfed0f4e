/// <summary>
/// Receives word that one of its fruits was eaten.
/// </summary>
public interface IFruitController {
    void EatFruit();
}
