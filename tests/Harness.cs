using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine, the example's scenes and its own PlayerPrefs file.</summary>
public abstract class Harness : IDisposable
{
    protected const float Dt = 1f / 60f;
    readonly string m_prefs = Path.GetTempFileName();

    protected Harness() {
        Engine.Reset();
        Scenes.Register();
        PlayerPrefs.path = m_prefs;
    }

    public void Dispose() {
        Engine.Reset();
        File.Delete(m_prefs);
    }

    protected static void Run(float seconds) {
        for (int i = 0; i < Mathf.RoundToInt(seconds / Dt); ++i) Engine.Step(Dt);
    }

    protected static void RunUntil(Func<bool> done, float limit = 10f) {
        for (float t = 0f; !done(); t += Dt) {
            Assert.True(t < limit, "timed out");
            Engine.Step(Dt);
        }
    }

    protected static bool Loaded(string scene) => SceneManager.loadedScenes.Contains(scene);

    /// <summary>Loads Core, as the program does, and runs until the front end has woken.</summary>
    protected static void Boot() {
        SceneManager.LoadScene("Core");
        RunUntil(() => FrontEnd.Instance != null);
    }

    protected static UIButtons Button(string name) => GameObject.Find(name).GetComponent<UIButtons>();

    /// <summary>From Core through the Start button; ends on the game's first frame, Random re-seeded.</summary>
    protected static void StartGame() {
        Boot();
        Button("StartButton").OnStartGameButton();
        RunUntil(() => GameManager.Instance != null);
        UnityEngine.Random.InitState(7);
    }

    protected static GameManager Game => GameManager.Instance;
    protected static Arena Arena => Game.m_Arena;
    protected static Snake Snake => All<Snake>()[0];
    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    protected static GameObject At(int x, int y) => Arena.GetCell(x, y).m_occupiedBy;

    /// <summary>The cells whose occupant matches, column by column.</summary>
    protected static List<(int x, int y)> Cells(Func<GameObject, bool> match) {
        List<(int, int)> found = new List<(int, int)>();
        for (int x = 0; x < Arena.Width; ++x) {
            for (int y = 0; y < Arena.Height; ++y) {
                if (At(x, y) != null && match(At(x, y))) found.Add((x, y));
            }
        }
        return found;
    }

    protected static (int x, int y) HeadCell => Cells(o => o.GetComponent<SnakeSegment>()?.m_isHead == true).Single();

    protected static int SnakeCells => Cells(o => o.GetComponent<SnakeSegment>() != null).Count;

    /// <summary>Runs until the head stands on another cell: one step of the snake.</summary>
    protected static void Step() {
        var head = HeadCell;
        RunUntil(() => HeadCell != head || !Snake.IsAlive, 1f);
    }

    /// <summary>A copy of a bullet template, fired as the game fires one.</summary>
    protected static Bullet Fire(Bullet template, Vector3 from, Vector3 dir) {
        Bullet b = Game.Spawn(template.gameObject).GetComponent<Bullet>();
        b.Init(from, dir);
        b.gameObject.SetActive(true);
        return b;
    }

    /// <summary>Where the bullet stopped: the position of the impact effect it left.</summary>
    protected static Vector3 Impact(Bullet b) {
        RunUntil(() => b == null, 3f);
        return All<DestroyAfterNSecs>().Last(d => d.name == "ImpactFX(Clone)").transform.position;
    }

    protected static Vector3 Centre(int x, int y) => new Vector3(x + 0.5f, 0f, y + 0.5f);
}
