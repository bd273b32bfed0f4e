/// <summary>
/// The four scenes, from the menu through the editors to the game.
/// </summary>
public enum SceneName { Menu, BodyShapeEditor, CreatureEditor, Game }
