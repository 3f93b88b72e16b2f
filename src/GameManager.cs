/*
 * Holds the game's UI and the isGameAlive flag that SpawnManager polls to decide whether to spawn.
 * The start button begins play, and Boss and PlayerMovement call victoryGame and gameOver, which
 * show the end panel and clear the flag; the restart button then reloads the scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public TextMeshProUGUI livesText;
    public TextMeshProUGUI bossLivesText;
    public TextMeshProUGUI victoryText;
    public TextMeshProUGUI gameOverText;
    public GameObject startGamePanel;
    public GameObject endGamePanel;
    private SpawnManager spawnManager;
    public GameObject player;
    public Button startGameBtn;
    public Button restartBtn;
    public bool isGameAlive = false;
    private int lives;
    public int bossLives;

    void Start()
    {
        startGameBtn.onClick.AddListener(startGame);
    }

    void Update()
    {
        // The null-conditional with ?? keeps the last known value once the player or boss object
        // is gone, so the text shows the final count instead of failing.
        lives = FindAnyObjectByType<PlayerMovement>()?.lives ?? lives;
        livesText.text = "Lives: " + lives;
        bossLives = FindAnyObjectByType<Boss>()?.lives ?? bossLives;
        bossLivesText.text = "Boss Lives: " + bossLives;
        spawnManager = GetComponent<SpawnManager>();
    }

    public void bossIncoming()
    {
        bossLivesText.gameObject.SetActive(true);
    }

    public void victoryGame()
    {
        endGamePanel.gameObject.SetActive(true);
        victoryText.gameObject.SetActive(true);
        restartBtn.gameObject.SetActive(true);
        isGameAlive = false;
        restartBtn.onClick.AddListener(restartGame);
    }

    public void gameOver()
    {
        endGamePanel.gameObject.SetActive(true);
        gameOverText.gameObject.SetActive(true);
        isGameAlive = false;
        restartBtn.onClick.AddListener(restartGame);
    }

    // Starts the game and sets the game panel inactive
    public void startGame()
    {
        isGameAlive = true;
        startGamePanel.SetActive(false);
    }

    public void restartGame()
    {
        // Reloading the active scene recreates its objects, so counters and flags go back to their
        // scene values.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
