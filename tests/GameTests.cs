/*
 * Drives the scene "Main" through the stub Engine the way a player would, then checks the HUD text
 * and the scripts' fields. Load requests the scene and steps two frames so the objects are built
 * and have run Start, and by default it clicks Start Game. Frames steps while pinning every chaser
 * at one height, which keeps them off the player or, below the ground, drops them out. Engine and
 * Input are static, so every test begins with Load to rebuild the scene, and tests that read
 * printed output redirect Console first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static MainScene;
using Object = UnityEngine.Object;

// Plays the scene "Main" as a player would: axes, keys, clicks and frames.
public class GameTests
{
    /// <summary>
    /// Registered in the static constructor so the builder exists before any test's first Load.
    /// </summary>
    static GameTests() => SceneManager.builders["Main"] = Build;

    private static PlayerMovement Player => Object.FindAnyObjectByType<PlayerMovement>();

    private static T[] All<T>() => Object.FindObjectsOfType<T>();

    private static GameManager Load(bool start = true)
    {
        SceneManager.LoadScene("Main");
        // The first Step builds the scene at its end, and the second runs Start and Update on the
        // new objects.
        Frames(2);
        if (start)
        {
            EventSystem.Submit();
            Frames(1);
        }
        return Object.FindAnyObjectByType<GameManager>();
    }

    // Steps frames with the chasers held still far above the platform, or below it to fall out.
    private static void Frames(int count, float height = 40)
    {
        for (int i = 0; i < count; i++)
        {
            foreach (var chaser in All<EnemyMovement>().Concat<Component>(All<Boss>()))
            {
                chaser.transform.position = new Vector3(0, height, 0);
                // Velocity is zeroed so gravity never builds up while a chaser is held, and ?.
                // skips the boss, which has no Rigidbody.
                chaser.GetComponent<Rigidbody>()?.velocity = new Vector3();
            }
            Engine.Step();
        }
    }

    // The next wave comes the frame after the last one falls.
    private static void ClearWaves(int count) => Frames(2 * count, -5);

    private static LaserMovement WaitForLaser(string tag)
    {
        Frames(1);
        // Steps one frame at a time until an active laser with this tag has been spawned.
        return All<LaserMovement>().FirstOrDefault(l => l.CompareTag(tag)) ?? WaitForLaser(tag);
    }

    // The mover leaves all contact for a frame, then stands on the target.
    private static void Touch(Component mover, Component target)
    {
        mover.transform.position = new Vector3(0, 20, 0);
        // Engine sends an enter message only for pairs that were not touching in the previous
        // frame, so without this step a pair already in contact would get nothing.
        Engine.Step();
        mover.transform.position = target.transform.position;
        Engine.Step();
    }

    [Fact]
    public void StartGameHidesThePanelAndBringsTheFirstWave()
    {
        var game = Load(false);
        Assert.Empty(All<EnemyMovement>());
        EventSystem.Submit();
        Engine.Step();
        Assert.True(game.isGameAlive);
        Assert.Equal("Lives: 3 | Indicator: Red", Hud());
        Assert.Single(All<EnemyMovement>());
    }

    [Fact]
    public void PlayerMovesAndJumpsFromTheGroundOnceAllowed()
    {
        Load();
        var body = Player.GetComponent<Rigidbody>();
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", -1);
        Input.PressKey(KeyCode.Space);
        Frames(2);
        // Axes are cleared after the first Step, so 0.2 and -0.2 are one frame's movement.
        Assert.Equal(0.2f, body.transform.position.x, 3);
        Assert.Equal(-0.2f, body.transform.position.z, 3);
        Assert.Equal(0, body.velocity.y);
        ClearWaves(4);
        for (int jump = 0; jump < 2; jump++)
        {
            Input.PressKey(KeyCode.Space);
            Frames(10);
            float rising = body.velocity.y;
            Input.PressKey(KeyCode.Space);
            Frames(2);
            // The second press comes mid-air. Two frames of gravity lower velocity by about 0.39,
            // so a second jump would push it above rising.
            Assert.InRange(body.velocity.y, 1, rising);
            Frames(60);
        }
    }

    [Fact]
    public void HudFollowsThePlayerAndTheBoss()
    {
        var printed = new System.IO.StringWriter();
        Console.SetOut(printed);
        Load();
        ClearWaves(4);
        Touch(WaitForLaser("RedLaser"), Player);
        Assert.StartsWith("Lives: 2 | Indicator", Hud());
        ClearWaves(3);
        Frames(1);
        Assert.StartsWith("Lives: 2 | Boss Lives: 2 |", Hud());
        Touch(WaitForLaser("RedLaser"), All<Boss>()[0]);
        Assert.Contains("Boss Lives: 3", Hud());
        // Send prints the type and message of any exception a script throws, and Console is
        // redirected here, so this shows that no script call failed.
        Assert.DoesNotContain("Exception", printed.ToString());
    }

    [Fact]
    public void EnemiesChaseFallAndTakeHits()
    {
        Load();
        var enemy = All<EnemyMovement>()[0];
        enemy.transform.position = new Vector3(4, 0.5f, 0);
        Engine.Step();
        // At x 4 the enemy is right of the player at x 0, so moving toward the player gives a
        // negative x velocity.
        Assert.True(enemy.GetComponent<Rigidbody>().velocity.x < 0);
        ClearWaves(5);
        var enemy2 = Assert.Single(All<EnemyMovement>());
        var laser = WaitForLaser("RedLaser");
        Touch(laser, enemy2);
        Assert.Equal(1, enemy2.lives);
        for (int lives = 2; lives >= 0; lives--)
        {
            Touch(enemy2, Player);
            Assert.Equal(lives, Player.lives);
        }
        Touch(enemy2, Player);
        Assert.Null(Player);
        Touch(laser, enemy2);
        Assert.Empty(All<EnemyMovement>());
    }

    [Fact]
    public void WavesGrowThenTurnToEnemy2AndTheBoss()
    {
        Load();
        // Select is lazy: the waves are read and cleared one by one only when ToList runs on the
        // next line.
        var waves = Enumerable.Range(0, 7).Select(wave =>
        {
            var enemies = All<EnemyMovement>();
            ClearWaves(1);
            return enemies.Length + enemies[0].gameObject.tag;
        });
        Assert.Equal(new[] { "1Enemy", "2Enemy", "3Enemy", "4Enemy", "5Enemy", "1Enemy2", "2Enemy2" }, waves.ToList());
        Assert.Single(All<Boss>());
    }

    [Fact]
    public void LasersSweepOnTheirClockAndHitWhatTheyTouch()
    {
        Load();
        ClearWaves(4);
        Frames(99);
        Assert.Empty(All<LaserMovement>());
        Frames(1);
        var laser = Assert.Single(All<LaserMovement>());
        Assert.True(laser.CompareTag("RedLaser") && Math.Abs(laser.transform.position.x) == 5);
        var enemy = All<EnemyMovement>()[0];
        Touch(enemy, laser);
        Assert.DoesNotContain(enemy, All<EnemyMovement>());
        laser.transform.position.z = -14.95f;
        Frames(1);
        Assert.Empty(All<LaserMovement>());
        ClearWaves(2);
        Frames(149);
        var before = All<LaserMovement>();
        Frames(1);
        Assert.Single(All<LaserMovement>().Except(before));
    }

    [Fact]
    public void BossChasesAndLosesLivesOnlyToTheOtherColour()
    {
        Load();
        ClearWaves(7);
        var boss = All<Boss>()[0];
        Frames(2);
        // Frames puts the boss at 40, then the agent moves it 3.5 × 0.02 = 0.07 toward its
        // destination during the step.
        Assert.Equal(40 - 3.5f * 0.02f, boss.transform.position.y, 3);
        foreach (var (tag, lives) in new[] { ("GreenLaser", 1), ("GreenLaser", 2), ("RedLaser", 1) })
        {
            Touch(WaitForLaser(tag), boss);
            Assert.Equal(lives, boss.lives);
            // The HUD ends with the indicator's material name, so GreenLaser must leave Green and
            // RedLaser Red.
            Assert.EndsWith(tag.Replace("Laser", ""), Hud());
        }
        Touch(WaitForLaser("GreenLaser"), boss);
        Assert.Empty(All<Boss>());
        Assert.Contains("You Win! | [Restart]", Hud());
        Frames(300);
        Assert.Empty(All<LaserMovement>());
    }

    [Fact]
    public void FallingOrTouchingTheBossEndsTheGame()
    {
        var game = Load();
        Player.transform.position = new Vector3(0, -5, 0);
        ClearWaves(1);
        Assert.False(game.isGameAlive);
        Assert.Empty(All<EnemyMovement>());
        Assert.Equal("Lives: 3 | Game Over | [Restart] | Indicator: Red", Hud());
        Load();
        ClearWaves(7);
        Touch(Player, All<Boss>()[0]);
        Assert.Contains("Game Over | [Restart]", Hud());
    }

    [Fact]
    public void RestartBuildsMainAnew()
    {
        Load();
        Player.transform.position = new Vector3(0, -5, 0);
        Frames(1);
        EventSystem.Submit();
        // Submit clicks the first active button, here Restart, and two frames reload the scene and
        // run Start on it.
        Frames(2);
        Assert.Equal("Lives: 3 | [Start Game] | Indicator: Red", Hud());
        Assert.Empty(All<EnemyMovement>());
    }

    [Fact]
    public void CameraThanksThenDriftsAlongZ()
    {
        var printed = new System.IO.StringWriter();
        Console.SetOut(printed);
        Load(false);
        Assert.StartsWith("Thanks for buying this", printed.ToString());
        // -9.95 is 0.05 forward of the -10 that Build gives the camera.
        Assert.Equal(-9.95f, GameObject.Find("Main Camera").transform.position.z, 3);
    }
}
