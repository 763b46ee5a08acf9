// The engine's part of the three scenes: builders that make the objects each scene holds and set
// their fields as the saved scene would. Placeholders stand for the art: plain objects with no mesh.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The names given here are the ones SceneManager.LoadScene is called with, such as "Core" in
    /// Program.Main.
    /// </summary>
    public static void Register() {
        SceneManager.Register("Core", BuildCore);
        SceneManager.Register("FrontEnd", BuildFrontEnd);
        SceneManager.Register("Game", BuildGame);
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true) {
        GameObject go = new GameObject(name);
        // worldPositionStays is false, so the new object keeps its local zero position, identity
        // rotation and unit scale under the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // An object made under an inactive holder is not active in its hierarchy even when active
        // itself, so the engine gives its behaviours no Awake or Update while it stays there.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The component is added after the object is parented and activated, so it joins the hierarchy
    /// in its final place.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component => Make(name, parent).AddComponent<T>();

    /// <summary>A curve from pairs of time and value.</summary>
    static AnimationCurve Curve(params float[] pairs) {
        // Numbers are read in pairs, so Curve(0f, 0.8f, 0.15f, 1f) gives keys (0, 0.8) and (0.15,
        // 1). An odd last number is dropped.
        Keyframe[] keys = new Keyframe[pairs.Length / 2];
        for (int i = 0; i < keys.Length; ++i) keys[i] = new Keyframe(pairs[2 * i], pairs[2 * i + 1]);
        return new AnimationCurve(keys);
    }

    /// <summary>A placeholder effect or sound that removes itself after the given seconds.</summary>
    static GameObject OneShot(string name, GameObject parent, float seconds) {
        GameObject go = Make(name, parent);
        go.AddComponent<DestroyAfterNSecs>().m_Time = seconds;
        return go;
    }

    static void BuildCore() {
        GameObject root = Make("Core");
        // Core and AudioController share one root object, which also holds the fade image and all
        // sounds as children.
        Core core = root.AddComponent<Core>();
        AudioController audio = root.AddComponent<AudioController>();
        core.m_screenFadeQuad = Add<Image>("ScreenFade", root);
        // Black has alpha 1, so the fade image starts fully opaque.
        core.m_screenFadeQuad.color = Color.black;
        audio.m_mixer = new AudioMixer("Default", "Gameplay");
        // Sounds are assets: an inactive holder keeps them out of play, and each copy plays.
        GameObject sounds = Make("Sounds", root, false);
        foreach (string id in new[] { "Music", "SnakeEngine", "EnemyEngine" }) {
            // Music and the two engine sounds are plain objects that stay. The ten below are
            // one-shots with a 2 s lifetime.
            audio.m_audioData.Add(new AudioData { m_audioID = id, m_audioObject = Make(id, sounds) });
        }
        foreach (string id in new[] { "BeginGame", "GameOver", "Grow", "SnakeShoot", "SegmentDeath", "EnemyShoot",
            "EnemyDeath", "EnemySpawn", "Impact", "EnemyHit" }) {
            audio.m_audioData.Add(new AudioData { m_audioID = id, m_audioObject = OneShot(id, sounds, 2f) });
        }
    }

    static void BuildFrontEnd() {
        FrontEnd frontEnd = Add<FrontEnd>("FrontEnd");
        frontEnd.m_highScoreText = Add<TextMeshProUGUI>("HighScore", frontEnd.gameObject);
        Add<UIButtons>("StartButton");
        CreditsAndInfo credits = Add<CreditsAndInfo>("CreditsAndInfo");
        // The credits get three instruction lines, with messageDuration set to 4.
        credits.messages = new[] { "STEER WITH Z AND X, OR A AND D", "AIM WITH THE MOUSE, HOLD THE BUTTON TO FIRE",
            "EAT WHAT THE ENEMIES DROP TO GROW AND HEAL" };
        credits.messageDuration = 4f;
        // Scale goes from 0.8 at 0 to 1 at 0.15. Alpha rises from 0 to 1 by 0.15, holds to 0.85
        // and falls to 0 at 1.
        credits.scale = Curve(0f, 0.8f, 0.15f, 1f);
        credits.alpha = Curve(0f, 0f, 0.15f, 1f, 0.85f, 1f, 1f, 0f);
        credits.textMesh = Add<TextMeshProUGUI>("Credits", credits.gameObject);
        Add<RotAroundY>("Decoration").Rate = 30f;
    }

    static void BuildGame() {
        Arena arena = Add<Arena>("Arena");
        // A 40 by 40 arena. The wall boxes below span 0 to 40 on x and z, matching this size.
        arena.Width = arena.Height = 40;
        arena.ColliderRoot = Make("ColliderRoot", arena.gameObject);
        // The wall round the edge, then blocks inside, clear of the snake's start on row 10.
        float[] boxes = { 20f, 0.5f, 40f, 1f, 20f, 39.5f, 40f, 1f, 0.5f, 20f, 1f, 40f, 39.5f, 20f, 1f, 40f,
            9f, 29f, 2f, 2f, 29f, 29f, 2f, 2f, 29f, 21f, 2f, 4f };
        for (int i = 0; i < boxes.Length; i += 4) {
            BoxCollider box = Add<BoxCollider>("Block", arena.ColliderRoot);
            // Physics.Raycast skips any box whose layer bit is missing from the mask, so these
            // blocks are hit only by masks that include this layer.
            box.gameObject.layer = LayerMask.NameToLayer("Collision");
            box.transform.localPosition = new Vector3(boxes[i], 0f, boxes[i + 1]);
            // Every box is 2 high and centred at y 0.
            box.size = new Vector3(boxes[i + 2], 2f, boxes[i + 3]);
        }

        GameplaySetup setup = Add<GameplaySetup>("GameplaySetup");
        // Prefab assets live under an inactive holder; their copies are made active.
        GameObject assets = Make("Assets", null, false);
        // Impact effects last 0.5 s; collect and spawn effects last 1 s.
        GameObject impact = OneShot("ImpactFX", assets, 0.5f);
        GameObject collect = OneShot("CollectFX", assets, 1f);
        setup.m_SnakePrefab = SnakePrefab(impact);
        // The enemy list holds one prefab.
        setup.m_AIPrefab = new List<AI> { EnemyPrefab(impact, OneShot("SpawnFX", assets, 1f)) };
        // A power-up grows the snake by 2 and heals 5. The super one grows it by 5 and heals 25.
        setup.m_PowerUp = PowerUpPrefab("PowerUp", collect, 2, 5f);
        setup.m_SuperPowerUp = PowerUpPrefab("SuperPowerUp", collect, 5, 25f);
        setup.m_SuperPowerUpCount = 10;
        // The popup template sits under the inactive holder, so it is not awake itself. Its text
        // is added after it is placed there.
        setup.m_ScorePopup = Add<ScorePopup>("ScorePopup", assets);
        setup.m_ScorePopup.m_text = setup.m_ScorePopup.gameObject.AddComponent<TextMeshPro>();
        setup.m_ScorePopup.m_duration = 1f;
        // Alpha holds at 1 to 0.5 and fades to 0 by 1. Height rises from 0.5 to 2.5, and scale
        // grows from 0.5 to 1 by 0.2.
        setup.m_ScorePopup.m_alphaOverTime = Curve(0f, 1f, 0.5f, 1f, 1f, 0f);
        setup.m_ScorePopup.m_heightOverTime = Curve(0f, 0.5f, 1f, 2.5f);
        setup.m_ScorePopup.m_scaleOverTime = Curve(0f, 0.5f, 0.2f, 1f);
        // Curves over minutes of play.
        setup.m_snakeSpeedMulCurve = Curve(0f, 1f, 5f, 2f);
        setup.m_targetEnemyCountCurve = Curve(0f, 1f, 5f, 6f);
        setup.m_baseRespawnDelay = Curve(0f, 4f, 5f, 1f);

        // The HUD object starts inactive, so its behaviour and the children made below get no
        // Awake until it is activated.
        HUD hud = Make("HUD", null, false).AddComponent<HUD>();
        hud.m_scoreText = Add<TextMeshProUGUI>("Score", hud.gameObject);
        hud.m_lengthText = Add<TextMeshProUGUI>("Length", hud.gameObject);
        hud.m_healthBarBG = Add<Image>("HealthBarBG", hud.gameObject);
        // White at 40% alpha behind the bar.
        hud.m_healthBarBG.color = new Color(1f, 1f, 1f, 0.4f);
        hud.m_healthBar = Add<Image>("HealthBar", hud.gameObject);
        // Red at 0 and green at 1.
        hud.m_healthBarGrad = new Gradient {
            colorKeys = new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.green, 1f) }
        };
        GameObject message = Make("Message", hud.gameObject);
        message.AddComponent<DisableOnAwake>();
        hud.m_popupMessagePlayer = message.AddComponent<PlayableDirector>();
        // These names show as "director=" in Program's status line while a timeline plays. The
        // durations are 2 and 3.
        hud.m_getReadyTimeline = new PlayableAsset { name = "GetReady", duration = 2 };
        hud.m_gameOverTimeline = new PlayableAsset { name = "GameOver", duration = 3 };

        GameObject cameraObject = Make("GameCamera");
        cameraObject.AddComponent<Camera>().fieldOfView = 60f;
        GameCamera camera = cameraObject.AddComponent<GameCamera>();
        // There are three views: close for play (distance 14), far for the intro (45) and in
        // between for death (22). Angle, PlayerLerp and TargetOfsZ differ between them too.
        camera.m_paramsGame = new GameCamera.CamParams { Dist = 14f, Angle = 120f, PlayerLerp = 0.6f, TargetOfsZ = 4f };
        camera.m_paramsIntro = new GameCamera.CamParams { Dist = 45f, Angle = 100f, PlayerLerp = 0f, TargetOfsZ = 0f };
        camera.m_paramsDeath = new GameCamera.CamParams { Dist = 22f, Angle = 100f, PlayerLerp = 1f, TargetOfsZ = 0f };

        // GameManager gets the scene objects made above through its fields. Program reads m_Arena
        // and m_GameCamera from it.
        GameManager manager = Add<GameManager>("GameManager");
        manager.m_HUD = hud;
        manager.m_Arena = arena;
        manager.m_AimingCursor = Make("AimingCursor").transform;
        manager.m_SpawnedObjectRoot = Make("SpawnedObjects").transform;
        manager.m_GameCamera = camera;
        manager.m_Setup = setup;
        // QuitButton exists only in this scene and StartButton only in FrontEnd. Both names match
        // Program's button table.
        Add<UIButtons>("QuitButton");
    }

    static Snake SnakePrefab(GameObject impact) {
        Snake snake = Add<Snake>("Snake");
        snake.m_weaponAudio = "SnakeShoot";
        // The head and body templates are children of the snake. Only the head gets a gun and a
        // muzzle flash.
        snake.m_headTemplate = Segment("Head", snake.gameObject, true);
        snake.m_bodyTemplate = Segment("Body", snake.gameObject, false);
        // Player bullets move at 20, enemy bullets at 10.
        snake.m_bulletTemplate = BulletTemplate("PlayerBullet", snake.gameObject, Faction.Player, 20f, impact);
        return snake;
    }

    static SnakeSegment Segment(string name, GameObject parent, bool head) {
        SnakeSegment segment = Add<SnakeSegment>(name, parent);
        segment.m_isHead = head;
        segment.m_aliveStuff = Make("Alive", segment.gameObject);
        // Each segment starts with its Alive child active and its Dead child inactive. The enemy
        // prefab is set up the same way.
        segment.m_deadStuff = Make("Dead", segment.gameObject, false);
        segment.m_engineAudio = "SnakeEngine";
        segment.m_deathAudio = "SegmentDeath";
        if (head) {
            segment.m_gun = Make("Gun", segment.gameObject);
            segment.m_muzzleFlash = Add<ParticleSystem>("MuzzleFlash", segment.m_gun);
        }
        return segment;
    }

    static Bullet BulletTemplate(string name, GameObject parent, Faction faction, float speed, GameObject impact) {
        Bullet bullet = Add<Bullet>(name, parent);
        bullet.m_Faction = faction;
        bullet.m_Speed = speed;
        bullet.m_ImpactPrefab = impact;
        // These audio IDs, like the snake's and enemy's, match names registered in BuildCore, such
        // as "Impact" and "EnemyHit".
        bullet.m_impactAudioID = "Impact";
        bullet.m_enemyImpactAudioID = "EnemyHit";
        return bullet;
    }

    static AI EnemyPrefab(GameObject impact, GameObject spawnEffect) {
        AI ai = Add<AI>("Enemy");
        ai.m_bulletTemplate = BulletTemplate("EnemyBullet", ai.gameObject, Faction.Enemy, 10f, impact);
        ai.m_groundGlow = Make("GroundGlow", ai.gameObject).transform;
        // The glow is scaled up 1.5 times on every axis.
        ai.m_groundGlow.localScale = Vector3.one * 1.5f;
        ai.m_gun = Make("Gun", ai.gameObject);
        ai.m_aliveStuff = Make("Alive", ai.gameObject);
        ai.m_deadStuff = Make("Dead", ai.gameObject, false);
        ai.m_spawnFXPrefab = spawnEffect;
        ai.m_weaponAudio = "EnemyShoot";
        ai.m_engineAudio = "EnemyEngine";
        ai.m_deathAudio = "EnemyDeath";
        ai.m_spawnAudio = "EnemySpawn";
        return ai;
    }

    static PowerUp PowerUpPrefab(string name, GameObject collectEffect, int grow, float heal) {
        PowerUp powerUp = Add<PowerUp>(name);
        powerUp.m_floorGlow = Make("FloorGlow", powerUp.gameObject).transform;
        powerUp.m_spinTransform = Make("Spin", powerUp.gameObject).transform;
        powerUp.m_spinRate = 180f;
        powerUp.m_collectEffect = collectEffect;
        powerUp.m_growAmount = grow;
        powerUp.m_healAmount = heal;
        return powerUp;
    }
}
