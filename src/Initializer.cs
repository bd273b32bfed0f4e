/*
 * Sets up a level scene in Awake. It publishes shared references, picks the land and the map for
 * the current mission, and tunes the spawner's enemy templates and their start sizes. It then
 * shifts canvas children to suit the screen aspect and plays the stage title.
 */
using UnityEngine;
using UnityEngine.UI;

public class Initializer : MonoBehaviour
{
    public Controller controller;
    public MapCreator mapCreator;

    public Player player;
    public UI ui;
    public GameObject[] meatEnemies;
    public GameObject[] plantEnemies;
    public TextAsset[] textMaps;
    public Animation stageInfoAnimation;
    public Text stageInfoText;
    public Transform canvas;

    private void Awake()
    {
        Library.controller = controller;
        Library.player = player;
        Library.ui = ui;
        Info.canvas = canvas;
        Info.emptyTransform = new GameObject("Empty").transform;
        player.Begin();
        ui.Begin();
        // The table has five entries, indexed by mission / Engine.mapPerLand, so missions must
        // stay below five lands' worth.
        MapCreator.landId = new[] { 2, 4, 0, 3, 1 }[Progress.mission / Engine.mapPerLand];
        mapCreator.Beginning(textMaps[Progress.mission].text);

        Info.enemyAbilityLevel = Progress.mission / Engine.mapPerLand;
        player.creatureController.meatEnemies = meatEnemies.SubArray(Progress.mission / 2, 4);
        // The four meat templates get start sizes -1, 0, 1 and 2.
        for (int i = 0; i < 4; i++)
            player.creatureController.meatEnemies[i].GetComponent<Creature>().startSize = i - 1;

        player.creatureController.plantEnemies = plantEnemies.SubArray(Progress.mission / 4, 2);
        // Missions 0–1 of each group of four give index 0, probability 0.75 and sizes 0 and 2;
        // missions 2–3 give index 1, probability 0.25 and sizes -1 and 1.
        int index = (Progress.mission % 4) / 2;
        CreatureController.probabilityOfWeakPlantEater = 0.75f - index * 0.5f;
        for (int i = 0; i < 2; i++)
            player.creatureController.plantEnemies[i].GetComponent<Creature>().startSize = i * 2 - index;

        SetCanvasResolution();

        stageInfoText.text = "Stage " + (Progress.mission + 1);
        stageInfoAnimation.Play();
        Destroy(stageInfoAnimation.gameObject, stageInfoAnimation.clip.length);
    }

    private static void SetCanvasResolution()
    {
        Transform canvasTransform = Info.canvas.transform;
        // Children move in proportion to their height: at aspect 2.0 the adjustment is about -75,
        // so a child at y = 540 drops to about 465.
        float adjustment = (1.777778f - Camera.main.aspect) * 338.9621f;
        if (adjustment != 1)
        {
            for (int i = 0; i < canvasTransform.childCount; i++)
            {
                Transform child = canvasTransform.GetChild(i);
                Vector3 position = child.localPosition;
                float factor = position.y / 540;
                position.y += adjustment * factor;
                child.localPosition = position;
            }
        }
    }
}
