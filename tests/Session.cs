using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start for each test: its own data folder, the engine and the project settings anew,
/// Random seeded, and the game's static state as a new run of the program has it.
/// </summary>
public abstract class Session : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("creature").FullName;

    protected Session()
    {
        Scenes.Setup(data);
        UnityEngine.Random.InitState(7);
        Info.path = data + "/";
        Info.pause = Info.gameOver = false;
        Info.controlType = 0;
        Scene.current = SceneName.Menu;
        Progress.id = 0;
        Progress.points = Progress.mission = Progress.foodType = 0;
        Progress.bodyShape = Enumerable.Repeat(1f, 9).ToArray();
        Progress.abilities = new Progress.Ability[0];
        Progress.passiveAbility = new Progress.Ability("", 0);
        Progress.improvementInfos = new Progress.ImprovementInfo[0];
    }

    public void Dispose()
    {
        try { Directory.Delete(data, true); }
        catch (IOException) { }
    }

    /// <summary>Loads the scene as the game does, and runs the frame that starts its scripts.</summary>
    protected static void Load(SceneName scene)
    {
        Scene.Load(scene);
        PlayerLoop.Step();
        PlayerLoop.Step();
    }

    /// <summary>
    /// Saves a creature in slot Progress.id as the editor's Finish does: a pair of "Normal" legs
    /// unless parts are given (name, x, y, copy, hand), the abilities and passive, and a texture.
    /// </summary>
    protected static void SaveCreature(int foodType = 0, Progress.Ability[] abilities = null, string passive = "",
        params Progress.ImprovementInfo[] parts)
    {
        Progress.SetFoodType(foodType);
        Progress.abilities = abilities ?? new Progress.Ability[0];
        Progress.passiveAbility = new Progress.Ability(passive, 0);
        Progress.SaveAbilities();
        Progress.improvementInfos = parts.Length > 0 ? parts : new[] { new Progress.ImprovementInfo("Normal", 1, -1, 0, 20, true, 10, false) };
        PlayerPrefs.SetInt(Progress.id + "i", Progress.improvementInfos.Length);
        for (int i = 0; i < Progress.improvementInfos.Length; i++) Progress.improvementInfos[i].Save(i);
        for (int i = 0; i < 9; i++) PlayerPrefs.SetFloat(Progress.id + "bs" + i, 1);
        Progress.SaveColors(new Color32[] { Color.white, Color.black });
        Progress.SetPoints(0);
        Progress.SaveMission();
        File.WriteAllBytes(Progress.TexturePath(), Prefabs.White().EncodeToPNG());
        Progress.Load();
    }

    protected static void NoErrors() => Assert.Empty(PlayerLoop.errors);
}
