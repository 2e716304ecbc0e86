/*
 * Runs one end-to-end check per job against the example scene, driving the game only through the
 * calls a player or the host could make. Each test calls Play.Start, which returns the GameSystem,
 * and then advances time with Frames, Press or Until. Until takes a condition and a frame limit,
 * and its result is asserted as a deadline. Play.Frame and Play.MeshOf are compared with
 * Assert.Same, so a part must show the very mesh object that belongs to the named sheet frame, not
 * just an equal copy. Positions along the level are set by x with Play.Put.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of shared/JOBS.md, run from the scene the example builds.
public class JobTests
{
    /// <summary>
    /// Searching the log for "rror" rather than "Error" catches both "Error" and "error" in one
    /// check.
    /// </summary>
    [Fact]
    public void J1_GameStartLoadsTheSheetsPlaysTheCastleThemeAndFollowsThePlayer()
    {
        GameSystem gs = Play.Start();
        string log = Play.Log.ToString();
        Assert.Contains("loading SpriteSheet Database ...", log);
        Assert.Contains("Finished!", log);
        Assert.DoesNotContain("rror", log);
        Assert.DoesNotContain("Exception", log);
        Assert.True(gs.soundSystem.CastleIntro.isPlaying);
        Play.Put(Play.Player, 5);
        Play.Frames(1);
        // The last argument of Assert.Equal is the number of decimal places. The player is put at
        // x 5 from the origin (J23), and after one frame the anchor stands at 0.5, a tenth of that
        // 5-unit gap. The camera itself sits 12 units behind the anchor along local z.
        Assert.Equal(0.5f, gs.CameraAnchor.transform.position.x, 3);
        Assert.Equal(-12, Camera.main.transform.localPosition.z);
    }

    /// <summary>
    /// Going from the asserts, the intro shows the logos with the game inactive and the HUD hidden.
    /// After 600 frames it has typed the story, and holding Jump for 60 frames moves the first page
    /// from (0, 3.5, 8) to (6.342, 3.48, 8.12).
    /// </summary>
    [Fact]
    public void J2_TheIntroTellsTheStoryWaitsForTheReaderAndStartsTheGame()
    {
        GameSystem gs = Play.Start(intro: true);
        TextBoxController box = gs.processQueueManager.mainTextBox;
        Assert.True(gs.ug_logo.activeSelf && gs.logo_8.activeSelf);
        Assert.False(gs.gameActive || gs.groupUI.gameObject.activeSelf);
        Play.Frames(600);
        Assert.StartsWith("Unsere Geschichte", box.fill.text);
        Assert.Equal(new Vector3(0, 3.5f, 8), gs.introPage1.transform.localPosition);
        Play.Press("Jump", 60);
        Assert.Equal(new Vector3(6.342f, 3.48f, 8.12f), gs.introPage1.transform.localPosition);
        Assert.True(Play.Until(() => box.fill.text.StartsWith("B"), 100));
        Play.Press("Jump");
        Assert.EndsWith("gar nie nicht ...", box.fill.text);
        // Jump is pressed on every 15th of up to 3000 frames so that each page and the start menu
        // get a key. The flag menu records that the start menu was seen at least once before the
        // game became active.
        bool menu = false;
        for (int i = 0; i < 3000 && !gs.gameActive; i++)
        {
            menu |= gs.startMenue.activeSelf;
            Play.Press(i % 15 == 0 ? "Jump" : "none");
        }
        Assert.True(gs.gameActive && menu && gs.groupUI.gameObject.activeSelf);
        Assert.StartsWith("Wache2", box.fill.text);
        Assert.NotNull(Play.Find("ParticleEffect1(Clone)"));
        Play.Frames(150);
        Assert.True(gs.soundSystem.CastleIntro.isPlaying || gs.soundSystem.CastleLoop.isPlaying);
        Assert.False(gs.ug_logo.activeSelf || gs.logo_1.activeSelf || gs.introPage1.activeSelf || gs.knight_1.activeSelf);
    }

    /// <summary>
    /// The frame f1 of cubold_base_1 becomes a mesh 16 units wide, centred on x and standing on y
    /// 0, 4 deep, with two submeshes. Its uv covers a quarter of the sheet's width in the top
    /// quarter, since uv y counts up from the bottom.
    /// </summary>
    [Fact]
    public void J3_EachSheetFrameBecomesAVoxelMeshOfItsRect()
    {
        GameSystem gs = Play.Start();
        FrameSheet sheet = gs.getFrameSheet("cubold_base_1");
        Mesh mesh = Play.Frame("cubold_base_1", "f1");
        Assert.Equal(16, mesh.vertices.Length);
        Assert.Equal(2, mesh.subMeshCount);
        Assert.Equal((-8f, 8f), (mesh.vertices.Min(v => v.x), mesh.vertices.Max(v => v.x)));
        Assert.Equal((0f, 16f), (mesh.vertices.Min(v => v.y), mesh.vertices.Max(v => v.y)));
        Assert.Equal((-2f, 2f), (mesh.vertices.Min(v => v.z), mesh.vertices.Max(v => v.z)));
        Assert.Equal((0.25f, 0.5f), (mesh.uv.Min(v => v.x), mesh.uv.Max(v => v.x)));
        Assert.Equal((0.75f, 1f), (mesh.uv.Min(v => v.y), mesh.uv.Max(v => v.y)));
        // f0 carries a top fixpoint at (8, 16), and f1 answers (0, 0) for the same name. An
        // unknown sheet name gives null.
        Assert.Equal(new IntVector2(8, 16), sheet.GetFrame("f0").GetFixpoint("top"));
        Assert.Equal(new IntVector2(0, 0), sheet.GetFrame("f1").GetFixpoint("top"));
        Assert.Equal(2, sheet.getAnimation("walk").getFrameCount());
        Assert.NotNull(gs.GetFrameMesh("weapon_4", "iddle1"));
        Assert.Null(gs.getFrameSheet("nothing"));
    }

    [Fact]
    public void J4_LevelPiecesShareTheMeshMadeFromTheirSprite()
    {
        Play.Start();
        GameObject a = Play.Find("piece0"), b = Play.Find("piece1");
        Assert.Equal(16, Play.MeshOf(a).vertices.Length);
        // Assert.Same proves the two pieces hold one shared mesh object rather than two equal
        // meshes.
        Assert.Same(Play.MeshOf(a), Play.MeshOf(b));
        Assert.Same(a.GetComponent<ObjectGen>().texture, a.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);

        // A piece with no renderer gets one; a finer texture keeps the depth centred.
        ObjectGen bare = new GameObject("bare").AddComponent<ObjectGen>();
        bare.texture = a.GetComponent<ObjectGen>().texture;
        bare.textureSource = new Rect(0, 0, 8, 8);
        bare.textureScaling = 2;
        bare.depth = 4;
        Play.Frames(1);
        Assert.Same(bare.texture, bare.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
        Assert.Equal((-1f, 1f), (Play.MeshOf(bare.gameObject).vertices.Min(v => v.z), Play.MeshOf(bare.gameObject).vertices.Max(v => v.z)));
    }

    /// <summary>
    /// Only the mesh's shape is checked here: two submeshes, 16 vertices and a right edge at x 64.
    /// </summary>
    [Fact]
    public void J5_APolygonGeneratorMakesATwoPartMeshOfTheOpaquePixels()
    {
        Play.Start();
        Mesh mesh = Play.MeshOf(Play.Find("polygon"));
        Assert.Equal(2, mesh.subMeshCount);
        Assert.Equal(16, mesh.vertices.Length);
        Assert.Equal(64, mesh.vertices.Max(v => v.x));
    }

    [Fact]
    public void J6_CuboldAnimationStepsLoopsAndSwitchesToTheNextOne()
    {
        GameSystem gs = Play.Start();
        CuboldController plant = Play.Find("plant").GetComponent<CuboldController>();
        GameObject part = plant.transform.GetChild(0).gameObject;
        // walk is expected to alternate f0 and f1. It reaches f1 within 6 frames and is back on f0
        // six frames later, so it loops.
        plant.changeAnimation("walk");
        Assert.Same(Play.Frame("zombieplant", "f0"), Play.MeshOf(part));
        Assert.True(Play.Until(() => Play.MeshOf(part) == Play.Frame("zombieplant", "f1"), 6));
        Play.Frames(6);
        Assert.Same(Play.Frame("zombieplant", "f0"), Play.MeshOf(part));
        // After setNextAnimation, 12 frames later the part shows f1 of zombieplant. That result is
        // taken as the hand-over from walk to jump.
        plant.setNextAnimation("jump");
        Play.Frames(12);
        Assert.Same(Play.Frame("zombieplant", "f1"), Play.MeshOf(part));
        Assert.Same(part.GetComponent<MeshRenderer>().sharedMaterial.mainTexture, Resources.Load("textures/cubold"));

        // ChangeObject must swap the sheet but keep the renderer's material object, which the test
        // keeps a reference to before the call.
        Material own = part.GetComponent<MeshRenderer>().sharedMaterial;
        part.GetComponent<CuboldBase>().ChangeObject("gargoyle_1");
        Play.Frames(6);
        Assert.Same(Play.Frame("gargoyle_1", "f1"), Play.MeshOf(part));
        Assert.Same(own, part.GetComponent<MeshRenderer>().sharedMaterial);

        CuboldController player = Play.Player.GetComponent<CuboldController>();
        player.hair.gameObject.SetActive(true);
        Input.SetAxis("Horizontal", 1);
        // While walking, the hair must show the frame of hair_3 with the same name as the head's
        // current frame. It is checked once for f1 and once for f0.
        foreach (string f in new[] { "f1", "f0" })
        {
            Assert.True(Play.Until(() => Play.MeshOf(player.head.gameObject) == Play.Frame("cubold_head_1", f), 10));
            Assert.Same(Play.Frame("hair_3", f), Play.MeshOf(player.hair.gameObject));
        }
        Input.SetAxis("Horizontal", 0);

        // A jump value of 16 lifts the head above y 10 within 2 frames. Twenty frames later it is
        // back at its rest height of 4.
        CuboldBase head = Play.Player.transform.GetChild(1).GetComponent<CuboldBase>();
        head.AddJumpVal(16);
        Play.Frames(2);
        Assert.True(head.transform.localPosition.y > 10);
        Play.Frames(20);
        Assert.Equal(4, head.transform.localPosition.y);
    }

    [Fact]
    public void J7_ThePlayerWalksTurnsAndJumps()
    {
        GameSystem gs = Play.Start();
        GameObject p = Play.Player;
        CuboldController c = p.GetComponent<CuboldController>();
        // At full axis the player covers 3 units in 30 frames and back again. The y rotation is 0
        // when facing right and 180 when facing left.
        Input.SetAxis("Horizontal", 1);
        Play.Frames(30);
        Assert.Equal(3, p.transform.position.x, 1);
        Assert.Equal(0, p.transform.rotation.eulerAngles.y, 1);
        Input.SetAxis("Horizontal", -1);
        Play.Frames(30);
        Assert.Equal(0, p.transform.position.x, 1);
        Assert.Equal(180, p.transform.rotation.eulerAngles.y, 1);
        Input.SetAxis("Horizontal", 0);
        // A short push up then release switches the torso to f1, and a push down switches it back
        // to f0.
        Input.SetAxis("Vertical", 1);
        Play.Frames(5);
        Input.SetAxis("Vertical", 0);
        Play.Frames(5);
        Assert.Same(Play.Frame("cubold_base_1", "f1"), Play.MeshOf(c.torso.gameObject));
        Input.SetAxis("Vertical", -1);
        Play.Frames(5);
        Input.SetAxis("Vertical", 0);
        Play.Frames(5);
        Assert.Same(Play.Frame("cubold_base_1", "f0"), Play.MeshOf(c.torso.gameObject));

        // In the air the footstep emission is 0. After landing it returns to 2, and the head's
        // local height goes above its rest value of 4 during the jump.
        Play.Press("Jump", 10);
        Assert.True(p.transform.position.y > 0.5f);
        Assert.Equal(0, c.footsteps.emissionRate);
        float highest = 0;
        for (int i = 0; i < 60; i++)
        {
            Play.Frames(1);
            highest = System.Math.Max(highest, c.head.transform.localPosition.y);
        }
        Assert.True(highest > 4);
        Assert.Equal(0, p.transform.position.y, 1);
        Assert.Equal(2, c.footsteps.emissionRate);
    }

    /// <summary>
    /// From x 18.4 a 16-frame Fire1 swing takes skippy down to 1 hp. With the weapon's object
    /// inactive, Fire1 must neither move the weapon from its rest position nor set isAttacking.
    /// </summary>
    [Fact]
    public void J8_TheSwingOfTheWeaponHurtsAnEnemyButNotWithTheWeaponPutAway()
    {
        Play.Start();
        GameObject p = Play.Player, skippy = Play.Find("skippy");
        Play.Put(p, 18.4f);
        Play.Press("Fire1", 16);
        Assert.Equal(1, skippy.GetComponent<CuboldController>().hp);
        Play.Frames(40);
        GameObject weapon = p.GetComponent<CuboldController>().activeWeapon;
        Vector3 rest = weapon.transform.localPosition;
        weapon.SetActive(false);
        Play.Press("Fire1", 5);
        Assert.Equal(rest, weapon.transform.localPosition);
        Assert.False(weapon.GetComponent<WeaponTrigger>().isAttacking);
    }

    [Fact]
    public void J9_CancelPausesAndTheMenuResumesOrQuits()
    {
        GameSystem gs = Play.Start();
        PauseMenue menu = gs.pauseMenue;
        // Pausing sets timeScale to 0 and moves the background mixer wholly to the second
        // snapshot, with weights { 0, 1 }. Resuming moves it back to { 1, 0 }.
        Play.Press("Cancel");
        Assert.True(gs.gamePaused && menu.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(new float[] { 0, 1 }, gs.soundSystem.backgroundMixer.weights);
        // S and UpArrow move the selection between continue (0) and quit (1). Each move swaps
        // which outline gets the select colour.
        Play.Press("S");
        Assert.Equal(1, menu.selection);
        Assert.Equal((menu.outlineColorSelect, menu.outlineColorDeselect), (menu.quitOutline.color, menu.continueOutline.color));
        Play.Press("UpArrow");
        Assert.Equal((menu.outlineColorSelect, menu.outlineColorDeselect), (menu.continueOutline.color, menu.quitOutline.color));
        Play.Press("Jump");
        Assert.False(gs.gamePaused || menu.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(new float[] { 1, 0 }, gs.soundSystem.backgroundMixer.weights);
        // Two presses of Cancel pause and then resume, so the game ends unpaused. The next Cancel,
        // DownArrow and Fire1 choose quit from a fresh pause.
        Play.Press("Cancel");
        Play.Press("Cancel");
        Assert.False(gs.gamePaused);
        Play.Press("Cancel");
        Play.Press("DownArrow");
        Play.Press("Fire1");
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void J10_UsingItemsChangesThePartsAndTheHud()
    {
        // Walking up from x 3 picks up an item, and Fire3 wears it. The cloth part appears, the
        // princess group reads 50% and bone reads 100%, and the item's object named diaper is
        // gone.
        GameSystem gs = Play.Start();
        GameObject p = Play.Player;
        CuboldController c = p.GetComponent<CuboldController>();
        Play.Put(p, 3);
        Input.SetAxis("Vertical", 1);
        Play.Frames(15);
        Input.SetAxis("Vertical", 0);
        Play.Press("Fire3", 2);
        Assert.True(c.cloth.gameObject.activeSelf);
        Assert.Equal("50%", gs.groupUI.princessText.text);
        Assert.Equal("100%", gs.groupUI.boneText.text);
        Assert.Null(Play.Find("diaper"));

        // A pumpkin made on the fly with ItemID 2 and NeedKey is placed beside the player. Using
        // it is expected to give 6 heart containers, bone 60%, fresh 40% and a torso of
        // skippy_base_pump in either frame.
        GameObject pumpkin = new GameObject("pumpkin");
        pumpkin.AddComponent<BoxCollider>();
        pumpkin.AddComponent<CollectableItem>().ItemID = 2;
        pumpkin.GetComponent<CollectableItem>().NeedKey = true;
        pumpkin.transform.position = p.transform.position + new Vector3(0.8f, 0.5f, 0);
        Play.Frames(2);
        Play.Press("Fire3", 8);
        Assert.Equal(6, Play.Containers);
        Assert.Equal(("60%", "40%"), (gs.groupUI.boneText.text, gs.groupUI.freshText.text));
        Assert.Contains(Play.MeshOf(c.torso.gameObject), new[] { Play.Frame("skippy_base_pump", "f0"), Play.Frame("skippy_base_pump", "f1") });
    }

    [Fact]
    public void J11_DamageFlashesKnocksBackAndKillsAnEnemy()
    {
        Play.Start();
        GameObject orc = Play.Find("orc");
        DestructableController d = orc.GetComponent<DestructableController>();
        d.DropHealth = 1000;
        // Two hits of 1 leave the orc at 1 hp and push it upward. A third hit after 40 more frames
        // kills it.
        d.TakeDamage(1, orc.transform.position + Vector3.left, 2);
        d.TakeDamage(1, orc.transform.position + Vector3.left, 2);
        Assert.Equal(1, orc.GetComponent<CuboldController>().hp);
        Assert.True(orc.GetComponent<Rigidbody>().velocity.y > 0);
        Play.Frames(1);
        // One frame after a hit, the first part's material colour is no longer white, which is the
        // damage flash.
        Assert.NotEqual(Color.white, orc.transform.GetChild(0).GetComponent<MeshRenderer>().material.color);
        Play.Frames(40);
        d.TakeDamage(1, orc.transform.position + Vector3.left, 1);
        Play.Frames(1);
        // On death the orc loses its controller, agent, rigidbody and collider, and a particle and
        // a health pickup appear at its x. Its club stays as a collectable that needs a key, with
        // ID 3 and an enabled sphere collider.
        Assert.True(orc.GetComponent<EnemyControllerOrc>() == null && orc.GetComponent<NavMeshAgent>() == null);
        Assert.True(orc.GetComponent<Rigidbody>() == null && orc.GetComponent<BoxCollider>() == null);
        Assert.True(Play.Near("ParticleEffect1(Clone)", orc.transform.position.x));
        Assert.True(Play.Near("HpCollectable(Clone)", orc.transform.position.x));
        CollectableItem club = orc.GetComponentsInChildren<CollectableItem>().Single();
        Assert.True(club.NeedKey && club.ItemID == 3 && club.GetComponent<SphereCollider>().enabled);
        // The head is thrown up as a DyingObject and is gone within 260 frames, while the club
        // keeps its ID.
        GameObject head = orc.transform.GetChild(1).gameObject;
        Assert.NotNull(head.GetComponent<DyingObject>());
        Assert.True(head.GetComponent<Rigidbody>().velocity.y > 0);
        Play.Frames(260);
        Assert.True(head == null);
        Assert.Equal(3, club.ItemID);
    }

    /// <summary>
    /// A crate hit once hands each piece its destruction parameters: the particle ParticleEffect3
    /// and a dying speed of 0.5. Each piece is thrown up faster than 2, is gone within 200 frames
    /// and leaves that particle near x 10.
    /// </summary>
    [Fact]
    public void J11_ADestroyedCrateThrowsItsPiecesWithTheirDestructionParameters()
    {
        Play.Start();
        GameObject crate = Play.Find("crate"), piece = Play.Find("piece0");
        crate.GetComponent<DestructableController>().TakeDamage(1, crate.transform.position, 1);
        DyingObject dying = piece.GetComponent<DyingObject>();
        Assert.Equal(("ParticleEffect3", 0.5f), (dying.DeathParticleSpawn, dying.dyingSpeed));
        Assert.True(piece.GetComponent<Rigidbody>().velocity.y > 2);
        Assert.True(Play.Until(() => piece == null, 200));
        Assert.True(Play.Near("ParticleEffect3(Clone)", 10));
    }

    [Fact]
    public void J12_LosingTheLastHeartResetsTheGame()
    {
        GameSystem gs = Play.Start();
        GameObject p = Play.Player;
        // Starting from 3 hearts, Decrease(2) and one hit empty the bar. The player is hidden and
        // a clone named player(Clone) plays the dying.
        gs.lifeBar.Decrease(2);
        p.GetComponent<DestructableController>().TakeDamage(1, p.transform.position + Vector3.left, 1);
        Assert.False(p.activeSelf);
        GameObject copy = Play.Find("player(Clone)");
        Play.Frames(1);
        Assert.NotNull(copy.transform.GetChild(0).GetComponent<DyingObject>());
        // About 150 frames after death the music is off. The player comes back within 10 more
        // frames, with the screen fully faded, at z -2 and with 2 hearts. 160 frames later the
        // fade is gone, the castle intro plays and the camera anchor is pitched 20 degrees.
        Play.Frames(148);
        Assert.False(gs.soundSystem.CastleIntro.isPlaying || gs.soundSystem.CastleLoop.isPlaying);
        Assert.True(Play.Until(() => p.activeSelf, 10));
        Assert.Equal(1, gs.FadePanel.canvasRenderer.GetAlpha());
        Assert.Equal(-2, p.transform.position.z, 2);
        Assert.Equal(2, gs.lifeBar.GetDisplayedHp());
        Play.Frames(160);
        Assert.Equal(0, gs.FadePanel.canvasRenderer.GetAlpha());
        Assert.True(gs.soundSystem.CastleIntro.isPlaying);
        Assert.Equal(20, gs.CameraAnchor.transform.rotation.eulerAngles.x, 1);
    }

    [Fact]
    public void J13_ASimpleEnemyHuntsAndAttacks()
    {
        // With the player at x 12, skippy moves left of 19.5 within 20 frames and takes a heart
        // within 200.
        GameSystem gs = Play.Start();
        GameObject skippy = Play.Find("skippy");
        Play.Put(Play.Player, 12);
        Play.Frames(20);
        Assert.True(skippy.transform.position.x < 19.5f);
        Assert.True(Play.Until(() => gs.lifeBar.GetDisplayedHp() < 3, 200));
    }

    [Fact]
    public void J13_AZombieHidesUntilNearThenHuntsWithItsAgentAndAttacks()
    {
        GameSystem gs = Play.Start();
        // The last spawner tagged EnemySpawner holds the zombie used here. Its renderer stays off
        // until the player reaches x 110.
        EnemyController zombie = GameObject.FindGameObjectsWithTag("EnemySpawner").Last().GetComponent<EnemySpawner>().spawnedObject.GetComponent<EnemyController>();
        Assert.False(zombie.zombieRenderer.enabled);
        Play.Put(Play.Player, 110);
        Play.Frames(2);
        Assert.True(zombie.zombieRenderer.enabled);
        Play.Frames(30);
        // Assert.False on Until means the zombie must not show f1 of zombie_1 in the next 40
        // frames. Then its agent switches on within 100 frames and it closes in left of x 114.
        Assert.False(Play.Until(() => Play.MeshOf(zombie.transform.GetChild(0).gameObject) == Play.Frame("zombie_1", "f1"), 40));
        Assert.True(Play.Until(() => zombie.GetComponent<NavMeshAgent>().enabled, 100));
        Play.Frames(30);
        Assert.True(zombie.transform.position.x < 114);
        Assert.True(Play.Until(() => gs.lifeBar.GetDisplayedHp() < 3, 300));
    }

    [Fact]
    public void J13_AnOrcAttacksWithItsParticle()
    {
        // From x 33.5 the orc's attack particle appears near x 34 within 100 frames, and a heart
        // is lost within 50 more.
        GameSystem gs = Play.Start();
        Play.Put(Play.Player, 33.5f);
        Assert.True(Play.Until(() => Play.Near("ParticleEffect2(Clone)", 34), 100));
        Assert.True(Play.Until(() => gs.lifeBar.GetDisplayedHp() < 3, 50));
    }

    [Fact]
    public void J13_AShroomWakesJumpsAtThePlayerAndSlams()
    {
        GameSystem gs = Play.Start();
        GameObject shroom = Play.Find("shroom");
        // The shroom's slam particle near x 50 and the lost heart come within 40 and 10 frames.
        // Once the player steps back to 44, the shroom is expected to leap above y 1 and land left
        // of 49.9.
        Play.Put(Play.Player, 47);
        Assert.True(Play.Until(() => Play.Near("ParticleEffect3(Clone)", 50), 40));
        Assert.True(Play.Until(() => gs.lifeBar.GetDisplayedHp() < 3, 10));
        Play.Put(Play.Player, 44);
        Assert.True(Play.Until(() => shroom.transform.position.y > 1, 400));
        Assert.True(shroom.transform.position.x < 49.9f);
    }

    [Fact]
    public void J13_APlantWakesAndShoots()
    {
        Play.Start();
        // With the player at x 58 a seed appears within 40 frames at x 65, rounded to whole units.
        Play.Put(Play.Player, 58);
        Assert.True(Play.Until(() => Play.Find("seed(Clone)") != null, 40));
        Assert.Equal(65, Play.Find("seed(Clone)").transform.position.x, 0);
    }

    [Fact]
    public void J13_AGargoyleWandersAroundItsStartAndBreathesFireNearThePlayer()
    {
        Play.Start();
        GameObject gargoyle = Play.Find("gargoyle");
        NavMeshAgent agent = gargoyle.GetComponent<NavMeshAgent>();
        // The gargoyle's agent starts within 5 frames with a destination no more than 5 units from
        // (80, 0, 0). Fire only appears once the player stands 3 units to its left.
        Assert.True(Play.Until(() => agent.enabled, 5));
        Assert.True(Vector3.Distance(agent.destination, new Vector3(80, 0, 0)) <= 5);
        Assert.Null(Play.Find("fire(Clone)"));
        Play.Put(Play.Player, gargoyle.transform.position.x - 3);
        Assert.True(Play.Until(() => Play.Find("fire(Clone)") != null, 20));
        Play.Frames(110);
        // After 110 frames no more than one fire projectile may exist at once.
        Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(WeaponProjectileFire)).Length <= 1);
    }

    [Fact]
    public void J14_AProjectileArcsToWhereThePlayerStoodAndHurtsOnHit()
    {
        GameSystem gs = Play.Start();
        // A seed made by hand at (3, 2, 0) must rise above 2.5 before it is destroyed. Within 200
        // frames it takes one heart, leaving 2 of 3.
        GameObject seed = UnityEngine.Object.Instantiate(Play.Find("plant").GetComponent<EnemyControllerPlant>().projectile_object, new Vector3(3, 2, 0), Quaternion.identity);
        float highest = 0;
        Assert.True(Play.Until(() => { highest = seed ? System.Math.Max(highest, seed.transform.position.y) : highest; return seed == null; }, 200));
        Assert.True(highest > 2.5f);
        Assert.Equal(2, gs.lifeBar.GetDisplayedHp());
    }

    [Fact]
    public void J15_TheClosestZombieOfAGroupHuntsAndTheOthersFollow()
    {
        GameSystem gs = Play.Start();
        // Ais[0] is the zombie nearer to x 90 and Ais[1] the farther one. Each check waits 31
        // frames before reading the private aiAction field.
        GroupAi group = Play.Find("ZombieGroup").GetComponent<GroupAi>();
        EnemyController near = group.Ais[0], far = group.Ais[1];
        Play.Put(Play.Player, 90);
        Play.Frames(31);
        Assert.Equal((AI_ACTION.AI_HUNTING, AI_ACTION.AI_FOLLOW), (Play.Field<AI_ACTION>(near, "aiAction"), Play.Field<AI_ACTION>(far, "aiAction")));
        Play.Put(Play.Player, 0);
        Play.Frames(31);
        Assert.Equal((AI_ACTION.AI_IDDLE, AI_ACTION.AI_IDDLE), (Play.Field<AI_ACTION>(near, "aiAction"), Play.Field<AI_ACTION>(far, "aiAction")));
        // After the near zombie is killed it drops out of the group's list. With gameActive false,
        // the far one stays idle even with the player at x 96.
        near.GetComponent<DestructableController>().TakeDamage(5, Vector3.zero, 1);
        gs.gameActive = false;
        Play.Put(Play.Player, 96);
        Play.Frames(31);
        Assert.Single(group.Ais);
        Assert.Equal(AI_ACTION.AI_IDDLE, Play.Field<AI_ACTION>(far, "aiAction"));
    }

    [Fact]
    public void J16_ResetMakesADeadSpawnersEnemyAgainAndHealsALivingOne()
    {
        GameSystem gs = Play.Start();
        // Spawner 2's enemy is killed and spawner 0's is hurt to 1 hp and moved to x 60 before
        // resetGame.
        EnemySpawner[] spawners = GameObject.FindGameObjectsWithTag("EnemySpawner").Select(s => s.GetComponent<EnemySpawner>()).ToArray();
        GameObject dead = spawners[2].spawnedObject, living = spawners[0].spawnedObject;
        dead.GetComponent<DestructableController>().TakeDamage(5, Vector3.zero, 1);
        living.GetComponent<CuboldController>().hp = 1;
        Play.Put(living, 60);
        gs.processQueueManager.resetGame();
        Play.Frames(2);
        // After the reset, spawner 2 has made a new enemy under itself that reports back to it.
        // The living enemy is back at x 95 with 2 hp.
        Assert.True(dead == null);
        GameObject made = spawners[2].spawnedObject;
        Assert.Same(spawners[2].transform, made.transform.parent);
        Assert.Same(spawners[2], made.GetComponent<DestructableController>().informSpawner);
        Assert.NotNull(made.GetComponent<EnemyController>());
        Assert.Equal(95, living.transform.position.x, 1);
        Assert.Equal(2, living.GetComponent<CuboldController>().hp);
    }

    [Fact]
    public void J17_CollectablesHealBounceSpinAndComeInRange()
    {
        GameSystem gs = Play.Start();
        // The health pickup and the storable exist from the start, with a particle near x -3. The
        // pickup must bob above y 0.8 within 120 frames and the storable must turn.
        GameObject life = Play.Find("HpCollectable(Clone)"), storable = Play.Find("storable");
        Assert.True(Play.Near("ParticleEffect3(Clone)", -3));
        Assert.NotNull(storable.transform.GetChild(0).GetComponent<ParticleSystem>());
        Quaternion turned = storable.transform.rotation;
        Assert.True(Play.Until(() => life.transform.position.y > 0.8f, 120));
        Assert.NotEqual(turned, storable.transform.rotation);
        // With one heart lost, stepping onto the pickup at x -2.2 destroys it and brings the bar
        // back to 3.
        gs.lifeBar.Decrease(1);
        Play.Frames(60);
        Play.Put(Play.Player, -2.2f);
        Play.Frames(2);
        Assert.True(life == null);
        Assert.Equal(3, gs.lifeBar.GetDisplayedHp());

        CollectItemUI ui = gs.collectItemUI;
        // Walking up at x 5 shows the item icon for longhair, placed at a screen position other
        // than zero. Going back to x 0 hides it, and the useable item becomes null.
        Play.Put(Play.Player, 5);
        Input.SetAxis("Vertical", 1);
        Play.Frames(15);
        Input.SetAxis("Vertical", 0);
        Assert.True(ui.img.enabled);
        Assert.Equal("longhair", ui.GetUseableItem().name);
        Assert.NotEqual(default, ui.GetComponent<RectTransform>().anchoredPosition);
        Play.Put(Play.Player, 0);
        Play.Frames(1);
        Assert.False(ui.img.enabled);
        Assert.Null(ui.GetUseableItem());
    }

    [Fact]
    public void J18_TheHudShowsHeartsGroupsAndTheMenuSelection()
    {
        GameSystem gs = Play.Start();
        LifeBarController life = gs.lifeBar;
        // SetMaxHp(5) makes 5 containers, and Increase(2) from 3 fills all 5. Decrease(4) returns
        // false and leaves one full heart; Decrease(1) returns true as the bar empties.
        life.SetMaxHp(5);
        Assert.Equal(5, Play.Containers);
        life.Increase(2);
        Assert.Equal(5, life.GetDisplayedHp());
        Assert.False(life.Decrease(4));
        Assert.Equal(1, life.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("h_")));
        Assert.True(life.Decrease(1));

        GroupUIController group = gs.groupUI;
        // A group at 0 is shown as "-   ", a dash and three spaces, in both fill and outline. A
        // princess value of 0 hides the princess group and 50 shows it.
        group.updateValues(0, 40, 60, 0);
        Assert.Equal(("-   ", "40%", "60%"), (group.boneOutline.text, group.freshOutline.text, group.rottenOutline.text));
        Assert.False(group.princessAll.activeSelf);
        group.updateValues(100, 0, 0, 50);
        Assert.True(group.princessAll.activeSelf);
        Assert.Equal(("100%", "-   ", "50%"), (group.boneText.text, group.freshText.text, group.princessOutline.text));

        // select(1) gives the quit fill the select colour and the continue fill the deselect
        // colour. The continue outline's red is expected between 0.1 and 0.2.
        gs.pauseMenue.select(1);
        Assert.Equal((gs.pauseMenue.fillColorSelect, gs.pauseMenue.fillColorDeselect), (gs.pauseMenue.quitFill.color, gs.pauseMenue.continueFill.color));
        Assert.InRange(gs.pauseMenue.continueOutline.color.r, 0.1f, 0.2f);
    }

    [Fact]
    public void J19_TheQueueRunsItsStepsInOrderAndTheTextBoxTypes()
    {
        GameSystem gs = Play.Start();
        ProcessQueueManager queue = gs.processQueueManager;
        TextBoxController box = queue.mainTextBox;
        GameObject thing = new GameObject("thing");
        // The steps are queued at once but must run one after another. The first step is
        // FadeScreenOut.
        queue.FadeScreenOut(0.5f);
        queue.ChangeGameState(false);
        queue.MoveObject(thing, new Vector3(0, 2, 0), 0.2f, 2);
        queue.InsertText("", "Hallo", 0, true);
        queue.WaitForKey();
        queue.ActivateObject(thing, false);
        queue.FadeScreenIn(0.5f, true);
        Play.Frames(12);
        // Twelve frames in, the fade is half done and character input is still on, so
        // ChangeGameState has not run yet.
        Assert.InRange(gs.FadePanel.canvasRenderer.GetAlpha(), 0.3f, 0.6f);
        Assert.True(gs.characterInput);
        Play.Frames(20);
        // After 20 more frames input is off and the box types one letter at a time. The outline
        // shows "Ha" 3 frames after the fill showed "H".
        Assert.False(gs.characterInput);
        Assert.True(box.IsOpen());
        Assert.Equal("H", box.fill.text);
        Play.Frames(3);
        Assert.Equal("Ha", box.outline.text);
        Assert.True(thing.transform.position.y > 0);
        // The first Jump completes the text and the next one closes the box. By then the move has
        // reached (0, 2, 0), but the object stays active until WaitForKey gets its own Jump.
        Play.Press("Jump");
        Assert.Equal("Hallo", box.fill.text);
        Play.Press("Jump", 10);
        Assert.False(box.IsOpen());
        Assert.True(thing.activeSelf);
        Assert.Equal(new Vector3(0, 2, 0), thing.transform.position);
        Play.Press("Jump", 2);
        Assert.False(thing.activeSelf);
        Play.Frames(30);
        Assert.Equal(0, gs.FadePanel.canvasRenderer.GetAlpha());
    }

    [Fact]
    public void J20_TheHeadlessKnightPleadsOnce()
    {
        // At x -9.5 the knight's scene takes control within 2 frames and turns the camera to
        // knight_head. The camera returns to the player after the reader has gone on.
        GameSystem gs = Play.Start();
        Play.Put(Play.Player, -9.5f);
        Play.Frames(2);
        Assert.False(gs.characterInput);
        Play.Frames(80);
        Assert.Same(Play.Find("knight_head").transform, gs.cameraTarget);
        Assert.True(Play.Until(() => gs.processQueueManager.mainTextBox.IsDone(), 300));
        Assert.StartsWith("Oh, good day sire!", gs.processQueueManager.mainTextBox.fill.text);
        Play.Press("Jump", 80);
        Assert.True(gs.characterInput);
        Assert.Same(Play.Player.transform, gs.cameraTarget);
        // Leaving to x 0 and coming back must not start the scene again, so input stays on.
        Play.Put(Play.Player, 0);
        Play.Frames(2);
        Play.Put(Play.Player, -9.5f);
        Play.Frames(2);
        Assert.True(gs.characterInput);
    }

    [Fact]
    public void J20_TheSwitchLowersTheBridgeAndSpawnsItsPart()
    {
        GameSystem gs = Play.Start();
        // Fire3 at the switch at x -14.5 takes control and points the camera at the bridge. After
        // 150 frames the bridge is turned to 270 degrees about x and its part has been spawned at
        // a fixed position.
        Play.Put(Play.Player, -14.5f);
        Play.Frames(2);
        Play.Press("Fire3", 2);
        Assert.False(gs.characterInput);
        Play.Frames(10);
        Assert.Equal("bridge", gs.cameraTarget.name);
        Play.Frames(150);
        Assert.Equal(270, Play.Find("bridge").transform.rotation.eulerAngles.x, 1);
        Assert.Equal(new Vector3(1.21f, 0, -14.87f), Play.Find("bridge_part(Clone)").transform.position);
        Play.Frames(80);
        Assert.True(gs.characterInput);
        Assert.Same(Play.Player.transform, gs.cameraTarget);
    }

    [Fact]
    public void J20_DoorsOpenButTheChurchOnlyForAPrincess()
    {
        GameSystem gs = Play.Start();
        TextBoxController box = gs.processQueueManager.mainTextBox;
        Play.Put(Play.Player, -19.5f);
        Play.Frames(2);
        // The two wings of the forest door open to 70 and 290 degrees, which is -70, turning away
        // from each other.
        Play.Press("Fire3", 60);
        Assert.Equal(70, Play.Find("ForestDoor").transform.GetChild(1).localRotation.eulerAngles.y, 1);
        Assert.Equal(290, Play.Find("ForestDoor").transform.GetChild(0).localRotation.eulerAngles.y, 1);

        GameObject church = Play.Find("ChurchDoor");
        Play.Put(Play.Player, -24.5f);
        Play.Frames(2);
        Play.Press("Fire3");
        // Without a princess the church answers with one line, and the door wing keeps an identity
        // rotation.
        Assert.True(Play.Until(() => box.IsDone() && box.fill.text.Length > 0, 300));
        Assert.Equal("Die Tür zur Kirche rührt sich nicht.", box.fill.text);
        Play.Press("Jump", 2);
        Assert.True(Play.Until(() => box.IsDone(), 400));
        Play.Press("Jump", 60);
        Assert.True(gs.characterInput);
        Assert.Equal(Quaternion.identity, church.transform.GetChild(1).localRotation);

        PlayerController player = Play.Player.GetComponent<PlayerController>();
        // A princess value of 1 on both cloth and hair gives a total of 100. The player leaves and
        // comes back so the door can be used again.
        Play.Player.GetComponent<CuboldController>().cloth.GetComponent<PlayerParameter>().princessValue = 1;
        Play.Player.GetComponent<CuboldController>().hair.GetComponent<PlayerParameter>().princessValue = 1;
        Assert.Equal(100, player.getPrincessValue());
        Play.Put(Play.Player, 0);
        Play.Frames(2);
        Play.Put(Play.Player, -24.5f);
        Play.Frames(2);
        Play.Press("Fire3");
        // Eight pages are read by waiting for each to finish typing and pressing Jump. After that
        // the door wing stands at 70 degrees.
        for (int i = 0; i < 8; i++)
        {
            Play.Until(() => box.IsDone() && box.IsActive(), 400);
            Play.Press("Jump", 2);
        }
        Play.Frames(60);
        Assert.Equal("Herzlichen Glückwunsch!", box.fill.text);
        Assert.Equal(70, church.transform.GetChild(1).localRotation.eulerAngles.y, 1);
    }

    [Fact]
    public void J20_TheKingEndsTheGame()
    {
        GameSystem gs = Play.Start();
        TextBoxController box = gs.processQueueManager.mainTextBox;
        // The king's dialogue runs from a line starting "Flusenbart:" to "[Ende!]". 100 frames
        // after the box closes, the fade alpha is expected between 0.0001 and 0.01.
        Play.Put(Play.Player, -29.5f);
        Play.Frames(2);
        Play.Press("Fire3", 2);
        Assert.False(gs.characterInput);
        Assert.True(Play.Until(() => box.IsDone() && box.fill.text.Length > 0, 400));
        Assert.StartsWith("Flusenbart:", box.fill.text);
        Play.Press("Jump", 2);
        Assert.True(Play.Until(() => box.IsDone() && box.fill.text == "[Ende!]", 100));
        Play.Press("Jump", 10);
        Assert.False(box.IsOpen());
        Play.Frames(100);
        Assert.InRange(gs.FadePanel.canvasRenderer.GetAlpha(), 0.0001f, 0.01f);
    }

    [Fact]
    public void J21_EachThemePlaysItsIntroThenItsLoopAndZonesSwitchIt()
    {
        GameSystem gs = Play.Start();
        SoundSystem sound = gs.soundSystem;
        // At x -38 the woods intro starts at once. After 50 frames the castle tracks' volumes add
        // up to a value strictly between 0 and 2, so the change to the woods theme is under way.
        Play.Put(Play.Player, -38);
        Play.Frames(2);
        Assert.True(sound.WoodsIntro.isPlaying);
        Play.Frames(50);
        Assert.InRange(sound.CastleIntro.volume + sound.CastleLoop.volume, 0.1f, 1.9f);
        // 60 frames later the castle music has stopped, and the woods loop follows its intro
        // within 60 frames.
        Play.Frames(60);
        Assert.False(sound.CastleIntro.isPlaying || sound.CastleLoop.isPlaying);
        Assert.True(Play.Until(() => sound.WoodsLoop.isPlaying, 60));
        Play.Put(Play.Player, -35);
        Play.Frames(2);
        Assert.True(sound.ThemeIntro.isPlaying);
        Play.Put(Play.Player, -41);
        Play.Frames(2);
        Assert.True(sound.CastleIntro.isPlaying);
        // Leaving the castle zone and coming back must end with castle music at full volume on the
        // loop after 120 frames.
        Play.Put(Play.Player, -35);
        Play.Frames(2);
        Play.Put(Play.Player, -41);
        Play.Frames(120);
        Assert.Equal((true, 1f), (sound.CastleIntro.isPlaying || sound.CastleLoop.isPlaying, sound.CastleLoop.volume));
    }

    [Fact]
    public void J22_ACameraZoneTurnsTheCameraAndTurnsItBackOnLeaving()
    {
        GameSystem gs = Play.Start();
        // In the zone at x -44.5 the anchor turns by degrees rather than at once. After 10 frames
        // it is between 1 and 44 degrees, after 60 it is at 45, and 60 frames after leaving it is
        // back at 0.
        Play.Put(Play.Player, -44.5f);
        Play.Frames(10);
        Assert.InRange(gs.CameraAnchor.transform.rotation.eulerAngles.y, 1, 44);
        Play.Frames(50);
        Assert.Equal(45, gs.CameraAnchor.transform.rotation.eulerAngles.y, 1);
        Play.Put(Play.Player, 0);
        Play.Frames(60);
        Assert.Equal(0, gs.CameraAnchor.transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void J23_TheLevelLoadsAndThePlayerIsPutOnTheEntryPointOnce()
    {
        // The player is placed at the origin on load. Being moved to x 3 afterwards must stick,
        // and the log holds exactly one "set player to:" line.
        Play.Start();
        Assert.NotNull(Play.Find("floor"));
        Assert.Equal(0, Vector3.Distance(Vector3.zero, Play.Player.transform.position), 2);
        Play.Put(Play.Player, 3);
        Play.Frames(2);
        Assert.Equal(3, Play.Player.transform.position.x);
        Assert.Single(Play.Log.ToString().Split('\n'), l => l.StartsWith("set player to:"));
    }

    [Fact]
    public void J24_TheEditorPreviewResetsEachActiveCuboldOnceAndRebuildsAChangedPiece()
    {
        // In edit mode each active cubold is set up once to f0. An inactive cloth gets no mesh,
        // and changing the torso's frame afterwards has no effect.
        GameSystem gs = Play.Start(edit: true);
        CuboldController c = Play.Player.GetComponent<CuboldController>();
        Assert.Same(Play.Frame("cubold_base_1", "f0"), Play.MeshOf(c.torso.gameObject));
        Assert.Null(Play.MeshOf(c.cloth.gameObject));
        c.torso.frame = "f1";
        Play.Frames(2);
        Assert.Same(Play.Frame("cubold_base_1", "f0"), Play.MeshOf(c.torso.gameObject));

        GameObject piece = Play.Find("piece0");
        // A piece gets no mesh while nothing has changed. Changing its depth to 4 rebuilds it with
        // a z extent of 4.
        Assert.Null(Play.MeshOf(piece));
        piece.GetComponent<ObjectGen>().depth = 4;
        Play.Frames(1);
        Assert.Equal(4, Play.MeshOf(piece).vertices.Max(v => v.z) - Play.MeshOf(piece).vertices.Min(v => v.z), 3);
    }
}
