/*
 * Exercises path search, arena cell rules, snake turning, the kill sequence, health and score
 * limits, and bullet collisions against a live game. Each test calls StartGame before touching the
 * shared Arena, Snake and Game objects, then checks their state after direct calls or simulated
 * steps.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on, related cases grouped.</summary>
public class RuleTests : Harness
{
    static AI_Pathfinder.SCell Cell(int x, int y) => new AI_Pathfinder.SCell(x, y);

    [Fact]
    public void PathfinderFindsAShortPathReachesAnOccupiedEndAndFailsWhenWalledIn() {
        StartGame();
        AI_Pathfinder finder = new AI_Pathfinder();
        finder.Init();
        // The path from (14,14) to (16,14) holds three cells, but FillPath returns 2, one less
        // than the cells it lists.
        Assert.True(finder.Search(Cell(14, 14), Cell(16, 14)));
        Assert.Equal(2, finder.FillPath(out var path));
        Assert.Equal(new[] { (14, 14), (15, 14), (16, 14) }, path.Select(c => (c.m_x, c.m_y)));
        finder = new AI_Pathfinder();
        finder.Init();
        // Column 0 is occupied (checked further down), yet a search ending on (0,5) still
        // succeeds.
        Assert.True(finder.Search(Cell(1, 5), Cell(0, 5)));
        GameObject blocker = new GameObject("Blocker");
        // Occupying (1,2) and (2,1) closes off (1,1), so the later search from it must fail.
        Arena.SetOccupiedBy(1, 2, blocker);
        Arena.SetOccupiedBy(2, 1, blocker);
        finder = new AI_Pathfinder();
        finder.Init();
        Assert.False(finder.Search(Cell(1, 1), Cell(14, 14)));
    }

    [Fact]
    public void ArenaCellsHaveTheirCentresOffGridCellsAreBlockedAndOnlyOwnersClear() {
        StartGame();
        // A cell's centre is (x + 0.5, 0, y + 0.5), so grid y maps to world z. Checking both (3,7)
        // and (7,3) would catch swapped axes.
        Assert.True(Arena.GetCell(3, 7).m_cellCentrePosWS == new Vector3(3.5f, 0f, 7.5f));
        Assert.True(Arena.GetCell(7, 3).m_cellCentrePosWS == new Vector3(7.5f, 0f, 3.5f));
        GameObject a = new GameObject("A"), b = new GameObject("B");
        Assert.True(Arena.GetCell(-1, 3).m_isObstacle);
        Assert.True(Arena.GetCell(3, 40).m_isObstacle);
        // Writes to off-grid cells are ignored. Reads there report an obstacle, but IsOccupied
        // still returns false.
        Arena.SetOccupiedBy(40, 3, a);
        Arena.WriteSnakeDirection(-1, 3, SnakeDir.Up);
        Assert.True(Arena.GetCell(40, 3).m_occupiedBy == null);
        Assert.Equal(SnakeDir.None, Arena.GetCell(-1, 3).m_snakeDir);
        Assert.False(Arena.IsOccupied(-1, 3));
        Arena.SetOccupiedBy(14, 14, a);
        // Clearing with a different owner leaves the cell held by a.
        Arena.ClearOccupiedBy(14, 14, b);
        Assert.Same(a, At(14, 14));
        Assert.True(Arena.IsOccupied(14, 14));
        Arena.ClearOccupiedBy(14, 14, a);
        Assert.True(At(14, 14) == null);
        Assert.False(Arena.IsOccupied(14, 14));
        Assert.True(Arena.IsOccupied(0, 14));
        // With no free cell, a power-up and an enemy fall back to cell (1, 1) instead of searching forever.
        for (int x = 0; x < Arena.Width; ++x) {
            for (int y = 0; y < Arena.Height; ++y) Arena.SetOccupiedBy(x, y, a);
        }
        int tx = 0, ty = 0;
        // Running the search in a task with a two-second wait turns an endless search into a
        // failed assert instead of a hung test.
        Assert.True(Task.Run(() => Arena.SelectPowerUpLocation(Centre(20, 20), out tx, out ty)).Wait(2000));
        Assert.Equal((1, 1), (tx, ty));
        tx = ty = 0;
        Assert.True(Task.Run(() => Arena.SelectEnemySpawnLocation(out tx, out ty)).Wait(2000));
        Assert.Equal((1, 1), (tx, ty));
        // An arena lower than it is wide: y = 3 is off its grid.
        GameObject narrowObject = new GameObject("Narrow");
        // The object stays inactive while the component is added, so Width and Height are set
        // before Unity calls its Awake.
        narrowObject.SetActive(false);
        Arena narrow = narrowObject.AddComponent<Arena>();
        narrow.Width = 4;
        narrow.Height = 3;
        narrowObject.SetActive(true);
        Assert.True(narrow.GetCell(3, 2).m_cellCentrePosWS == new Vector3(3.5f, 0f, 2.5f));
        // y = 3 is off the 3-high grid even though 3 < Width, so height bounds y on its own.
        Assert.True(narrow.GetCell(0, 3).m_isObstacle);
    }

    [Fact]
    public void SnakeTurnsWrapAndASecondKeyInAStepWaits() {
        StartGame();
        Input.PressKey(KeyCode.X);
        Engine.Step(Dt);
        Assert.Equal(SnakeDir.Down, Snake.Direction);
        // Z, pressed before the X turn has been carried out by a Step, is held back. After that
        // Step it turns Down into Right.
        Input.PressKey(KeyCode.Z);
        Engine.Step(Dt);
        Assert.Equal(SnakeDir.Down, Snake.Direction);
        Step();
        Assert.Equal(SnakeDir.Down, Snake.Direction);
        Engine.Step(Dt);
        Assert.Equal(SnakeDir.Right, Snake.Direction);
    }

    [Fact]
    public void KillStartsTheGameOverSequenceOnce() {
        StartGame();
        int score = Game.Score;
        Snake.Kill();
        // The high score saved is the score from before this addition, so the second Kill saves
        // nothing new.
        Game.AddScore(1000, Vector3.zero);
        Snake.Kill();
        Assert.Equal(score, PlayerPrefs.GetInt("hiScore", 0));
    }

    [Fact]
    public void HealthStaysBetweenZeroAndAHundredAndAZeroPositionGivesNoPopup() {
        StartGame();
        // From full health, +50 keeps the bar at 1, and −500 clamps it to 0.
        Game.ModifyHealth(50f);
        Assert.Equal(1f, Game.HealthBarValue);
        int score = Game.Score;
        Game.AddScore(10, Vector3.zero);
        Assert.Equal(score + 10, Game.Score);
        // A score given at Vector3.zero adds no ScorePopup.
        Assert.Empty(All<ScorePopup>());
        Game.ModifyHealth(-500f);
        Assert.Equal(0f, Game.HealthBarValue);
    }

    [Fact]
    public void BulletsPassTheirOwnHeadStopOnBodiesAndObstaclesAndHarmOnlyWithDamage() {
        StartGame();
        var (hx, hy) = HeadCell;
        // A snake bullet fired leftward from two cells right of the head passes its own head and
        // stops one or two cells behind it, on the body, without harming health.
        Vector3 stop = Impact(Fire(Snake.m_bulletTemplate, Centre(hx + 2, hy), -Vector3.right));
        Assert.InRange(Mathf.FloorToInt(stop.x), hx - 2, hx - 1);
        Assert.Equal(1f, Game.HealthBarValue);
        // Fired from (20,4) toward −z, the bullet stops in row 0.
        stop = Impact(Fire(Snake.m_bulletTemplate, Centre(20, 4), -Vector3.forward));
        Assert.Equal(0, Mathf.FloorToInt(stop.z));
        Bullet harmless = Fire(All<AI>()[0].m_bulletTemplate, Centre(HeadCell.x + 4, hy), -Vector3.right);
        // With its damage set to zero, an enemy bullet stops at the head cell and leaves health
        // full.
        harmless.m_snakeHeadDamage = 0f;
        stop = Impact(harmless);
        Assert.Equal(HeadCell.x, Mathf.FloorToInt(stop.x));
        Assert.Equal(1f, Game.HealthBarValue);
    }
}
