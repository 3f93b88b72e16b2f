/*
 * Runs the scene "Main" as a console game. Build is registered as the builder for "Main", and the
 * load request is carried out at the end of the first Engine.Step. Each pass of the loop turns
 * waiting keys into Input values for the next frame, steps the engine once, and prints the HUD
 * line only when it differs from the last one printed. Objects made with prefab set stay out of
 * the scene, so only their clones are found and updated.
 */
using System;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Plays "Main" in a terminal, a 0.02 s frame at a time, until Ctrl+C.
SceneManager.builders["Main"] = MainScene.Build;
// The load only records the name. The scene is built at the end of the first Step, so its scripts
// first get Start on the second frame.
SceneManager.LoadScene("Main");
string shown = null;
while (true)
{
    // Every waiting key is read before the frame. A later key overwrites an earlier one on the
    // same axis, and Step clears the axes, so a key counts for one frame only.
    while (Console.KeyAvailable)
    {
        switch (Console.ReadKey(true).Key)
        {
            case ConsoleKey.UpArrow: case ConsoleKey.W: Input.SetAxis("Vertical", 1); break;
            case ConsoleKey.DownArrow: case ConsoleKey.S: Input.SetAxis("Vertical", -1); break;
            case ConsoleKey.RightArrow: case ConsoleKey.D: Input.SetAxis("Horizontal", 1); break;
            case ConsoleKey.LeftArrow: case ConsoleKey.A: Input.SetAxis("Horizontal", -1); break;
            case ConsoleKey.Spacebar: Input.PressKey(KeyCode.Space); break;
            case ConsoleKey.Enter: EventSystem.Submit(); break;
        }
    }
    Engine.Step();
    var hud = MainScene.Hud();
    if (hud != shown)
    {
        Console.WriteLine(shown = hud);
    }
    // 20 ms matches Time.deltaTime of 0.02 s, and the time Step takes comes on top.
    Thread.Sleep(20);
}

// Builds the scene "Main" that the scripts expect, as a scene file would.
public static class MainScene
{
    public static void Build()
    {
        // Ground is 1 high at y -0.5, so its top is at 0, and the 1-high player at y 0.5 rests
        // exactly on it.
        Box("Ground", "Ground", -0.5f, new Vector3(12, 1, 12));
        var player = Box("Player", "Player", 0.5f);
        player.AddComponent<PlayerMovement>().jumpForce = 300;
        player.AddComponent<Rigidbody>();
        var red = new Material { name = "Red" };
        var boss = Box("Boss", "Bull", 0.7f, prefab: true).AddComponent<Boss>();
        // Instantiate points this field of a clone at the clone's own agent, since the field
        // refers to a component of the original.
        boss.enemy = boss.gameObject.AddComponent<NavMeshAgent>();
        boss.redHead = red;
        boss.greenHead = new Material { name = "Green" };

        var manager = new GameObject("Game Manager").AddComponent<GameManager>();
        manager.player = player;
        manager.livesText = Text("Lives", null, true);
        manager.bossLivesText = Text("Boss Lives", null, false);
        manager.startGamePanel = new GameObject("Start Panel");
        manager.startGameBtn = Ui<Button>("Start Game", manager.startGamePanel, true);
        manager.endGamePanel = new GameObject("End Panel");
        // An inactive panel hides its children from every search, so the Restart button stays out
        // of the HUD until the panel is shown.
        manager.endGamePanel.SetActive(false);
        manager.victoryText = Text("You Win!", manager.endGamePanel, false);
        manager.gameOverText = Text("Game Over", manager.endGamePanel, false);
        manager.restartBtn = Ui<Button>("Restart", manager.endGamePanel, true);
        var spawner = manager.gameObject.AddComponent<SpawnManager>();
        spawner.enemies = new[] { Enemy("Enemy"), Enemy("Enemy2"), boss.gameObject };
        spawner.laser = new[] { Laser("RedLaser"), Laser("GreenLaser") };

        new GameObject("Indicator").AddComponent<Renderer>().material = red;
        new GameObject("Main Camera").AddComponent<Move>().transform.position = new Vector3(0, 10, -10);
    }

    public static string Hud()
    {
        var texts = Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.text);
        var buttons = Object.FindObjectsOfType<Button>().Select(b => "[" + b.gameObject.name + "]");
        var indicator = "Indicator: " + GameObject.Find("Indicator").GetComponent<Renderer>().material.name;
        // Active texts come first, then buttons as [name], then the indicator, e.g. "Lives: 3 |
        // [Start Game] | Indicator: Red".
        return string.Join(" | ", texts.Concat(buttons).Append(indicator));
    }

    private static GameObject Box(string name, string tag, float y, Vector3? size = null, bool prefab = false)
    {
        var box = new GameObject(name, prefab) { tag = tag };
        box.transform.position = new Vector3(0, y, 0);
        box.AddComponent<Collider>().size = size ?? new Vector3(1, 1, 1);
        return box;
    }

    private static GameObject Enemy(string tag)
    {
        var enemy = Box(tag, tag, 0.7f, prefab: true);
        enemy.AddComponent<EnemyMovement>();
        enemy.AddComponent<Rigidbody>();
        return enemy;
    }

    // Half the platform wide, low enough to jump over, beyond the far edge.
    private static GameObject Laser(string tag)
    {
        var laser = Box(tag, tag, 0.3f, new Vector3(6, 0.4f, 0.2f), true);
        // Assigning z in place works because Transform.position is a field here. The laser spans y
        // 0.1 to 0.5 and sits 2 past the ground's far edge at z 6.
        laser.transform.position.z = 8;
        laser.GetComponent<Collider>().isTrigger = true;
        laser.AddComponent<LaserMovement>().speed = 4;
        return laser;
    }

    private static T Ui<T>(string name, GameObject parent, bool active) where T : Component, new()
    {
        var ui = new GameObject(name);
        ui.transform.parent = parent?.transform;
        ui.SetActive(active);
        return ui.AddComponent<T>();
    }

    private static TextMeshProUGUI Text(string text, GameObject parent, bool active)
    {
        var ui = Ui<TextMeshProUGUI>(text, parent, active);
        ui.text = text;
        return ui;
    }
}
