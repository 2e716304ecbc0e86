/*
 * Checks game rules against a freshly started scene. Each test calls Play.Start, which redirects
 * console output into Play.Log and runs three frames. The test then calls components directly,
 * advances frames with Play.Frames and asserts on hit points, velocities, positions, mesh identity
 * or UI state. Because engine state is static, the tests run one at a time.
 */
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests
{
    [Fact]
    public void ARepeatedSheetNameIsReportedAndSkipped()
    {
        Play.Start();
        FrameSheetManager manager = new FrameSheetManager();
        manager.loadCharacterDef("xml/test");
        FrameSheet first = manager.getFrameSheet("test");
        // Loading the same definition again must log an error read back from Play.Log, and must
        // keep the first sheet object under that name.
        manager.loadCharacterDef("xml/test");
        Assert.Contains("Error: Framesheet 'test' already defined!", Play.Log.ToString());
        Assert.Same(first, manager.getFrameSheet("test"));
    }

    [Fact]
    public void TheMeshCacheMissesWhenDepthScalingOrASideDiffers()
    {
        Play.Start();
        Texture2D texture = (Texture2D)Resources.Load("textures/cubold");
        Rect rect = new Rect(16, 0, 16, 16);
        Mesh mesh = FrameSheetManager.CreateMeshFromSprite(texture, rect, 1, 1, true, true, true, true);
        // Identical arguments return the very same Mesh instance. Each of the next three calls
        // changes one argument, either one of the two numbers or the last flag, and must get a
        // different mesh.
        Assert.Same(mesh, FrameSheetManager.CreateMeshFromSprite(texture, rect, 1, 1, true, true, true, true));
        Assert.NotSame(mesh, FrameSheetManager.CreateMeshFromSprite(texture, rect, 2, 1, true, true, true, true));
        Assert.NotSame(mesh, FrameSheetManager.CreateMeshFromSprite(texture, rect, 1, 2, true, true, true, true));
        Assert.NotSame(mesh, FrameSheetManager.CreateMeshFromSprite(texture, rect, 1, 1, true, true, true, false));
        Assert.Equal(1, FrameSheetManager.CreateMeshFromSprite(texture, rect, 1, 1, false, false, false, false).subMeshCount);
        // A null texture yields null rather than an exception.
        Assert.Null(FrameSheetManager.CreateMeshFromSprite(null, rect, 1, 1, true, true, true, true));
    }

    [Fact]
    public void AnOrcFliesOnlyFromForceTwoAndThePlayerOnlyAboveItsSturdiness()
    {
        Play.Start();
        GameObject orc = Play.Find("orc"), player = Play.Player;
        // A force of 1 must leave the orc's velocity at zero, while a force of 2 must give it
        // upward speed.
        orc.GetComponent<EnemyControllerOrc>().TakeDamage(Vector3.up, 1, 1);
        Assert.Equal(Vector3.zero, orc.GetComponent<Rigidbody>().velocity);
        orc.GetComponent<EnemyControllerOrc>().TakeDamage(Vector3.up, 1, 2);
        Assert.True(orc.GetComponent<Rigidbody>().velocity.y > 0);

        // With sturdy set to 2, a force of 2 changes nothing and a force of 3 launches the player
        // upward.
        player.GetComponent<CuboldController>().torso.GetComponent<PlayerParameter>().sturdy = 2;
        player.GetComponent<PlayerController>().TakeDamage(Vector3.up, 1, 2);
        Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);
        player.GetComponent<PlayerController>().TakeDamage(Vector3.up, 1, 3);
        Assert.True(player.GetComponent<Rigidbody>().velocity.y > 0);
    }

    [Fact]
    public void WeaponsAndProjectilesSpareTheirOwnTeamAndShotsEndOnTheLevel()
    {
        GameSystem gs = Play.Start();
        GameObject skippy = Play.Find("skippy"), orc = Play.Find("orc"), plant = Play.Find("plant");
        skippy.GetComponent<CuboldController>().activeWeapon.GetComponent<WeaponTrigger>().isAttacking = true;
        Play.Put(orc, 21);
        GameObject seed = Object.Instantiate(plant.GetComponent<EnemyControllerPlant>().projectile_object, plant.transform.position + Vector3.up, Quaternion.identity);
        GameObject fire = Object.Instantiate(Play.Find("gargoyle").GetComponent<GargoyleController>().fire_object, new Vector3(0, 0, 5), Quaternion.identity);
        // After two frames, the orc and plant must still have 2 hp each. Fire spawned at z 5 must
        // already be destroyed, which Unity's overloaded null check reports as null, while the
        // seed survives.
        Play.Frames(2);
        Assert.Equal((2, 2), (orc.GetComponent<CuboldController>().hp, plant.GetComponent<CuboldController>().hp));
        Assert.True(seed != null && fire == null);
        Assert.Equal(3, gs.lifeBar.GetDisplayedHp());
    }

    [Fact]
    public void AThingEntersTheRangeOnceAndOnlyItemsAreDroppedWhenFar()
    {
        GameSystem gs = Play.Start();
        CollectItemUI ui = gs.collectItemUI;
        GameObject king = Play.Find("King"), club = Play.Find("club");
        ui.AddRangeObject(king);
        // Adding the king twice and removing it once leaves nothing usable, so a repeat add does
        // not count twice.
        ui.AddRangeObject(king);
        ui.RemoveRangeObject(king);
        Assert.False(ui.img.enabled);
        Assert.Null(ui.GetUseableItem());
        ui.AddRangeObject(club);
        ui.AddRangeObject(king);
        // One frame is run before the king is expected as the usable item, even though the club
        // was added first.
        Play.Frames(1);
        Assert.Same(king, ui.GetUseableItem());
        ui.RemoveRangeObject(king);
        Assert.False(ui.img.enabled);
    }

    [Fact]
    public void ASimpleEnemyEscapesAndFollowsAtADistanceWhenTold()
    {
        Play.Start();
        GameObject skippy = Play.Find("skippy");
        SimpleEnemyController ai = skippy.GetComponent<SimpleEnemyController>();
        Play.Put(Play.Player, 16);
        // The frame lets the AI register the player's new x of 16 before the action changes.
        Play.Frames(1);
        ai.ChangeAction(AI_ACTION.AI_ESCAPE);
        Play.Frames(20);
        Assert.True(skippy.transform.position.x > 21.5f);
        ai.ChangeAction(AI_ACTION.AI_FOLLOW);
        Play.Frames(60);
        // After 60 frames of following, the enemy must settle between 4.9 and 5 units from the
        // player.
        Assert.InRange(Vector3.Distance(skippy.transform.position, Play.Player.transform.position), 4.9f, 5);
    }

    [Fact]
    public void AStepWithoutWaitUntilDoneLetsTheNextOneStartAtOnce()
    {
        GameSystem gs = Play.Start();
        GameObject thing = new GameObject("thing");
        // The final 0 makes this move not block the queue. Three frames later the object is
        // already deactivated while having risen only 0.01 to 0.5 of the 1 unit.
        gs.processQueueManager.MoveObject(thing, Vector3.up, 1, 0);
        gs.processQueueManager.ActivateObject(thing, false);
        Play.Frames(3);
        Assert.False(thing.activeSelf);
        Assert.InRange(thing.transform.position.y, 0.01f, 0.5f);
    }
}
