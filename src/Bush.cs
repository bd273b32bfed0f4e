/// <summary>
/// A plant that starts growing again in place each time it is eaten.
/// </summary>
public class Bush : Plant {
    protected override void OnEnd() {
        StartCoroutine(Grow());
    }
}
