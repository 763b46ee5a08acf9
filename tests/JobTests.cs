/*
 * Drives the program's scenes frame by frame, from Core through FrontEnd into Game and back, with
 * one test per feature. Each test starts from the fresh engine and private PlayerPrefs file that
 * Harness sets up. Time advances only through Engine.Step, Run or RunUntil, so every assertion is
 * tied to a frame count at 60 frames a second. A scene load queued by a call applies at the start
 * of the next frame, so checks on a newly loaded scene come after at least one step. Grid
 * positions are read through Harness helpers that scan arena cells column by column.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One test a job, through the scenes as the program loads them.</summary>
public class JobTests : Harness
{
    [Fact]
    public void BootLoadsTheFrontEndWithTheSavedBestAndClearsTheFade() {
        PlayerPrefs.SetInt("hiScore", 1234);
        PlayerPrefs.SetInt("hiLength", 7);
        SceneManager.LoadScene("Core");
        // The queued Core load applies only at the start of the first step, and after the second
        // step FrontEnd is expected to be the only loaded scene.
        Engine.Step(Dt);
        Engine.Step(Dt);
        Assert.Equal(new[] { "FrontEnd" }, SceneManager.loadedScenes);
        // Matching the value between > and < keeps a longer number such as 12345 from passing.
        Assert.Contains(">1234<", FrontEnd.Instance.m_highScoreText.text);
        Assert.Contains(">7<", FrontEnd.Instance.m_highScoreText.text);
        UnityEngine.UI.Image quad = Core.Instance.m_screenFadeQuad;
        // Counting from the two frames above, the fade is still fully opaque after frame five and
        // first drops on frame six.
        Engine.Step(Dt);
        Engine.Step(Dt);
        Engine.Step(Dt);
        Assert.Equal(1f, quad.color.a);
        Engine.Step(Dt);
        Assert.True(quad.color.a < 1f);
        // 0.5 s is 30 frames, by which time the fade quad has switched itself off.
        Run(0.5f);
        Assert.False(quad.gameObject.activeSelf);
    }

    [Fact]
    public void CreditsShowTheNextMessageAfterTheDurationAndWrap() {
        Boot();
        CreditsAndInfo credits = All<CreditsAndInfo>().Single();
        Assert.Equal(credits.messages[0], credits.textMesh.text);
        // Run rounds to whole frames, so stopping 0.1 s short of the duration leaves the first
        // message up, and 0.2 s more (12 frames) crosses the switch.
        Run(credits.messageDuration - 0.1f);
        Assert.Equal(credits.messages[0], credits.textMesh.text);
        Run(0.2f);
        Assert.Equal(credits.messages[1], credits.textMesh.text);
        // With three messages, two more durations step from the second message to the third and
        // back to the first.
        Run(credits.messageDuration * (credits.messages.Length - 1));
        Assert.Equal(credits.messages[0], credits.textMesh.text);
    }

    [Fact]
    public void StartButtonPlaysItsSoundFadesOutThenLoadsTheGame() {
        Boot();
        Run(1f);
        Button("StartButton").OnStartGameButton();
        Assert.Contains(All<DestroyAfterNSecs>(), d => d.name == "BeginGame(Clone)");
        // 0.25 s is 15 frames: the fade is about half way and FrontEnd has not yet been replaced.
        Run(0.25f);
        Assert.True(Loaded("FrontEnd"));
        Assert.InRange(Core.Instance.m_screenFadeQuad.color.a, 0.3f, 0.7f);
        RunUntil(() => Loaded("Game"), 1f);
        Assert.Equal(1f, Core.Instance.m_screenFadeQuad.color.a);
        Assert.False(Loaded("FrontEnd"));
    }

    [Fact]
    public void GameStartsWithFourSegmentsHeadingRightGetReadyAndTheGameplayMix() {
        StartGame();
        // Cells lists by x then y, so the order runs tail to head along row 10.
        Assert.Equal(new[] { (12, 10), (13, 10), (14, 10), (15, 10) }, Cells(o => o.GetComponent<SnakeSegment>() != null));
        Assert.Equal((15, 10), HeadCell);
        Assert.Equal(SnakeDir.Right, Snake.Direction);
        // The popup and the mixer are checked one frame after StartGame returns.
        Engine.Step(Dt);
        Assert.Equal("GetReady", HUD.Instance.m_popupMessagePlayer.playing.name);
        Assert.Equal("Gameplay", AudioController.Instance.m_mixer.current.name);
        Run(2f);
        Assert.Null(HUD.Instance.m_popupMessagePlayer.playing);
    }

    [Fact]
    public void KeysTurnTheSnakeOneQueuedTurnAStepAndEachStepScoresFive() {
        StartGame();
        int score = Game.Score;
        // Each step onto a new cell adds 5 to the score.
        Step();
        Assert.Equal((16, 10), HeadCell);
        Assert.Equal(score + 5, Game.Score);
        // Z turns counterclockwise at once (Right to Up). X, pressed before the step, is held and
        // turns clockwise (Up to Right) only on the frame after the head moves.
        Input.PressKey(KeyCode.Z);
        Engine.Step(Dt);
        Input.PressKey(KeyCode.X);
        Engine.Step(Dt);
        Assert.Equal(SnakeDir.Up, Snake.Direction);
        Step();
        Assert.Equal((16, 11), HeadCell);
        Engine.Step(Dt);
        Assert.Equal(SnakeDir.Right, Snake.Direction);
        Step();
        // D turns clockwise (Right to Down) and A turns counterclockwise (Down to Right). The
        // head's trace is (16,10), (16,11), (17,11), (17,10), (18,10).
        Input.PressKey(KeyCode.D);
        Engine.Step(Dt);
        Assert.Equal(SnakeDir.Down, Snake.Direction);
        Step();
        Input.PressKey(KeyCode.A);
        Engine.Step(Dt);
        Assert.Equal(SnakeDir.Right, Snake.Direction);
        Step();
        Assert.Equal((18, 10), HeadCell);
        score = Game.Score;
        // The HUD shows the score a frame late, and the length stays 4 because nothing has been
        // eaten.
        Engine.Step(Dt);
        Assert.Equal(score.ToString(), HUD.Instance.m_scoreText.text);
        Assert.Equal("4", HUD.Instance.m_lengthText.text);
    }

    [Fact]
    public void HeldFireShootsTowardsTheAimedCellAboutEveryTenthOfASecond() {
        StartGame();
        Vector3 target = Centre(20, 20);
        Input.mousePosition = Game.m_GameCamera.GetComponent<Camera>().WorldToScreenPoint(target);
        Input.SetMouseButton(0, true);
        // This is 30 frames of held fire, so the range of 4 to 6 allows one shot about every 0.1
        // s, give or take a shot at the edges.
        Run(0.5f);
        Input.SetMouseButton(0, false);
        Bullet[] shots = All<Bullet>().Where(b => b.m_Faction == Faction.Player).ToArray();
        Assert.InRange(shots.Length, 4, 6);
        foreach (Bullet b in shots) {
            Vector3 toTarget = (target - b.transform.position).normalized;
            // A dot product above 0.97 keeps each bullet within about 14 degrees of the aimed
            // point.
            Assert.True(Vector3.Dot(b.transform.forward, toTarget) > 0.97f);
        }
        Assert.True(Vector3.Distance(new Vector3(20.5f, 0.25f, 20.5f), Game.m_AimingCursor.position) < 0.1f);
    }

    [Fact]
    public void AnEnemyDropsInFarFromTheHeadThenWalksFreeCells() {
        StartGame();
        AI ai = All<AI>().Single();
        Vector3 spawn = ai.transform.position;
        // The enemy appears high above the arena, on a free cell, more than 10 units from the
        // head's starting cell (15,10).
        Assert.True(spawn.y > 10f);
        Assert.False(Arena.GetCell((int)spawn.x, (int)spawn.z).m_isObstacle);
        Assert.True(Vector3.Distance(new Vector3(spawn.x, 0f, spawn.z), Centre(15, 10)) > 10f);
        Run(1f);
        Assert.Equal(0f, ai.transform.position.y);
        Assert.Equal(1.5f, ai.m_groundGlow.localScale.x, 3);
        var visited = new System.Collections.Generic.HashSet<(int, int)>();
        // 180 frames is 3 s. An enemy between cells holds both, and the two must be orthogonal
        // neighbours, one cell apart in Manhattan distance.
        for (int frame = 0; frame < 180; ++frame) {
            Engine.Step(Dt);
            var cells = Cells(o => o == ai.gameObject);
            visited.UnionWith(cells);
            Assert.InRange(cells.Count, 1, 2);
            Assert.All(cells, c => Assert.False(Arena.GetCell(c.x, c.y).m_isObstacle));
            if (cells.Count == 2) Assert.Equal(1, System.Math.Abs(cells[0].x - cells[1].x) + System.Math.Abs(cells[0].y - cells[1].y));
        }
        Assert.True(visited.Count >= 4);
        Assert.Single(All<AI>());
    }

    [Fact]
    public void EnemyBulletsCostTwentyFiveOnTheHeadFiveOnTheBodyAndZeroHealthKills() {
        StartGame();
        Bullet template = All<AI>()[0].m_bulletTemplate;
        var (hx, hy) = HeadCell;
        // Fired four cells right of the head and moving left, the shot hits the head, taking the
        // health bar from 1 to 0.75.
        Impact(Fire(template, Centre(hx + 4, hy), -Vector3.right));
        Assert.Equal(0.75f, Game.HealthBarValue);
        Engine.Step(Dt);
        // The HUD bar catches up one frame after the health value.
        Assert.Equal(0.75f, HUD.Instance.m_healthBar.fillAmount);
        (hx, hy) = HeadCell;
        // The head is re-read because the snake can move while the first shot flies. This shot
        // starts three cells past the cell behind the head and moves toward lower y onto that body
        // segment.
        Impact(Fire(template, Centre(hx - 1, hy + 3), -Vector3.forward));
        Assert.Equal(0.70f, Game.HealthBarValue, 4);
        // Taking 0.70 from 0.70 leaves zero health, which is enough to kill.
        Game.ModifyHealth(-70f);
        Assert.False(Snake.IsAlive);
    }

    [Fact]
    public void TenHitsKillAnEnemyWhichScoresThrowsAPowerUpAndGoes() {
        StartGame();
        AI ai = All<AI>().Single();
        int score = Game.Score;
        for (int i = 0; i < 10; ++i) {
            Assert.True(ai.IsAlive());
            Impact(Fire(Snake.m_bulletTemplate, ai.transform.position, Vector3.right));
        }
        Assert.False(ai.IsAlive());
        // The gain is 500 for the kill, plus up to one snake step of 5 taken while the ten bullets
        // flew.
        Assert.InRange(Game.Score - score, 500, 505);
        Assert.Contains(All<ScorePopup>(), p => p.m_text.text == "500");
        Assert.Equal(2, All<PowerUp>().Single().m_growAmount);
        Assert.Empty(Cells(o => o == ai.gameObject));
        // The enemy lingers for its unspawn timer: it is still present 0.5 s before the timer ends
        // and gone 0.1 s after.
        Run(ai.unspawnTimer - 0.5f);
        Assert.True(ai != null);
        Run(0.6f);
        Assert.True(ai == null);
        // Kills two to ten: only the tenth throws the super power-up.
        for (int kill = 2; kill <= 10; ++kill) {
            Assert.DoesNotContain(All<PowerUp>(), p => p.m_growAmount == 5);
            Game.AddAI(kill, 35);
            AI next = All<AI>().Last();
            // Ten impacts kill without waiting for bullets to travel.
            for (int i = 0; i < 10; ++i) next.SetOnImpact();
        }
        Assert.Single(All<PowerUp>(), p => p.m_growAmount == 5);
    }

    [Fact]
    public void APowerUpLandsNearItsThrowAndEatingItGrowsScoresAndHeals() {
        StartGame();
        var (hx, hy) = HeadCell;
        int tx = hx + 6;
        Vector3 from = Centre(tx, hy + 3);
        // A seed under which the throw picks the cell (tx, hy), found with the engine's own Random.
        int seed = Enumerable.Range(0, 100000).First(s => {
            UnityEngine.Random.InitState(s);
            // Integer Range excludes its maximum, so these draw x from tx-10 to tx+9 and y from
            // hy-7 to hy+12.
            return UnityEngine.Random.Range(tx - 10, tx + 10) == tx && UnityEngine.Random.Range(hy - 7, hy + 13) == hy;
        });
        UnityEngine.Random.InitState(seed);
        Game.SpawnPowerUp(from, false);
        PowerUp powerUp = All<PowerUp>().Single();
        // 1.05 s is 63 frames, enough for the throw to land.
        Run(1.05f);
        Assert.Same(powerUp.gameObject, At(tx, hy));
        // Health drops to 0.80 so that the heal shows: eating brings it to 0.85, a gain of 5.
        Game.ModifyHealth(-20f);
        // Heading right from (hx,hy), the head reaches (tx,hy) after six steps and eats the
        // power-up there.
        RunUntil(() => powerUp == null, 1f);
        Assert.Equal((tx, hy), HeadCell);
        Assert.Contains(All<ScorePopup>(), p => p.m_text.text == "250");
        Assert.Equal(0.85f, Game.HealthBarValue, 4);
        Assert.Contains(All<DestroyAfterNSecs>(), d => d.name == "CollectFX(Clone)");
        Step();
        Step();
        // The grow amount of 2 shows over the next two steps, as length 4 becomes 6.
        Assert.Equal(6, Snake.Length);
        Assert.Equal(6, SnakeCells);
    }

    [Theory]
    [InlineData("wall")]
    [InlineData("body")]
    [InlineData("enemy")]
    public void DeathPlaysGameOverSavesABeatenBestAndReturnsToTheFrontEnd(string cause) {
        // A best of 999999 cannot be beaten, so only the length best, unset before, is written.
        PlayerPrefs.SetInt("hiScore", 999999);
        StartGame();
        // X turns the head down from row 10, and it dies on (15,0).
        if (cause == "wall") Input.PressKey(KeyCode.X);
        if (cause == "enemy") Game.AddAI(17, 10);
        if (cause == "body") {
            // Three Z presses, one a frame, queue three counterclockwise turns taken one a step.
            // The head goes to (15,11), then (14,11), then back down into the body at (14,10).
            for (int i = 0; i < 3; ++i) {
                Input.PressKey(KeyCode.Z);
                Engine.Step(Dt);
            }
        }
        RunUntil(() => !Snake.IsAlive, 4f);
        var (hx, hy) = HeadCell;
        if (cause == "wall") Assert.Equal((15, 0), (hx, hy));
        if (cause == "body") Assert.Equal((14, 10), (hx, hy));
        Engine.Step(Dt);
        Assert.Equal("GameOver", HUD.Instance.m_popupMessagePlayer.playing.name);
        Assert.Equal(999999, PlayerPrefs.GetInt("hiScore", 0));
        Assert.Equal(4, PlayerPrefs.GetInt("hiLength", 0));
        // After 3 s the game is still up, and FrontEnd returns within the next second.
        Run(3f);
        Assert.True(Loaded("Game"));
        RunUntil(() => Loaded("FrontEnd"), 1f);
        Assert.Contains(">999999<", FrontEnd.Instance.m_highScoreText.text);
        Assert.Contains(">4<", FrontEnd.Instance.m_highScoreText.text);
    }

    [Fact]
    public void EscapeAndTheQuitButtonReturnToTheFrontEndWithoutSaving() {
        StartGame();
        Run(0.5f);
        Input.PressKey(KeyCode.Escape);
        RunUntil(() => Loaded("FrontEnd"), 1f);
        Button("StartButton").OnStartGameButton();
        RunUntil(() => Loaded("Game"), 1f);
        Run(0.5f);
        Button("QuitButton").OnQuitGameButton();
        RunUntil(() => Loaded("FrontEnd"), 1f);
        // A default of -1 shows that neither key was ever written.
        Assert.Equal(-1, PlayerPrefs.GetInt("hiScore", -1));
        Assert.Equal(-1, PlayerPrefs.GetInt("hiLength", -1));
    }

    [Fact]
    public void EscapeOnTheFrontEndQuits() {
        Boot();
        Assert.False(Application.quitRequested);
        Input.PressKey(KeyCode.Escape);
        Engine.Step(Dt);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void CameraStartsOnTheIntroViewBlendsBehindTheHeadAndMovesToTheDeathView() {
        StartGame();
        Transform cam = Game.m_GameCamera.transform;
        // The intro view is checked on the game's first frame, before the camera starts blending.
        Assert.True(Vector3.Distance(new Vector3(12.19f, 44.32f, 20f), cam.position) < 0.1f);
        Run(3f);
        Vector3 head = Game.GetSnakeHeadPosWS();
        // After 3 s the camera sits more than 3 units behind the head, which runs along +x, at a
        // height of about 12.
        Assert.True(cam.position.x < head.x - 3f);
        Assert.InRange(cam.position.y, 11.5f, 12.5f);
        Game.ModifyHealth(-100f);
        Run(1.5f);
        // Zero health moves the camera up to a height of about 21 to 22, still aimed at the head
        // within about 8 degrees.
        Assert.InRange(cam.position.y, 21f, 22.2f);
        Assert.True(Vector3.Dot(cam.forward, (Game.GetSnakeHeadPosWS() - cam.position).normalized) > 0.99f);
    }

    [Fact]
    public void ScorePopupRisesFadesFacesTheCameraAndGoes() {
        StartGame();
        Game.AddScore(100, new Vector3(5.5f, 0f, 5.5f));
        ScorePopup popup = All<ScorePopup>().Single();
        Assert.Equal("100", popup.m_text.text);
        Run(0.5f);
        // From 0.5 s to 0.75 s the popup climbs about 0.5 units, about 2 units a second, while its
        // alpha roughly halves. It is gone at 1 s.
        Assert.InRange(popup.transform.position.y, 1.45f, 1.6f);
        Assert.InRange(popup.m_text.alpha, 0.95f, 1f);
        Run(0.25f);
        Assert.InRange(popup.transform.position.y, 1.95f, 2.1f);
        Assert.InRange(popup.m_text.alpha, 0.4f, 0.55f);
        // Facing the camera means the popup's forward matches the camera's forward rather than
        // pointing back at it.
        Assert.True(Vector3.Dot(popup.transform.forward, Game.m_GameCamera.transform.forward) > 0.999f);
        Run(0.25f);
        Assert.True(popup == null);
    }

    [Fact]
    public void AudioPlaysMusicOnWakeCopiesSoundsOntoTargetsAndMovesTheMixer() {
        Boot();
        AudioController audio = AudioController.Instance;
        Assert.Contains(Enumerable.Range(0, audio.transform.childCount), i => audio.transform.GetChild(i).name == "Music(Clone)");
        Transform target = GameObject.Find("Decoration").transform;
        target.position = new Vector3(3f, 1f, 4f);
        // Play returns the new sound object, parented to the target and moved to its position.
        GameObject sound = audio.Play("Grow", target);
        Assert.Same(target, sound.transform.parent);
        Assert.True(sound.transform.position == target.position);
        // An unknown sound name yields null rather than an object.
        Assert.Null(audio.Play("NoSuchSound", target));
        audio.TransitionSnapshot("Gameplay");
        Assert.Equal("Gameplay", audio.m_mixer.current.name);
    }

    [Fact]
    public void ArenaBakesObstaclesFromTheCollidersAndGizmosDrawItAndAnEnemysPath() {
        StartGame();
        // The cells below are border cells and cells on the edges of inner colliders, and the next
        // list holds their free neighbours.
        foreach (var (x, y) in new[] { (0, 0), (39, 20), (20, 39), (0, 20), (8, 28), (9, 29), (28, 19), (29, 22) }) {
            Assert.True(Arena.GetCell(x, y).m_isObstacle);
        }
        foreach (var (x, y) in new[] { (1, 1), (7, 28), (10, 29), (28, 18), (30, 22), (12, 10) }) {
            Assert.False(Arena.GetCell(x, y).m_isObstacle);
        }
        Assert.False(Arena.ColliderRoot.activeSelf);
        // 1.2 s lets the enemy land (it is down after 1 s), so that a walking path exists to draw.
        Run(1.2f);
        Engine.DrawGizmos();
        // 82 lines is 41 across and 41 down, the cell edges of a 40 by 40 grid.
        Assert.Equal(82, Gizmos.drawn.Count(d => d.shape == "line"));
        var grey = Gizmos.drawn.Where(d => d.shape == "sphere" && d.color.Equals(Color.grey)).ToList();
        var red = Gizmos.drawn.Where(d => d.shape == "sphere" && d.color.Equals(Color.red)).ToList();
        // 4 × 39 is the 156 cells of a border ring on a 40 by 40 grid, and the 16 are obstacles
        // inside it.
        Assert.Equal(4 * 39 + 16, grey.Count);
        Assert.All(grey, d => Assert.True(Arena.GetCell((int)d.from.x, (int)d.from.z).m_isObstacle));
        Assert.Equal(Cells(o => true).Count + 1, red.Count);
        // The walking enemy's path: cyan spheres from next to the cell it steps into, one cell apart.
        var path = Gizmos.drawn.Where(d => d.color.Equals(new Color(0f, 1f, 1f))).Select(d => d.from).ToList();
        Assert.NotEmpty(path);
        var enemy = Cells(o => o.GetComponent<AI>() != null);
        // The path's first sphere lies one unit from a cell the enemy holds.
        Assert.Contains(enemy, c => Vector3.Distance(Centre(c.x, c.y), path[0]) == 1f);
        for (int i = 1; i < path.Count; ++i) Assert.Equal(1f, Vector3.Distance(path[i - 1], path[i]));
    }

    [Fact]
    public void HelperComponentsRotateRemoveAfterTheirTimeAndHideOnWake() {
        Boot();
        Transform decoration = GameObject.Find("Decoration").transform;
        Vector3 before = decoration.forward;
        Run(1f);
        // A dot of cos 30° after one second means the decoration turns 30 degrees a second.
        Assert.Equal(System.Math.Cos(30 * Mathf.Deg2Rad), Vector3.Dot(before, decoration.forward), 3);
        Button("StartButton").OnStartGameButton();
        DestroyAfterNSecs sound = All<DestroyAfterNSecs>().Single(d => d.name == "BeginGame(Clone)");
        RunUntil(() => Loaded("Game"), 1f);
        // The popup player hides itself on wake, so it is inactive when Game loads.
        Assert.False(HUD.Instance.m_popupMessagePlayer.gameObject.activeSelf);
        Run(1.6f);
        // The start sound, made before the load, has removed itself within 1.6 s more.
        Assert.True(sound == null);
    }
}
