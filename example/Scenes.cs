// The host's part: builds the main scene and the level scene in code, as the Unity editor would hold them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every object is built here in code. Make creates and parents each one, and reflection fills
/// component fields by name. Each name string built below must match a public field of that type,
/// or GetField gives null and SetValue throws.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One Material shared by every MeshRenderer made here: the cubold parts, the shots, the crate
    /// pieces and the knight head.
    /// </summary>
    static readonly Material material = new Material();
    /// <summary>
    /// Root of the level scene. Level assigns it before anything else, and Spawner, Zone and Item
    /// parent their objects to it, so those helpers must only run after that.
    /// </summary>
    static Transform level;

    public static void Start(bool intro, bool edit = false)
    {
        // Clear must come first. It empties the object list, reseeds Random, clears input, physics
        // and the resource cache, and sets Application.isPlaying to true, which is why isPlaying
        // is set only after it.
        Engine.Clear();
        // CuboldBase behaviours are sorted ahead of every other behaviour whenever Engine sends
        // Awake, Start and the update messages.
        Engine.executionOrder = new[] { typeof(CuboldBase) };
        Application.isPlaying = !edit;
        // Registering Level under "level" lets SceneManager.LoadScene build it later. In edit mode
        // it is instead built at once, below.
        SceneManager.Register("level", Level);
        MainScene(intro);
        if (edit)
            Level();
    }

    /// <summary>
    /// The position is local to the parent, and world space when the parent is null, as for the
    /// scene roots.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = position;
        return g;
    }

    /// <summary>
    /// A Text on a child placed at the parent's origin.
    /// </summary>
    static Text Label(string name, Transform parent) => Make(name, Vector3.zero, parent).AddComponent<Text>();

    static void MainScene(bool intro)
    {
        GameObject system = Make("GameSystem", Vector3.zero);
        system.tag = "GameSystem";
        GameSystem gs = system.AddComponent<GameSystem>();
        gs.processQueueManager = system.AddComponent<ProcessQueueManager>();
        gs.soundSystem = system.AddComponent<SoundSystem>();
        gs.startWithIntro = intro;
        gs.CameraDistance = 12;
        gs.cameraRotationStandard = new Vector3(20, 0, 0);

        TextBoxController box = Make("TextBox", Vector3.zero).AddComponent<TextBoxController>();
        box.fill = Label("fill", box.transform);
        box.outline = Label("outline", box.transform);
        gs.processQueueManager.mainTextBox = box;

        SoundSystem sound = gs.soundSystem;
        sound.backgroundMixer = new AudioMixer();
        // The weights line up with the snapshots one to one: the first gets 1 and the second gets
        // 0.
        sound.snapshots = new[] { new AudioMixerSnapshot(), new AudioMixerSnapshot() };
        sound.weights = new float[] { 1, 0 };
        // Each theme fills two fields by name. "Woods", for example, gives WoodsIntro, a source
        // that does not loop, and WoodsLoop, a looping one. Every source is a child of the
        // GameSystem object.
        foreach (string theme in new[] { "Theme", "Woods", "Castle" })
        {
            typeof(SoundSystem).GetField(theme + "Intro").SetValue(sound, Music(theme + "Intro", false, system.transform));
            typeof(SoundSystem).GetField(theme + "Loop").SetValue(sound, Music(theme + "Loop", true, system.transform));
        }
        sound.IntroLoop = Music("IntroLoop", true, system.transform);

        GameObject life = Make("LifeBar", Vector3.zero);
        // Ten heart slots, each with three children named by kind and index (c_0, w_0, h_0 up to
        // c_9, w_9, h_9). Program.Status counts the c_ children, so it reports 10 containers.
        for (int i = 0; i < 10; i++)
            foreach (string kind in new[] { "c_", "w_", "h_" })
                Make(kind + i, Vector3.zero, life.transform);
        gs.lifeBar = life.AddComponent<LifeBarController>();

        RectTransform canvas = Make("Canvas", Vector3.zero).AddComponent<RectTransform>();
        canvas.sizeDelta = new Vector2(1920, 1080);
        GameObject use = Make("CollectItemUI", Vector3.zero, canvas.transform);
        use.AddComponent<RectTransform>();
        gs.collectItemUI = use.AddComponent<CollectItemUI>();
        gs.collectItemUI.img = use.AddComponent<Image>();
        gs.collectItemUI.img.enabled = false;
        gs.collectItemUI.CanvasRect = canvas;

        GroupUIController group = Make("GroupUI", Vector3.zero).AddComponent<GroupUIController>();
        GameObject princess = Make("princess", Vector3.zero, group.transform);
        // Fills eight labels, such as boneText and boneOutline, one pair for each kind. The two
        // princess labels go under the princess object, and the rest go straight under GroupUI.
        foreach (string kind in new[] { "bone", "fresh", "rotten", "princess" })
            foreach (string part in new[] { "Text", "Outline" })
                typeof(GroupUIController).GetField(kind + part).SetValue(group, Label(kind + part, kind == "princess" ? princess.transform : group.transform));
        group.princessAll = princess;
        // Hidden at start, so Program.Status prints princess as off until something activates it.
        princess.SetActive(false);
        gs.groupUI = group;

        PauseMenue pause = Make("PauseMenue", Vector3.zero).AddComponent<PauseMenue>();
        foreach (string field in new[] { "continueOutline", "continueFill", "quitOutline", "quitFill" })
            typeof(PauseMenue).GetField(field).SetValue(pause, Label(field, pause.transform));
        // Inactive objects are left out of Engine.Scene, so the pause menu's behaviours get no
        // messages, Awake included, until it is activated.
        pause.gameObject.SetActive(false);
        gs.pauseMenue = pause;

        gs.FadePanel = Make("FadePanel", Vector3.zero).AddComponent<Image>();
        // Starts at alpha 0, which Status reports as fade 0.00.
        gs.FadePanel.canvasRenderer.SetAlpha(0);
        gs.CameraAnchor = Make("CameraAnchor", Vector3.zero);
        // The camera is a child at the anchor's origin, so it moves with the anchor.
        GameObject camera = Make("Main Camera", Vector3.zero, gs.CameraAnchor.transform);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        gs.deathPosition = Make("DeathPosition", new Vector3(0, 0, -2)).transform;

        // The intro pages and knights stay active, all at (0, 3.5, 8). The logos and the start
        // menu below start inactive at (0, 10, 9.5).
        foreach (string field in new[] { "introPage1", "introPage2", "introPage3", "knight_1", "knight_2" })
            typeof(GameSystem).GetField(field).SetValue(gs, Make(field, new Vector3(0, 3.5f, 8)));
        foreach (string field in new[] { "ug_logo", "logo_1", "logo_2", "logo_3", "logo_4", "logo_5", "logo_6", "logo_7", "logo_8", "startMenue" })
        {
            GameObject logo = Make(field, new Vector3(0, 10, 9.5f));
            logo.SetActive(false);
            typeof(GameSystem).GetField(field).SetValue(gs, logo);
        }
        // Resources.Load gives null when no file matches the path, so explosionPart stays null if
        // the particle prefab is absent.
        gs.explosionPart = (GameObject)Resources.Load("particles/ParticleEffect1");
        // With the intro, the group counters start hidden.
        if (intro)
            group.gameObject.SetActive(false);

        GameManager manager = Make("GameManager", Vector3.zero).AddComponent<GameManager>();
        manager.LoadScenes = new[] { "level" };
        // Must match the name of the EntryPoint object that Level makes.
        manager.EntryPoint = "EntryPoint";

        // Team 0 with 3 hp. Its eight sheets stack 4 local units apart, with weapon_2 last, so
        // Cubold gives that weapon the 24-unit reach of team 0.
        CuboldController player = Cubold("player", new Vector3(0, 0, -5), null, 0, 3,
            "cubold_base_1", "cubold_head_1", "cubold_feet_1", "cubold_hand_1", "cubold_hand_1", "cloth_2", "hair_3", "weapon_2");
        player.tag = "Player";
        player.GetComponent<Rigidbody>().mass = 10;
        player.footsteps = player.gameObject.AddComponent<ParticleSystem>();
        player.gameObject.AddComponent<PlayerController>().JumpVal = 3000;
        // Overrides the 0.6 and "ParticleEffect1" that Cubold sets for every cubold.
        player.GetComponent<DestructableController>().DamageSafetytime = 1;
        player.GetComponent<DestructableController>().CreateParticle = "";
        // The tuple binds parts[0] to parts[6] to the body slots in sheet order. That only holds
        // while GetComponentsInChildren returns the parts in the order Cubold made them, in which
        // case weapon_2 is parts[7] and gets no slot.
        CuboldBase[] parts = player.GetComponentsInChildren<CuboldBase>();
        (player.torso, player.head, player.feet, player.leftHand, player.rightHand, player.cloth, player.hair) = (parts[0], parts[1], parts[2], parts[3], parts[4], parts[5], parts[6]);
        // Every part, the weapon included, is worth one bone, and the torso also adds 3 hp.
        foreach (CuboldBase part in parts)
            part.gameObject.AddComponent<PlayerParameter>().boneValue = 1;
        parts[0].GetComponent<PlayerParameter>().addedHP = 3;
        // Cloth and hair start hidden.
        parts[5].gameObject.SetActive(false);
        parts[6].gameObject.SetActive(false);
        // The hair moves from the root to the head and sits 4 units up in the head's space.
        parts[6].transform.parent = parts[1].transform;
        parts[6].transform.localPosition = Vector3.up * 4;
        parts[6].fixPoint = "top";
        gs.collectItemUI.player = player.gameObject;
    }

    static AudioSource Music(string name, bool loop, Transform parent)
    {
        AudioSource source = Make(name, Vector3.zero, parent).AddComponent<AudioSource>();
        // The clip takes its source's name and a length of 2.
        source.clip = new AudioClip { name = name, length = 2 };
        source.loop = loop;
        return source;
    }

    // A cubold a sixteenth of its sheet's pixels in size: body and collider on layer 2, one part a sheet, the last its weapon.
    static CuboldController Cubold(string name, Vector3 position, Transform parent, int team, int hp, params string[] sheets)
    {
        GameObject root = Make(name, position, parent);
        root.layer = 2;
        // At 1/16 scale, the collider below has its centre at y 8 and a height of 16 in local
        // units. It therefore spans world y 0 to 1 above the root, and its width of 12 comes to
        // 0.75.
        root.transform.localScale = Vector3.one / 16;
        root.AddComponent<Rigidbody>().freezeRotation = true;
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 8, 0);
        box.size = new Vector3(12, 16, 12);
        CuboldController ctrl = root.AddComponent<CuboldController>();
        ctrl.teamId = team;
        ctrl.hp = hp;
        DestructableController destructable = root.AddComponent<DestructableController>();
        destructable.CreateParticle = "ParticleEffect1";
        destructable.DamageSafetytime = 0.6f;
        // Part i sits 4·i local units up. With eight sheets the last one is at 28, which is 1.75
        // world units.
        for (int i = 0; i < sheets.Length; i++)
        {
            GameObject part = Make(sheets[i], new Vector3(0, 4 * i, 0), root.transform);
            part.layer = 2;
            CuboldBase cb = part.AddComponent<CuboldBase>();
            cb.spriteName = sheets[i];
            cb.frame = "f0";
            part.AddComponent<MeshFilter>();
            part.AddComponent<MeshRenderer>().sharedMaterial = material;
        }
        // The last child is the last sheet, because the new root's only children are the parts. At
        // least one sheet is required, since zero sheets would ask for child -1. One-sheet cubolds
        // such as zombieplant and gargoyle_1 fail the name check and get no weapon.
        GameObject weapon = root.transform.GetChild(sheets.Length - 1).gameObject;
        if (weapon.name.StartsWith("weapon"))
        {
            WeaponTrigger trigger = weapon.AddComponent<WeaponTrigger>();
            trigger.teamId = team;
            trigger.wielder = root;
            trigger.force = 1;
            BoxCollider reach = weapon.AddComponent<BoxCollider>();
            reach.isTrigger = true;
            // Reach is 24 local units (1.5 world) for team 0 and 96 (6 world) for every other
            // team.
            reach.size = Vector3.one * (team == 0 ? 24 : 96);
            ctrl.activeWeapon = weapon;
        }
        return ctrl;
    }

    // An enemy of team 1 that may drop a part as an item (zombieHead, pumpkin, club, head_shroom) and may walk with an agent.
    static CuboldController Enemy(string name, Vector3 position, Transform parent, string dropPart, string item, bool agent, params string[] sheets)
    {
        // Team 1 with 2 hp and mass 3, against the player's mass of 10.
        CuboldController enemy = Cubold(name, position, parent, 1, 2, sheets);
        enemy.GetComponent<Rigidbody>().mass = 3;
        enemy.GetComponent<DestructableController>().DropHealth = 300;
        if (dropPart != null)
        {
            // dropPart must name a direct child, because Cast enumerates only the root's own
            // children. First throws if none matches.
            CuboldBase part = enemy.transform.Cast<Transform>().First(t => t.name == dropPart).GetComponent<CuboldBase>();
            part.spawningItem = item;
            part.spawningProp = 100;
            part.gameObject.AddComponent<SphereCollider>().radius = 6;
            // The sphere is added disabled.
            part.GetComponent<SphereCollider>().enabled = false;
        }
        if (agent)
        {
            NavMeshAgent nav = enemy.gameObject.AddComponent<NavMeshAgent>();
            nav.speed = 0.5f;
            nav.stoppingDistance = 0.5f;
        }
        return enemy;
    }

    /// <summary>
    /// The zombie's head part drops zombieHead. Its body, zombie_1, is child 0, which Dressed
    /// relies on.
    /// </summary>
    static EnemyController Zombie(Transform parent) =>
        Enemy("zombie", Vector3.zero, parent, "zombie_head", "zombieHead", true, "zombie_1", "zombie_head", "weapon_1").gameObject.AddComponent<EnemyController>();

    /// <summary>
    /// Requires level to be set. creating is a zombie with no parent that is taken out of the scene
    /// as a prefab. spawnedObject is a live zombie under the spawner, and only that live one is
    /// linked back through informSpawner.
    /// </summary>
    static EnemySpawner Spawner(Vector3 position)
    {
        GameObject spot = Make("spawner", position, level);
        spot.tag = "EnemySpawner";
        EnemySpawner spawner = spot.AddComponent<EnemySpawner>();
        spawner.respawnOnGameReset = true;
        spawner.creating = Engine.Prefab(Dressed(Zombie(null)).gameObject);
        spawner.spawnedObject = Dressed(Zombie(spot.transform)).gameObject;
        spawner.spawnedObject.GetComponent<DestructableController>().informSpawner = spawner;
        return spawner;
    }

    static EnemyController Dressed(EnemyController zombie)
    {
        // Child 0 is the first sheet, the body. Its renderer is stored and then switched off.
        zombie.zombieRenderer = zombie.transform.GetChild(0).GetComponent<MeshRenderer>();
        zombie.zombieRenderer.enabled = false;
        return zombie;
    }

    /// <summary>
    /// Shots have no parent and become prefabs. T must have public fields teamId and force, or
    /// GetField gives null and SetValue throws. Both fields are set to 1, the team that Enemy uses.
    /// </summary>
    static GameObject Shot<T>(string name, string sheet) where T : Component
    {
        GameObject shot = Make(name, Vector3.zero);
        CuboldBase cb = shot.AddComponent<CuboldBase>();
        cb.spriteName = sheet;
        shot.AddComponent<MeshFilter>();
        shot.AddComponent<MeshRenderer>().sharedMaterial = material;
        SphereCollider ball = shot.AddComponent<SphereCollider>();
        ball.isTrigger = true;
        ball.radius = 0.3f;
        shot.AddComponent<T>();
        typeof(T).GetField("teamId").SetValue(shot.GetComponent<T>(), 1);
        typeof(T).GetField("force").SetValue(shot.GetComponent<T>(), 1);
        return Engine.Prefab(shot);
    }

    static T Zone<T>(string name, float x) where T : MonoBehaviour
    {
        // A 2 by 2 by 2 trigger whose centre is 1 unit up, so it covers x-1 to x+1 and y 0 to 2 at
        // the given x.
        GameObject zone = Make(name, new Vector3(x, 0, 0), level);
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(2, 2, 2);
        return zone.AddComponent<T>();
    }

    static CollectableItem Item(string name, Vector3 position, int id, bool needKey)
    {
        GameObject item = Make(name, position, level);
        item.AddComponent<BoxCollider>();
        CollectableItem collectable = item.AddComponent<CollectableItem>();
        collectable.ItemID = id;
        collectable.NeedKey = needKey;
        return collectable;
    }

    // The level, along the x axis from the entry point: see the README for where each thing stands.
    static void Level()
    {
        // Assigned first, so every Spawner, Zone and Item below lands under it.
        level = Make("Level", Vector3.zero).transform;
        GameObject floor = Make("floor", Vector3.zero, level);
        floor.layer = 9;
        BoxCollider ground = floor.AddComponent<BoxCollider>();
        // A centre of -0.5 and a height of 1 put the top of this 400 by 400 floor on layer 9 at y
        // 0.
        ground.center = new Vector3(0, -0.5f, 0);
        ground.size = new Vector3(400, 1, 400);
        Make("EntryPoint", Vector3.zero, level);

        // Items 4, 5 and 6 need a key. The storable item, id 0, does not.
        Item("diaper", new Vector3(3, 0.5f, 2), 4, true);
        Item("longhair", new Vector3(5, 0.5f, 2), 5, true);
        Item("club", new Vector3(7, 0.5f, 2), 6, true);
        UnityEngine.Object.Instantiate(Resources.Load("Items/HpCollectable"), new Vector3(-3, 0.5f, 0), Quaternion.identity, level);
        Item("storable", new Vector3(-5, 0.5f, 2), 0, false);

        // Null when the texture file is absent, and the crate pieces and the polygon take it as it
        // is.
        Texture2D texture = (Texture2D)Resources.Load("textures/cubold");
        GameObject crate = Make("crate", new Vector3(10, 0, 3), level);
        crate.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        crate.AddComponent<DestructableController>().CreateParticle = "ParticleEffect1";
        // Two pieces at local y 0 and 0.5, each cut from the same 16 by 8 pixel rect at the
        // texture's origin.
        for (int i = 0; i < 2; i++)
        {
            GameObject piece = Make("piece" + i, new Vector3(0, 0.5f * i, 0), crate.transform);
            piece.transform.localScale = Vector3.one / 16;
            ObjectGen gen = piece.AddComponent<ObjectGen>();
            gen.texture = texture;
            gen.textureSource = new Rect(0, 0, 16, 8);
            gen.DeathParticleSpawn = "ParticleEffect3";
            piece.AddComponent<MeshFilter>();
            piece.AddComponent<MeshRenderer>().sharedMaterial = material;
            DestructionParameter destruction = piece.AddComponent<DestructionParameter>();
            destruction.bounce = 2;
            destruction.randomRotation = true;
            destruction.dyingSpeed = 0.5f;
        }
        GameObject polygon = Make("polygon", new Vector3(0, 0, 20), level);
        polygon.AddComponent<MeshFilter>();
        polygon.AddComponent<PolygonGenerator>().createFrom = texture;

        // The knight head sits at the HeadlessNick zone, both at x -10.
        GameObject head = Make("knight_head", new Vector3(-10, 2, 2), level);
        head.AddComponent<CuboldBase>().spriteName = "knight";
        head.AddComponent<MeshFilter>();
        head.AddComponent<MeshRenderer>().sharedMaterial = material;
        Zone<HeadlessNickSequence>("HeadlessNick", -10).gilHead = head;
        SwitchEvent lever = Zone<SwitchEvent>("Switch", -15);
        lever.bridge = Make("bridge", new Vector3(-15, 0, 3), level);
        // The bridge part is a prefab outside the scene, while the bridge itself is live at x -15.
        lever.part = Engine.Prefab(Make("bridge_part", Vector3.zero));
        // Two door zones: ForestDoor at x -20 and ChurchDoor at -25. Each has its door halves 1
        // unit to either side and 1 unit forward.
        foreach (var (x, church) in new[] { (-20, false), (-25, true) })
        {
            ForrestDoorOpener door = Zone<ForrestDoorOpener>(church ? "ChurchDoor" : "ForestDoor", x);
            door.isChurch = church;
            door.leftDoor = Make("leftDoor", new Vector3(-1, 0, 1), door.transform);
            door.rightDoor = Make("rightDoor", new Vector3(1, 0, 1), door.transform);
        }
        Zone<EndDialog>("King", -30);
        Zone<SwitchBackgroundMusic>("ToMainTheme", -35).ToMainTheme = true;
        Zone<SwitchBackgroundMusic>("ToWoodsTheme", -38).ToWoodsTheme = true;
        Zone<SwitchBackgroundMusic>("ToCastleTheme", -41).toCastleTheme = true;
        Zone<ChangeCameraOffeset>("CameraCorner", -45).NewRotation = new Vector3(20, 45, 0);

        // Enemies stand every 15 units from x 20 to x 80. Skippy, the orc and the shroom end with
        // weapon_1 and get a weapon trigger. The plant and the gargoyle have one sheet each and
        // get none.
        Enemy("skippy", new Vector3(20, 0, 0), level, null, null, false,
            "skippy_base_1", "skippy_head_1", "skippy_feet_1", "skippy_hand_1", "weapon_1").gameObject.AddComponent<SimpleEnemyController>();
        Enemy("orc", new Vector3(35, 0, 0), level, "skippy_hand_1", "club", true,
            "skippy_base_pump", "skippy_head_1", "skippy_hand_1", "weapon_1").gameObject.AddComponent<EnemyControllerOrc>()
            .spawningAttackParticle = (GameObject)Resources.Load("particles/ParticleEffect2");
        Enemy("shroom", new Vector3(50, 0, 0), level, "skippy_head_shroom", "head_shroom", true,
            "shroom_1", "skippy_head_shroom", "weapon_1").gameObject.AddComponent<EnemyControllerShroom>()
            .attackParticle = (GameObject)Resources.Load("particles/ParticleEffect3");
        Enemy("plant", new Vector3(65, 0, 0), level, null, null, false, "zombieplant").gameObject
            .AddComponent<EnemyControllerPlant>().projectile_object = Shot<WeaponProjectile>("seed", "plant_seed");
        Enemy("gargoyle", new Vector3(80, 0, 0), level, null, null, true, "gargoyle_1").gameObject
            .AddComponent<GargoyleController>().fire_object = Shot<WeaponProjectileFire>("fire", "gargoyle_fire");

        // The group holds the two live zombies of the spawners at x 95 and 98. The spawner at 115
        // stays outside it.
        GroupAi group = Make("ZombieGroup", Vector3.zero, level).AddComponent<GroupAi>();
        group.Ais = new[] { 95, 98 }.Select(x => Spawner(new Vector3(x, 0, 0)).spawnedObject.GetComponent<EnemyController>()).ToList();
        Spawner(new Vector3(115, 0, 0));
    }
}
