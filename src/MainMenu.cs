/*
 * Runs the main menu. Every saved creature is spawned as a wandering figure; clicking one loads
 * that save into the creature editor, while clicking the egg starts a new game. Windows are
 * swapped through WindowShow, which keeps a back stack in activity that Return walks. block, set
 * by each WindowShow and cleared by Return, suspends Update's input handling. Options live in
 * PlayerPrefs as one digit character per option index.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    private const int control = 0;

    [Header("State")]
    public List<GameObject> activity;

    [Header("Color")]
    public Color colorSelect;

    [Header("Requirement")]
    public Transform canvas;
    public Animation controllerAnimation;
    public GameObject creatureCollider, emptyCreature;
    public Animation eggAnimation;
    public GameObject plug;
    public Scrollbar scrollbar;
    public Transform creditText;

    [Header("Window")]
    public GameObject windowGame;
    public GameObject windowMain, windowLoading;

    private bool block;
    private Transform choosen;
    private GameObject windowOld;
    private SceneName sceneName;

    private void Start()
    {
        Application.targetFrameRate = Engine.fixedFrameRate;
        windowOld = windowMain;
        Info.emptyTransform = new GameObject("Empty").transform;
        Info.path = Application.persistentDataPath + "/";
        // The default string has a single character, enough for option index 0 only.
        if (!PlayerPrefs.HasKey("Options"))
            PlayerPrefs.SetString("Options", "0");
        ControlUpdate(OptionGet(control), -1);
        LoadCreatures();
        if (!Library.plug)
            Instantiate(plug);
        Library.music.Play(SceneName.Menu);
        // If Progress.id is 0 after the load loop, the menu goes straight into a new game.
        if (Progress.id == 0)
            StartNewGame();
    }

    private void Update()
    {
        if (block)
            return;
        if (Input.GetMouseButtonDown(0))
            Catch();
        else if (Input.GetMouseButtonUp(0))
        {
            Transform current = choosen;
            // A click counts only when press and release hit the same object. The name Jajo marks
            // the egg; any other hit is a creature collider named with its save id.
            if (Catch() && choosen == current)
                if (choosen.name == "Jajo")
                    StartNewGame();
                else
                    LoadGame();
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (activity.Count == 0)
                Quit();
            else
                Return();
        }
    }

    private void LoadCreature()
    {
        Progress.Load();
        Vector2 spawnPosition;
        // Random points in x from -10 to 8 and y from -3 to 8 are drawn until one has no 2D
        // collider on it.
        do
        {
            spawnPosition = new Vector2(UnityEngine.Random.Range(-10f, 8f), UnityEngine.Random.Range(-3f, 8f));
        } while (Physics2D.OverlapPoint(spawnPosition));
        Creature creature = Instantiate(emptyCreature).GetComponent<Creature>();
        CreatureLoader.Fill(creature,false);
        Enemy enemy = creature as Enemy;
        var texture = new Texture2D(512, Info.textureHeight);
        texture.LoadImage(File.ReadAllBytes(Progress.TexturePath()));
        texture.Apply();
        var renderers = creature.GetComponentsInChildren<Renderer>();
        // One material copy carrying the saved texture is shared by every renderer whose instanced
        // material came from Cialo; Unity adds the suffix (Instance) to runtime material copies.
        Material material = new Material(renderers[0].material);
        material.mainTexture = texture;
        foreach (var renderer in renderers)
        {
            if (renderer.material.name == "Cialo (Instance)")
                renderer.material = material;
        }
        GameObject colider=Instantiate(creatureCollider, creature.model);
        // The collider is named with the save id, which LoadGame parses back after a click.
        colider.name = Progress.id.ToString();
        creature.root.localScale *= 0.75f;
        creature.speed = 2;
        enemy.Begin(spawnPosition);
    }

    private void LoadCreatures()
    {
        // id starts at -1, and the loop then calls LoadCreature for as long as
        // Progress.HasNextSave reports another save.
        Progress.id = -1;
        while (Progress.HasNextSave())
            LoadCreature();
    }

    private void StartNewGame()
    {
        block = true;
        Progress.Load();
        Progress.points = 5;
        Progress.SaveColors(new Color32[] { Color.white, Color.black });
        controllerAnimation.Play();
        eggAnimation.Play("birth");
        sceneName = SceneName.BodyShapeEditor;
        // The scene load waits two seconds so the birth animation can play, while block keeps
        // clicks out.
        Invoke(nameof(Play), 2);
    }

    private void LoadGame()
    {
        Progress.id = int.Parse(choosen.name);
        Progress.Load();
        sceneName = SceneName.CreatureEditor;
        WindowLoading();
        Play();
    }

    private void Play() => Scene.Load(sceneName);

    public void Control(int id)
    {
        ControlUpdate(id, OptionGet(control));
        OptionChange(control, id);
        Return();
    }

    private void ControlUpdate(int value, int old)
    {
        Info.controlType = value;
    }

    public int OptionChange(byte id)
    {
        string options = PlayerPrefs.GetString("Options");
        // Toggles the digit between 0 and 1 and returns the new value as an int.
        char changed = options[id] == '0' ? '1' : '0';
        return OptionChange(id, changed);
    }

    public int OptionChange(byte id, char @char)
    {
        string options = PlayerPrefs.GetString("Options");
        options = options.ReplaceAt(id, @char);
        PlayerPrefs.SetString("Options", options);
        return @char - '0';
    }

    public int OptionChange(byte id, int valueNew)
    {
        // Works for single digits only: 3 becomes '3' and reads back as 3.
        char @char = (char)(valueNew + '0');
        return OptionChange(id, @char);
    }

    public int OptionGet(byte id) => PlayerPrefs.GetString("Options")[id] - '0';

    public void WindowLoading() => WindowShow(windowLoading);

    public void WindowShow(GameObject window)
    {
        window.SetActive(true);
        if (windowOld)
        {
            windowOld.SetActive(false);
            // When the new window is already in the stack, as on a step back, the current window
            // is not pushed, so Return can pop it without the stack growing.
            if (!activity.Contains(window))
                activity.Add(windowOld);
        }
        windowOld = window;
        block = true;
    }

    private void WindowShow(int id) => WindowShow(canvas.GetChild(id).gameObject);

    private void WindowShow(string name) => WindowShow(canvas.Find(name).gameObject);

    public void WindowThanks()
    {
        // Return runs first, so Thanks stacks on the window that was under the current one, and
        // backing out of Thanks skips the current window.
        Return();
        WindowShow("Thanks");
    }

    public void Return()
    {
        int count = activity.Count;
        if (count == 0)
            return;
        GameObject window = activity[count - 1];
        WindowShow(window);
        activity.Remove(window);
        block = false;
    }

    private bool Catch()
    {
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
        {
            choosen = hit.transform;
            return true;
        }
        choosen = null;
        return false;
    }

    public void Quit() => Application.Quit();
    /// <summary>
    /// A scrollbar value from 0 to 1 moves the credits from y 450 to y 1650.
    /// </summary>
    public void MoveText() => creditText.localPosition= new Vector2(0, scrollbar.value*1200+450);
}
