/*
 * Holds a level's match state: it collects DNA toward a win, toggles the pause menu on Escape, and
 * shows the end panel while freezing time. Every scene change goes through OnSceneQuit, which
 * clears the pause and game-over flags and restores time. This is needed because Time.timeScale
 * keeps its value across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class Controller : MonoBehaviour
{
    [Header("State")]
    [Range(0, 1)]
    public float DNA;
    [Header("Requirement")]
    public GameObject enemySound;
    public GameObject menu, gameOver;
    private bool gameComplited;

    private void Update()
    {
        // Escape is ignored once the end panel is up, so Pause cannot alter the frozen time scale
        // of a finished game.
        if (Input.GetKeyDown(KeyCode.Escape) && !Info.gameOver)
            Pause();
    }

    public void PlayEnemySound(Vector3 position)
    {
        Object.Destroy(Instantiate(enemySound, position, Quaternion.identity), 0.384f);
    }

    public void SetDNA(float value)
    {
        // DNA accumulates, and Win runs once, on the call that brings the total to 1.
        float before = DNA;
        DNA += value;
        if (before < 1 && DNA >= 1)
            Win();
    }

    public void Defeat()
    {
        GameOver("Game Over");
    }

    private void GameOver(string communique)
    {
        gameOver.SetActive(true);
        gameOver.GetComponentInChildren<Text>().text = communique;
        Info.gameOver = true;
        Time.timeScale = 0;
    }

    public void Win()
    {
        // mission counts from 0, so the last level is amountOfLevels - 1; reaching it sets
        // gameComplited, which sends Restart to the menu.
        if (Progress.mission + 1 < Engine.amountOfLevels)
        {
            Progress.NextMission(1);
            GameOver("Stage Completed");
        }
        else
        {
            gameComplited = true;
            GameOver("Last Level Reached");
        }
    }

    public void LoadEditorScene()
    {
        OnSceneQuit();
        Scene.Load(SceneName.CreatureEditor);
    }

    private void OnSceneQuit()
    {
        Info.gameOver = Info.pause = false;
        Time.timeScale = 1;
    }

    public void Pause()
    {
        // The time scale is set from the flag before the flag flips, so the value comes from the
        // state being left.
        Time.timeScale = Info.pause.ToInt();
        Info.pause = !Info.pause;
        menu.SetActive(Info.pause);
    }

    public void Restart()
    {
        OnSceneQuit();
        Scene.Load(gameComplited ? SceneName.Menu : SceneName.Game);
    }

    public void Quit()
    {
        OnSceneQuit();
        Scene.Load(SceneName.Menu);
    }
}
