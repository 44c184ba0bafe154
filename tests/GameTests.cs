/*
 * Drives the example's scene with the same commands the console host takes, then checks the
 * player's statics, labels and the scene's objects. The scene and the player's values are static,
 * which is why tests must not run in parallel and why the constructor rebuilds everything before
 * each one. Helpers run commands and discard their status lines, find objects by name among those
 * still in the scene, and compare positions to two decimals. Expected positions follow from the
 * camera mapping of 48 pixels per world unit around screen centre (400, 240).
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene afresh and drives it with the example's own commands.
public class GameTests
{
    public GameTests()
    {
        // xUnit makes a new instance for every test, so each test starts from a freshly built
        // scene.
        Program.Build();
    }

    static PlayerControl Player { get { return Program.player; } }

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
        }
    }

    static GameObject Find(string name)
    {
        // A destroyed object is taken out of PlayerLoop.objects, so Find returns null for it.
        return PlayerLoop.objects.FirstOrDefault(o => o.name == name);
    }

    static void AssertAt(float x, float y, GameObject obj)
    {
        Assert.Equal(x, obj.transform.position.x, 2);
        Assert.Equal(y, obj.transform.position.y, 2);
    }

    [Fact]
    public void RunStartsFromPrefsShowsAdsAndCountsMetres()
    {
        StringWriter output = new StringWriter();
        // Output is captured before this second Build, so the ad lines printed when the scripts
        // start are caught.
        Console.SetOut(output);
        Program.Build();
        Run("wait 1");
        Assert.Equal(new[] { 100f, 100f, 10f }, new[] { PlayerControl.heart, PlayerControl.mana, PlayerControl.timesai });
        Assert.Equal("0", Player.lbGold.text);
        Assert.Contains("banner at TOP", output.ToString());
        Assert.Contains("interstitial", output.ToString());
        Assert.Equal("3 m", Player.lb.text);
        Assert.False(Player.spawmenemy2.activeInHierarchy);
        Run("wait 60");
        Assert.Equal("203 m", Player.lb.text);
        Assert.True(Player.spawmenemy2.activeInHierarchy);
    }

    [Fact]
    public void JoystickMovesThePlayerInsideTheView()
    {
        Run("joystick 1 0", "wait 1");
        AssertAt(0.1f, 0, Player.gameObject);
        Run("joystick 1 1", "wait 5");
        // With the stick held diagonally for five seconds, the player is expected to stop at x
        // 8/0.96 - 0.5 (about 7.83) and y 4.5.
        AssertAt(8f / 0.96f - 0.5f, 4.5f, Player.gameObject);
    }

    [Fact]
    public void ManaRefillsInNormalForm()
    {
        Run("click Skill2", "wait 1");
        // The expected 68.06 is 100 less Skill2's 35, plus 0.06 for each of the 51 frames run (the
        // click's and fifty of the wait).
        Assert.Equal(68.06f, PlayerControl.mana, 2);
        Assert.True(Player.EffNor.activeInHierarchy);
        Assert.False(Player.EffSaiyan.activeInHierarchy);
        Run("wait 20");
        // The upper bound allows a last refill step to carry mana slightly past 100.
        Assert.InRange(PlayerControl.mana, 100f, 100.1f);
    }

    [Fact]
    public void Skill1ShootsOneBlastRight()
    {
        Run("key Space");
        Assert.Equal(97, PlayerControl.mana);
        Assert.Equal(PlayerControl.status.skill1, Player._stt);
        Run("wait 1.5");
        Assert.Single(PlayerLoop.objects, o => o.name == "norskill1");
        Assert.InRange(Find("norskill1").transform.position.x, 5f, 7f);
        Assert.Equal(PlayerControl.status.run, Player._stt);
    }

    [Fact]
    public void Skill2FiresABurstForASecond()
    {
        Run("click Skill2", "wait 2.2");
        Assert.InRange(PlayerLoop.objects.Count(o => o.name == "norskill1"), 10, 11);
        Assert.Equal(PlayerControl.status.run, Player._stt);
    }

    [Fact]
    public void KameStopsDraggingPausesThenFiresSkill3()
    {
        Run("click Skillkame");
        Assert.False(DraggingScript.canMove);
        Assert.Equal("kame", Player.EffSkillKame.GetComponent<Animator>().played);
        // The expected 40.06 is 100 less the kame's 60, plus 0.06 from the click's single frame.
        Assert.Equal(40.06f, PlayerControl.mana, 2);
        Run("wait 0.3");
        Assert.Equal(0, Player._ske.timeScale);
        Run("wait 0.5");
        Assert.Equal(4, Player._ske.timeScale);
        Assert.NotNull(Find("norskill3"));
        Run("wait 2.3");
        Assert.True(DraggingScript.canMove);
        Assert.Null(Find("norskill3"));
        Assert.Equal(PlayerControl.status.run, Player._stt);
        // Each of the two further casts is preceded by a daumana pickup that refills mana. The
        // last cast is checked a second in, while dragging is still stopped.
        Run("spawn daumana -5 0", "click Skillkame", "wait 2.3", "spawn daumana -5 0", "click Skillkame", "wait 1");
        Assert.False(DraggingScript.canMove);
    }

    [Fact]
    public void UltimateSendsTheNagaFromSkill1()
    {
        Run("click SkillUltimate");
        Assert.Equal(0.06f, PlayerControl.mana, 2);
        Run("wait 1");
        // Expected x 2.12 is skill1's -4 plus speedMove 6 (set in Build) times 1.02 s, the 51
        // frames of the click and the wait.
        AssertAt(2.12f, 0, Find("Naga(Clone)"));
    }

    [Fact]
    public void SaiyanFormLastsThePrefsSeconds()
    {
        Run("click SayianBH");
        Assert.Equal(PlayerControl.saiyan.saiyan, Player._sai);
        Assert.Equal(10, PlayerControl.mana);
        Assert.Equal(1, PlayerControl.countSaiyan);
        Assert.NotNull(Find("effS(Clone)"));
        Assert.True(Player.EffSaiyan.activeInHierarchy);
        // The click's frame plus 9.8 s is 9.82 s, still inside the 10 s set by the saiyan pref.
        // The next 0.2 s makes it 10.02 s, which ends the form.
        Run("wait 9.8");
        Assert.Equal(PlayerControl.saiyan.saiyan, Player._sai);
        Run("wait 0.2");
        Assert.Equal(PlayerControl.saiyan.nor, Player._sai);
    }

    [Fact]
    public void TeleportUpAndDownWithItsEffect()
    {
        Run("click Down");
        Assert.Equal(PlayerControl._position.mid, Player._pos);
        // Teleporting in normal form gives the effect a of 0.
        Assert.Equal(0, Find("tele(Clone)").GetComponentInChildren<telecontrol>().a);
        Assert.Equal(1, Player.audiS.plays);
        Run("wait 1");
        Assert.Null(Find("tele(Clone)"));
        Run("click Up");
        Assert.Equal(PlayerControl._position.top, Player._pos);
        Assert.Equal(2, Player.audiS.plays);
    }

    [Fact]
    public void PickupsRefillAndPay()
    {
        // Every pickup is spawned on the player's box at -5 0, so it is met in the command's own
        // frame.
        Run("click Skill2", "spawn daumana -5 0");
        Assert.Equal(100, PlayerControl.mana);
        PlayerControl.heart = 20;
        Run("spawn daumau -5 0");
        Assert.Equal(100, PlayerControl.heart);
        PlayerControl.heart = PlayerControl.mana = 20;
        Run("spawn dau -5 0");
        Assert.Equal(new[] { 100f, 100f }, new[] { PlayerControl.heart, PlayerControl.mana });
        Run("spawn gold -5 0");
        Assert.Equal("1", Player.lbGold.text);
        Assert.Equal(1, PlayerPrefs.GetFloat("gold"));
        Run("wait 10", "spawn bigcoin -5 0");
        Assert.Equal("101", Player.lbGold.text);
        // Three effDau clones come from daumana, daumau and dau, and two coinEff clones from gold
        // and bigcoin. bigcoin added 100, taking gold from 1 to 101.
        Assert.Equal(3, PlayerLoop.objects.Count(o => o.name == "effDau(Clone)"));
        Assert.Equal(2, PlayerLoop.objects.Count(o => o.name == "coinEff(Clone)"));
        Assert.DoesNotContain(PlayerLoop.objects, o => new[] { "daumana", "daumau", "dau", "gold", "bigcoin" }.Contains(o.name));
    }

    [Fact]
    public void BossSpawnerCountsItsBosses()
    {
        Run("wait 10.1");
        Assert.Equal(2, SpawmBoss.countboss);
        Assert.Equal(2, PlayerLoop.objects.Count(o => o.name == "boss(Clone)"));
        // Bosses appear at the spawner's place, (6, 3) in Build.
        AssertAt(6, 3, Find("boss(Clone)"));
    }

    [Fact]
    public void DefenceShieldDestroysEnemies()
    {
        GameObject shield = Find("Deffence");
        Assert.False(shield.activeInHierarchy);
        Run("defence down");
        Assert.True(shield.activeInHierarchy);
        Run("spawn enemy -3.5 0");
        // The enemy is spawned on the shield's box at -3.5 0. The heart drop to 90 matches the
        // dame of 10 set in Build.
        Assert.Null(Find("enemy"));
        Assert.NotNull(Find("effng(Clone)"));
        Assert.Equal(90, PlayerControl.heart);
        Run("defence up", "click Skill1");
        Assert.Equal(PlayerControl.status.skill1, Player._stt);
        Run("wait 0.9");
        Assert.True(shield.activeInHierarchy);
        Run("wait 0.2");
        Assert.False(shield.activeInHierarchy);
        // After a release, a press half a second later shows the shield again.
        Run("defence down", "defence up", "wait 0.5", "defence down", "wait 0.7");
        Assert.True(shield.activeInHierarchy);
    }

    [Fact]
    public void DeathEndsTheRun()
    {
        Run("wait 1");
        // Heart is set directly, and the next second shows the death handling.
        PlayerControl.heart = 0;
        Run("wait 1");
        Assert.True(PlayerControl.die);
        Assert.True(Player.PanelOver.activeInHierarchy);
        Assert.False(Player.PanelPlay.activeInHierarchy);
        Assert.False(Player.PanelEff.activeInHierarchy);
        Assert.Null(Find("Player"));
        // The score label keeps the value it had when the player died.
        Assert.Equal("3 m", Player.lb.text);
    }

    [Fact]
    public void EscapeGoesBackToTheMenu()
    {
        Run("key Escape");
        Assert.Equal("Menu", Application.loadedLevel);
        // LoadLevel queues every object's destruction, and the same frame's end removes them all.
        Assert.Empty(PlayerLoop.objects);
    }

    [Fact]
    public void CameraShakesThenComesBack()
    {
        GameObject camera = Find("Main Camera");
        Run("shake 0.5 0.3");
        Assert.NotEqual(0f, camera.transform.position.x);
        Assert.InRange(camera.transform.position.x, -0.3f, 0.3f);
        Run("wait 0.6");
        AssertAt(0, 0, camera);
        // The shake moves only x and y, so the camera's z of -10 survives it.
        Assert.Equal(-10, camera.transform.position.z);
    }

    [Fact]
    public void DragMovesATouchControllerUnderTheMouse()
    {
        // 410,384 maps to world (0.21, 3), inside Drag's 1x1 collider at (0, 3). A 48-pixel drag
        // is one unit, so Drag moves to x 1.
        Run("mouse down 410 384", "mouse drag 458 384", "mouse up 458 384");
        AssertAt(1, 3, Find("Drag"));
    }

    [Fact]
    public void DragDropCarriesItsTargetAndEscapeQuits()
    {
        Run("mouse down 100 100", "mouse drag 148 100", "mouse drag 148 52");
        // Moving 48 pixels right and then 48 down shifts DragDrop one unit each way, from (3, 3)
        // to (4, 2).
        AssertAt(4, 2, Find("DragDrop"));
        Run("key Escape");
        Assert.True(Application.quit);
    }

    [Fact]
    public void DragScriptDragsItsBodyByTouch()
    {
        CircleCollider2D circle = Find("DragScript").GetComponent<CircleCollider2D>();
        Run("touch began 400 96", "touch moved 420 96");
        // 400,96 maps to (0, -3), DragScript's centre. Moving to 420 adds 20/48, about 0.42, to x.
        AssertAt(0.42f, -3, Find("DragScript"));
        Assert.Null(circle.sharedMaterial);
        Assert.True(Find("DragScript").GetComponent<Rigidbody2D>().freezeRotation);
        Run("touch ended 420 96");
        Assert.Equal(0.75f, circle.sharedMaterial.bounciness);
    }

    [Fact]
    public void DraggingScriptDragsByASingleTouch()
    {
        Run("touch began 544 96", "touch moved 592 120");
        // 544,96 maps to (3, -3), and 592,120 to (4, -2.5).
        AssertAt(4, -2.5f, Find("DraggingScript"));
    }

    [Fact]
    public void TouchDragPutsItsObjectAtTheTouch()
    {
        Run("touch began 700 110");
        // 700,110 maps to x 300/48 = 6.25 and y -130/48, about -2.71.
        AssertAt(6.25f, -2.71f, Find("TouchDrag"));
    }

    [Theory]
    [InlineData("Skill1", 8)]
    [InlineData("Skill2", 35)]
    [InlineData("Skillkame", 60)]
    [InlineData("SkillUltimate", 100)]
    [InlineData("SayianBH", 90)]
    public void SkillsAreRefusedBelowTheirMana(string button, float need)
    {
        Run("pref mana 0");
        // The static mana is set to half a unit below each skill's need. The pref is zeroed as
        // well.
        PlayerControl.mana = need - 0.5f;
        Run("click " + button, "wait 1.5");
        Assert.Equal(need - 0.5f, PlayerControl.mana);
        Assert.Equal(PlayerControl.status.run, Player._stt);
        Assert.Equal(PlayerControl.saiyan.nor, Player._sai);
        Assert.True(DraggingScript.canMove);
        // No skill object or clone may have appeared, and mana must be exactly where it was set.
        Assert.DoesNotContain(PlayerLoop.objects, o => o.name.StartsWith("nor") || o.name.EndsWith("(Clone)"));
    }

    [Theory]
    [InlineData("Skill1")]
    [InlineData("Skill2")]
    [InlineData("Skillkame")]
    [InlineData("SkillUltimate")]
    public void SkillsAreRefusedWhileDefending(string button)
    {
        Run("defence down", "click " + button);
        // While defending, no skill spends mana or changes status.
        Assert.Equal(100, PlayerControl.mana);
        Assert.Equal(PlayerControl.status.run, Player._stt);
    }

    [Fact]
    public void SaiyanSkillsAreFreeAndTheTurnWaitsForTheButton()
    {
        // The saiyan turn is refused while the button's fill is above 0. At 0 it turns, and Skill2
        // then starts without lowering the 10 mana the turn leaves.
        Player.SaiyanButton.GetComponent<UISprite>().fillAmount = 0.5f;
        Run("click SayianBH");
        Assert.Equal(PlayerControl.saiyan.nor, Player._sai);
        Player.SaiyanButton.GetComponent<UISprite>().fillAmount = 0;
        Run("click SayianBH", "click Skill2");
        Assert.Equal(PlayerControl.status.skill2, Player._stt);
        Assert.Equal(10, PlayerControl.mana);
    }

    [Fact]
    public void ASecondShakeWhileShakingIsIgnored()
    {
        // The second, larger shake is ignored, so 0.6 s covers the first shake's 0.5 s and the
        // camera is back at the origin.
        Run("shake 0.5 0.3", "shake 5 3", "wait 0.6");
        AssertAt(0, 0, Find("Main Camera"));
    }

    [Fact]
    public void DraggingLeavesWhatItMayNotMove()
    {
        Find("Drag").tag = "Untagged";
        Find("DraggingScript").tag = "Untagged";
        Run("mouse down 410 384", "mouse drag 458 384", "touch began 544 96", "touch moved 592 120");
        AssertAt(0, 3, Find("Drag"));
        AssertAt(3, -3, Find("DraggingScript"));
        Find("DraggingScript").tag = "TouchController";
        // Once a kame has stopped dragging, even a tagged DraggingScript stays put.
        Run("click Skillkame", "touch began 544 96", "touch moved 592 120");
        AssertAt(3, -3, Find("DraggingScript"));
    }

    [Fact]
    public void DragScriptIgnoresATouchBegunOffIt()
    {
        // The touch begins at x 500, about 2.08 units from DragScript at 0, so the later move does
        // not drag it.
        Run("touch began 500 96", "touch moved 420 96");
        AssertAt(0, -3, Find("DragScript"));
    }
}
