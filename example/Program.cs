// The host's part, in place of a scene and the engine's player: it builds the scene in code and
// runs one frame of 0.1 s for each line of standard input, which names the keys held in that frame.
// After each frame it prints one line, the stand-in of the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.GGJ16;
using UnityEngine;

/// <summary>
/// Builds the game's objects in code, then feeds the engine frames from standard input. Build wires
/// the spawner, enemy template, spell indicator and fire together through inspector-style fields
/// before any frame runs, because the scripts only start inside Engine.RunFrame. Scene keeps the
/// spawner, indicator and fire components so that Screen can read health, fire type and the shown
/// sprites after each frame. Enemies finds the live enemies as the children of the spawner's
/// transform. Main parses each input line into key codes, runs the frame, then prints Screen.
/// </summary>
public class Scene {
    public SpawnManager spawner;

    public SpellIndicator indicator;

    public FireStarter fire;

    // The game's objects with their inspector values; blank named sprites stand for the art.
    public static Scene Build() {
        // Engine.Reset empties the static scene list, the held keys and the quit flag; without it,
        // objects from an earlier Build, as in the previous test, would still run in every frame.
        Engine.Reset();
        var scene = new Scene();
        var spawnerObject = new GameObject("spawner");
        spawnerObject.transform.position = new Vector3(0f, 0f, 10f);

        // The template is built inactive, so its own Enemy and SimpleAnim never run; only copies
        // made from it, which Instantiate switches on, walk and animate.
        var enemy = Template("enemy");
        enemy.AddComponent<SpriteRenderer>();
        var anim = enemy.AddComponent<SimpleAnim>();
        anim.frames = Blanks("walk1", "walk2");
        anim.deathSprite = Blank("splat");
        anim.delay = 0.25f;
        var enemyScript = enemy.AddComponent<Enemy>();
        // Two AudioSources sit on one object, and GetComponent would find only the first, so each
        // is handed to its field directly.
        enemyScript.idleAudio = Audio(enemy);
        enemyScript.deathAudio = Audio(enemy);

        var indicatorObject = new GameObject("indicator");
        indicatorObject.transform.position = new Vector3(0f, 0f, -8f);
        scene.indicator = indicatorObject.AddComponent<SpellIndicator>();
        // Index order matters because an index picks the sprite: the tests map indices 0 to 3 to
        // D, S, W, A and to RightArrow, DownArrow, UpArrow, LeftArrow.
        scene.indicator.arrows = Blanks("right", "down", "up", "left");
        scene.indicator.colours = Blanks("red", "green", "blue", "yellow");
        scene.indicator.arrowChild = Child(indicatorObject);
        scene.indicator.colourChild = Child(indicatorObject);

        var fireObject = new GameObject("fire");
        scene.fire = fireObject.AddComponent<FireStarter>();
        scene.fire.Smoke = Template("smoke");
        scene.fire.BigFire = Template("bigFire");
        scene.fire.BigFireWithSmoke = Template("bigFireWithSmoke");

        scene.spawner = spawnerObject.AddComponent<SpawnManager>();
        scene.spawner.spawnTemplates = new[] { enemy };
        scene.spawner.spellIndicator = indicatorObject;
        scene.spawner.fireStarter = fireObject;
        return scene;
    }

    private static GameObject Template(string name) {
        var template = new GameObject(name);
        template.SetActive(false);
        return template;
    }

    private static Sprite Blank(string name) {
        return new Sprite { name = name };
    }

    private static Sprite[] Blanks(params string[] names) {
        return names.Select(Blank).ToArray();
    }

    private static AudioSource Audio(GameObject owner) {
        var audio = owner.AddComponent<AudioSource>();
        audio.clip = new AudioClip();
        return audio;
    }

    private static GameObject Child(GameObject parent) {
        var child = new GameObject("sprite");
        child.AddComponent<SpriteRenderer>();
        // Parenting keeps the world position, so the child stays at the origin: under the
        // indicator at z -8 it holds a local offset of z 8.
        child.transform.parent = parent.transform;
        return child;
    }

    public IEnumerable<Enemy> Enemies() {
        for (var i = 0; i < spawner.transform.childCount; ++i) {
            yield return spawner.transform.GetChild(i).GetComponent<Enemy>();
        }
    }

    private static string Shown(SpellIndicator indicator) {
        return Name(indicator.arrowChild) + ":" + Name(indicator.colourChild);
    }

    private static string Name(GameObject child) {
        // A renderer with no sprite shows as a dash.
        return child.GetComponent<SpriteRenderer>().sprite?.name ?? "-";
    }

    public string Screen(int frame) {
        var line = "frame " + frame + " health " + spawner.health + " fire " + fire.fireType + " spell " + Shown(indicator);
        foreach (var enemy in Enemies()) {
            // An enemy's first child is read as its spell indicator; an enemy with no children
            // shows a dash.
            var shown = enemy.transform.childCount > 0 ? Shown(enemy.transform.GetChild(0).GetComponent<SpellIndicator>()) : "-";
            line += string.Format(" | enemy {0} x {1:0.0} z {2:0.0} {3} alpha {4:0.00}", shown, enemy.transform.position.x, enemy.transform.position.z, Name(enemy.gameObject), enemy.GetComponent<SpriteRenderer>().material.color.a);
        }
        return line;
    }

    public static void Main() {
        var scene = Build();
        var frame = 0;
        string input;
        while (!Engine.quitAsked && (input = Console.ReadLine()) != null) {
            var keys = new List<KeyCode>();
            foreach (var name in input.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
                // TryParse also takes numbers and is case sensitive: "3" gives A, "space" fails,
                // and "99" parses but is no defined key, so IsDefined drops it.
                if (Enum.TryParse(name, out KeyCode key) && Enum.IsDefined(key)) {
                    keys.Add(key);
                } else {
                    Console.Error.WriteLine(name + " is no key; skipped");
                }
            }
            Engine.RunFrame(0.1f, keys);
            // The counter is pre-incremented, so the first printed frame is 1.
            Console.WriteLine(scene.Screen(++frame));
        }
    }
}
