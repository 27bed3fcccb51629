// The mission scene, built in code on the engine stand-in as a scene load would build it: every
// field of the scripts set, the per-mission objects inactive until GameManager's Awake shows them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each Load resets the engine and the shared GlobalInfo, so it drops any earlier scene; the fields
/// are what the host drives and reads afterwards.
/// </summary>
public class GameScene
{
    /// <summary>What the scene shows before its scripts run; every other object starts hidden.</summary>
    static readonly string[] shownAtLoad = { "bottomRightPanel", "switchWeaponButton", "Pointer", "helicopter", "heliCamPos",
        "bulletAmmo_Label", "grenadeAmmo_Label", "time_Label", "healthBar", "emptyAim", "fillAim" };

    public int mission;
    public GameManager manager;
    public TouchController touch;
    public Transform character;
    public Camera camera;
    public AudioSource audio;
    public Animator mountain;
    /// <summary>This mission's enemies: the one straight ahead on the aim ray first, then the one in melee reach.</summary>
    public readonly List<GameObject> enemies = new List<GameObject>();

    public static GameScene Load(int mission)
    {
        Engine.Reset();
        GlobalInfo.MainGameInfo = new GlobalInfo();
        GlobalInfo.MainGameInfo.currentMission = mission;
        // AdManager.Instance outlives Engine.Reset, so its recorded sequences are cleared here.
        AdManager.Instance.sequences.Clear();
        GameScene scene = new GameScene { mission = mission };

        GameObject rig = new GameObject("cameraHandler");
        rig.AddComponent<com.ootii.Cameras.AdventureRig>().enabled = false;
        // Tagged so Camera.main finds it; with identity rotation it looks along +z from (0, 2,
        // -4), the ray that the enemy ahead and the wall lie on.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.parent = rig.transform;
        camera.transform.position = new Vector3(0f, 2f, -4f);
        scene.camera = camera.AddComponent<Camera>();
        scene.audio = camera.AddComponent<AudioSource>();
        camera.AddComponent<FxPro>();
        camera.AddComponent<VehicleCamera>().enabled = false;
        camera.AddComponent<CameraShake>();

        GameObject character = new GameObject("mainCharacter");
        character.AddComponent<Animator>().enabled = false;
        character.AddComponent<com.ootii.AI.Controllers.AdventureController>().enabled = false;
        Fill(character.AddComponent<Level3PlayerBehaviour>());
        scene.character = character.transform;

        GameObject managerObject = new GameObject("GameManager");
        // Inactive while GameManager is added so AddComponent does not run its Awake; that waits
        // for SetActive(true) at the end, once the fields, panels and enemies exist.
        managerObject.SetActive(false);
        GameManager manager = managerObject.AddComponent<GameManager>();
        // Set before Fill, which replaces only null fields, so these two keep the real character
        // and rig.
        manager.mainCharacter = scene.character;
        manager.cameraHandler = rig;
        Fill(manager);
        scene.manager = manager;
        scene.touch = manager.myTouchController;
        // Fill's placeholders are bare objects, so components read from them later are added by
        // hand, such as the Slider that the slider command sets.
        foreach (GameObject panel in new[] { manager.pausePanel[0], manager.clearPanel, manager.failPanel, manager.backgroundPanel, manager.comingSoonPanel })
        {
            panel.AddComponent<TweenAlpha>();
        }
        manager.pausePanel[1].AddComponent<UnityEngine.UI.Slider>();
        manager.aimSprite.AddComponent<UISprite>();
        manager.aocAimSprite.AddComponent<UISprite>();
        manager.aocAimSprite.AddComponent<TweenScale>();

        // Each level member gets a pair at the same positions; members start inactive, so their
        // colliders stay out of Physics until shown, and only the loaded mission's pair is listed.
        for (int i = 0; i < manager.levelMembers.Length; i++)
        {
            // The camera's ray meets this sphere of radius 1 at 14 - 1 = 13 units.
            GameObject ahead = Solid("enemy", "AIPlayer", new Vector3(0f, 2f, 10f), 1f);
            // Off the aim ray; about 3.74 from the character at the origin, centre to centre.
            GameObject beside = Solid("enemy", "AIPlayer", new Vector3(3f, 2f, 1f), 0.5f);
            ahead.transform.parent = beside.transform.parent = manager.levelMembers[i].transform;
            if (i == mission)
            {
                scene.enemies.AddRange(new[] { ahead, beside });
            }
        }
        // Behind the enemy ahead on the same ray: once that enemy is gone, the ray meets this wall
        // at 34 - 5 = 29 units.
        Solid("wall", "Sand", new Vector3(0f, 2f, 30f), 5f);

        GameObject mountain = new GameObject("mountain");
        scene.mountain = mountain.AddComponent<Animator>();
        mountain.AddComponent<MountainRotationBehaviour>();

        managerObject.SetActive(true);
        return scene;
    }

    /// <summary>Runs frames of 1/30 s for the given seconds.</summary>
    public static void Wait(float seconds)
    {
        // Rounded to whole frames: 0.5 s gives 15, while 0.01 s or a negative time gives none.
        for (int frame = (int)System.Math.Round(seconds * 30f); frame > 0; frame--)
        {
            Engine.RunFrame(1f / 30f);
        }
    }

    static GameObject Solid(string name, string tag, Vector3 position, float radius)
    {
        GameObject gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.position = position;
        gameObject.AddComponent<Collider>().radius = radius;
        return gameObject;
    }

    /// <summary>Sets each public object field of a script that is still empty to a new placeholder named after it.</summary>
    static void Fill(MonoBehaviour script)
    {
        // Public instance and static fields; a field already holding a value, any value type
        // included, keeps it, and only null references are replaced.
        foreach (FieldInfo field in script.GetType().GetFields())
        {
            object value = field.GetValue(script) ?? Make(field.Name, field.FieldType);
            field.SetValue(script, value);
        }
    }

    static object Make(string name, System.Type type)
    {
        if (type.IsArray)
        {
            // 2 items for pausePanel, 3 for tankInitPos and hdBloodSplat, else 15, each named
            // after the field plus its index, e.g. levelMembers0 to levelMembers14; these names
            // never match shownAtLoad, so all start hidden.
            int count = name == "pausePanel" ? 2 : name == "tankInitPos" || name == "hdBloodSplat" ? 3 : 15;
            System.Array items = System.Array.CreateInstance(type.GetElementType(), count);
            for (int i = 0; i < count; i++)
            {
                items.SetValue(Make(name + i, type.GetElementType()), i);
            }
            return items;
        }
        if (type == typeof(AudioClip))
        {
            return new AudioClip { name = name };
        }
        if (type == typeof(Texture2D))
        {
            return new Texture2D { name = name };
        }
        if (!typeof(Object).IsAssignableFrom(type))
        {
            return null;
        }
        GameObject gameObject = new GameObject(name);
        // On a hidden object the component added below gets no Awake until the object is first
        // shown.
        gameObject.SetActive(System.Array.IndexOf(shownAtLoad, name) >= 0);
        if (type == typeof(GameObject))
        {
            return gameObject;
        }
        if (type == typeof(Transform))
        {
            return gameObject.transform;
        }
        // Any other engine type is added as a component through AddComponent by reflection.
        return typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(gameObject, null);
    }
}
