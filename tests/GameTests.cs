/*
 * Plays the game through the engine stub and checks what the scripts do, frame by frame. xUnit
 * creates a new GameTests for each test, so the scene field runs Scene.Build, and with it
 * Engine.Reset, once per test. Frame runs one 0.1 s frame with the given held keys, and RunUntil
 * runs empty frames until a condition holds. The helpers read an enemy's killedBy string, whose
 * first and third characters are digits, to find the keys that kill it and the sprites it should
 * show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.GGJ16;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    /// <summary>
    /// Index i matches the arrow and colour sprite order in Scene.Build; for killedBy "2:1", Keys
    /// gives W and DownArrow.
    /// </summary>
    private static readonly KeyCode[] directions = { KeyCode.D, KeyCode.S, KeyCode.W, KeyCode.A };

    private static readonly KeyCode[] colours = { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.LeftArrow };

    private readonly Scene scene = Scene.Build();

    private List<Enemy> Enemies => scene.Enemies().ToList();

    private static void Frame(params KeyCode[] keys) {
        Engine.RunFrame(0.1f, keys);
    }

    private static void RunUntil(Func<bool> done) {
        // This runs at most 1000 frames, 100 s of game time; the final assert fails the test if
        // the condition never held.
        for (var i = 0; i < 1000 && !done(); ++i) {
            Frame();
        }
        Assert.True(done());
    }

    private static int Arrow(Enemy enemy) {
        // Subtracting '0' turns a digit character into its index, so '3' gives 3.
        return enemy.killedBy[0] - '0';
    }

    private static int Colour(Enemy enemy) {
        return enemy.killedBy[2] - '0';
    }

    private static KeyCode[] Keys(Enemy enemy) {
        return new[] { directions[Arrow(enemy)], colours[Colour(enemy)] };
    }

    private static string Shown(GameObject child) {
        // Gives null when there is no sprite, where Scene's Name gives a dash.
        return child.GetComponent<SpriteRenderer>().sprite?.name;
    }

    private static SpellIndicator IndicatorOf(Enemy enemy) {
        return enemy.transform.GetChild(0).GetComponent<SpellIndicator>();
    }

    private static float Alpha(Enemy enemy) {
        return enemy.GetComponent<SpriteRenderer>().material.color.a;
    }

    [Fact]
    public void EnemiesSpawnInALaneAfterTheDelayShowingTheirSpell() {
        for (var i = 0; i < 29; ++i) {
            Frame();
        }
        Assert.Empty(Enemies);
        RunUntil(() => Enemies.Count == 2);
        // A copy made during a frame is not in that frame's behaviour list, so one more frame lets
        // it Start and set its indicator.
        Frame();
        foreach (var enemy in Enemies) {
            Assert.Contains(enemy.transform.position.x, new[] { -2f, -1f, 0f, 1f, 2f });
            Assert.Equal(scene.indicator.arrows[Arrow(enemy)].name, Shown(IndicatorOf(enemy).arrowChild));
            Assert.Equal(scene.indicator.colours[Colour(enemy)].name, Shown(IndicatorOf(enemy).colourChild));
        }
    }

    [Fact]
    public void EnemiesWalkTowardsThePlayerAndAnimate() {
        RunUntil(() => Enemies.Count == 1);
        var enemy = Enemies[0];
        Frame();
        var z = enemy.transform.position.z;
        var sprites = new HashSet<string>();
        for (var i = 0; i < 10; ++i) {
            Frame();
            sprites.Add(enemy.GetComponent<SpriteRenderer>().sprite.name);
        }
        // Ten frames of 0.1 s moving 5 units expect a speed of 5 per second; the indicator child
        // moves along with the enemy, 0.2 nearer.
        Assert.Equal(z - 5f, enemy.transform.position.z, 3);
        Assert.Equal(z - 5.2f, enemy.transform.GetChild(0).position.z, 3);
        Assert.Equal(new[] { "walk1", "walk2" }, sprites.OrderBy(s => s));
    }

    [Fact]
    public void HoldingAnEnemysSpellKillsIt() {
        RunUntil(() => Enemies.Count == 2);
        var target = Enemies[0];
        var other = Enemies[1];
        // Gives the other enemy a spell different from the target's, so only the target can die.
        other.killedBy = target.killedBy == "0:0" ? "1:1" : "0:0";

        // The arrow alone shows on the player's indicator but does not kill: the target keeps its
        // child.
        Frame(Keys(target)[0]);
        Assert.Equal(scene.indicator.arrows[Arrow(target)].name, Shown(scene.indicator.arrowChild));
        Assert.Null(Shown(scene.indicator.colourChild));
        Assert.Equal(1, target.transform.childCount);

        Frame(Keys(target));
        Assert.Equal(scene.indicator.colours[Colour(target)].name, Shown(scene.indicator.colourChild));
        Assert.Equal("splat", target.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(0, target.transform.childCount);
        Frame();
        Assert.InRange(Alpha(target), 0.5f, 0.95f);
        RunUntil(() => !Enemies.Contains(target));
        // The removed enemy is still referenced, so its faded alpha of 0 can still be read.
        Assert.Equal(0f, Alpha(target));
        Assert.Equal(1, other.transform.childCount);
        Assert.Equal(1f, Alpha(other));
    }

    [Fact]
    public void AnEnemyPastTheLineCostsHealthFadesRedAndTheFireFollows() {
        Frame();
        Assert.Equal("bigFire", scene.fire.fireType);
        // One hit of 5 takes 55 to 50, which crosses into the 1 to 50 band of bigFireWithSmoke.
        scene.spawner.health = 55;
        RunUntil(() => scene.spawner.health < 55);
        Assert.Equal(50, scene.spawner.health);
        Assert.Equal("bigFireWithSmoke", scene.fire.fireType);

        var enemy = Enemies[0];
        var colour = enemy.GetComponent<SpriteRenderer>().material.color;
        Assert.InRange(colour.a, 0.8f, 0.95f);
        // Green equals alpha, so the tint turns toward red as the enemy fades.
        Assert.Equal(colour.a, colour.g);
        Assert.Equal(0, enemy.transform.childCount);
        // The enemy is still there after six more frames and gone after the seventh.
        for (var i = 0; i < 6; ++i) {
            Frame();
        }
        Assert.Contains(enemy, Enemies);
        Frame();
        Assert.DoesNotContain(enemy, Enemies);
        Assert.Equal(0f, Alpha(enemy));
    }

    [Fact]
    public void AtZeroHealthTheGameStopsUntilSpace() {
        scene.spawner.health = 5;
        RunUntil(() => Enemies.Count == 2);
        RunUntil(() => scene.spawner.health <= 0);
        Assert.Equal("smoke", scene.fire.fireType);
        Frame();
        Assert.All(Enemies, enemy => Assert.True(Alpha(enemy) < 1f));
        for (var i = 0; i < 100; ++i) {
            Frame();
        }
        Assert.Empty(Enemies);

        // While the game is stopped, spell keys show nothing on the indicator.
        Frame(KeyCode.D, KeyCode.RightArrow);
        Assert.Null(Shown(scene.indicator.arrowChild));
        Frame(KeyCode.Space);
        Assert.Equal(100, scene.spawner.health);
        Assert.Equal("bigFire", scene.fire.fireType);
        RunUntil(() => Enemies.Count == 1);
    }

    [Fact]
    public void EscapeAsksToQuit() {
        Frame();
        Assert.False(Engine.quitAsked);
        Frame(KeyCode.Escape);
        Assert.True(Engine.quitAsked);
    }

    [Fact]
    public void ReduceFireLowersTheFireNeverBelowZero() {
        Frame();
        // From 100, taking 60 leaves 40; taking 50 from 40 would give -10, which is held at 0.
        Assert.Equal(40, scene.fire.reduceFire(60));
        Assert.Equal("bigFireWithSmoke", scene.fire.fireType);
        Assert.Equal(0, scene.fire.reduceFire(50));
        Assert.Equal("smoke", scene.fire.fireType);
    }

    [Fact]
    public void TwoJoysticksTakeOverFromTheKeyboardOncePressed() {
        RunUntil(() => Enemies.Count == 1);
        var first = Enemies[0];
        Frame(Keys(first));
        Assert.Equal(0, first.transform.childCount);

        // Each joystick button is pressed in its own frame; afterwards the second enemy ignores
        // the keyboard and dies to joystick 1's button for its arrow together with joystick 2's
        // for its colour.
        Frame(KeyCode.Joystick2Button1);
        Frame(KeyCode.Joystick1Button0);
        RunUntil(() => Enemies.Any(enemy => enemy != first));
        var second = Enemies.Last();
        Frame();
        Frame(Keys(second));
        Assert.Equal(1, second.transform.childCount);
        Frame((KeyCode)Enum.Parse(typeof(KeyCode), "Joystick1Button" + Arrow(second)), (KeyCode)Enum.Parse(typeof(KeyCode), "Joystick2Button" + Colour(second)));
        Assert.Equal("splat", second.GetComponent<SpriteRenderer>().sprite.name);
    }

    // The rules the jobs rest on.

    [Fact]
    public void FireBandsChangeAtTheirEdges() {
        Frame();
        // At the edges, 51 is still bigFire, 50 and 1 are bigFireWithSmoke, and only 0 is smoke.
        var bands = new[] { (100, "bigFire"), (51, "bigFire"), (50, "bigFireWithSmoke"), (1, "bigFireWithSmoke"), (0, "smoke") };
        foreach (var (percent, type) in bands) {
            scene.fire.setFire(percent);
            Assert.Equal(type, scene.fire.fireType);
        }
    }

    [Fact]
    public void AnIndexOutOfRangeShowsABlankSprite() {
        RunUntil(() => Enemies.Count == 1);
        var indicator = IndicatorOf(Enemies[0]);
        // Arrow 4 is one past the four arrows and shows no sprite; colour 3, the last index, shows
        // yellow.
        indicator.arrow = 4;
        indicator.colour = 3;
        Frame();
        Assert.Null(Shown(indicator.arrowChild));
        Assert.Equal("yellow", Shown(indicator.colourChild));
    }

    [Fact]
    public void TheNearestOfTwoMatchingEnemiesIsKilled() {
        RunUntil(() => Enemies.Count == 2);
        var far = Enemies[0];
        var near = Enemies[1];
        far.killedBy = near.killedBy;
        // Near gets y 0 and sits one unit nearer the player than far in z, while both now match
        // the same keys.
        near.transform.position = new Vector3(near.transform.position.x, 0f, far.transform.position.z - 1f);
        Frame(Keys(near));
        Assert.Equal("splat", near.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, far.transform.childCount);
    }
}
