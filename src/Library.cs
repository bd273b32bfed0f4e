/// <summary>
/// Static references to the main game objects, read by other scripts.
/// </summary>
public static class Library {
    //Main
    public static Controller controller;
    public static Music music;
    public static Player player;
    public static Plug plug;
    public static UI ui;
}
