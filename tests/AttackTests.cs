using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

// Choosing an army (OFFENSE) and the battle (ATTACK).
public class AttackTests : GameTest
{
    // War base 1 through the game's own load path: a town hall in a ring of walls, two cannons, an
    // archer tower, a mortar, and a clan castle holding two archers (or the ringed town hall alone).
    static void SaveBase(bool defences = true)
    {
        var objs = new List<(int index, int lev, int x, int y)> { (0, 7, 18, 18) };
        if (defences) objs.AddRange(new[] { (10, 5, 12, 18), (11, 5, 26, 19), (17, 5, 19, 12), (1, 3, 19, 26), (90, 3, 12, 12) });
        int w = GD.start_wall_index;
        for (int x = 17; x <= 23; x++)
            for (int y = 17; y <= 23; y++)
                if (x == 17 || x == 23 || y == 17 || y == 23) objs.Add((w++, 3, x, y));
        LoadBase(Pack(0, new[] { new dbar_subjects { inx = 1, Level = 5, Number = 2 } }, objs.ToArray()));
    }

    static void Home(bool defences = true)
    {
        Host.Boot(new string[0]);
        SaveBase(defences);
        Host.Tap("coc");
        Host.Tap("view");
    }

    static void ArmyScreen(bool defences = true)
    {
        Home(defences);
        Assert.True(Host.Tap("offense"));
    }

    static void Add(string button, int times = 1)
    {
        for (int i = 0; i < times; i++) Assert.True(Host.Tap(button));
    }

    // The army screen's unit pages: 0 troops, 2 the first spells, 4 the heroes.
    static void Page(int page)
    {
        while (G.unit_screen_index != page) Assert.True(Host.Tap("right"));
    }

    // Chooses the army (button, count on its page) and starts the battle.
    static void Attack(params (int page, string button, int times)[] army) => Attack(true, army);

    static void Attack(bool defences, params (int page, string button, int times)[] army)
    {
        ArmyScreen(defences);
        Choose(army);
        Assert.True(Host.Tap("challenge"));
    }

    static void Choose((int page, string button, int times)[] army)
    {
        foreach (var a in army)
        {
            Page(a.page);
            Add(a.button, a.times);
        }
    }

    static Vector2 OnScreen(Camera cam, Vector3 p)
    {
        Vector3 s = cam.WorldToScreenPoint(p);
        return new Vector2(s.x, s.y);
    }

    static Vector2 Map(float x, float z) => OnScreen(G.mainCam, new Vector3(x, 0f, z));

    static void TapMap(float x, float z)
    {
        Vector2 p = Map(x, z);
        Host.Touch(p.x, p.y);
    }

    static int Slot(GEN_INX ginx) => GD.list_attack_subject_units.FindIndex(d => d.inx == (int)ginx);

    // A tap on the bar item of that slot (the deploy bar, or the army screen's troop list).
    static void TapSlot(int i)
    {
        Vector2 p = OnScreen(G.sv.scCamera, G.dbarmanager.dbarObjs[i].transform.position);
        Host.Touch(p.x, p.y);
    }

    static void Deploy(GEN_INX ginx, float x, float z)
    {
        TapSlot(Slot(ginx));
        TapMap(x, z);
    }

    // One frame with these fingers down.
    static void Fingers(TouchPhase phase, params Vector2[] at)
    {
        Engine.SetTouches(at.Select((p, i) => new Touch(i, p, Vector2.zero, phase)).ToArray());
        Host.Frame();
    }

    // n fingers along a row, lifted together: one of the selected slot under each.
    static void Drop(GEN_INX ginx, int n, float z)
    {
        TapSlot(Slot(ginx));
        Vector2[] at = Enumerable.Range(0, n).Select(i => Map(4f + i * 36f / n, z)).ToArray();
        Fingers(TouchPhase.Began, at);
        Fingers(TouchPhase.Ended, at);
    }

    static int Left(GEN_INX ginx) => GD.list_attack_subject_units[Slot(ginx)].Number;

    [Fact]
    public void ChoosingAnArmy()
    {
        ArmyScreen();
        Add("u1", 2);
        Add("u3");
        Assert.Equal("Troops 7/240  Spells 0/11", G.tx_troop_info.text);
        Assert.True(Host.Tap("right"));
        Assert.Equal(1, G.unit_screen_index);
        Add("u1");
        Assert.Equal(new[] { 0, 2, 10 }, GD.list_ready_subject_units.Select(d => d.inx));
        Page(2);
        Add("u1");
        Assert.Equal("Troops 17/240  Spells 2/11", G.tx_troop_info.text);
        Page(4);
        Add("u3");
        Assert.Equal(35, GD.list_ready_subject_units.Last().inx);
        Assert.True(Host.Tap("gwmode"));
        Assert.True(GD.GW_earth_mode);
        Assert.True(Host.Tap("level_down"));
        Assert.Equal(19, GD.list_ready_subject_units.Last().Level);
        // The troop list's first entry: two barbarians, one more, one fewer, then removed.
        TapSlot(0);
        Assert.True(Host.Tap("num_up"));
        Assert.Equal(3, GD.list_ready_subject_units[0].Number);
        Assert.True(Host.Tap("num_down"));
        Assert.True(Host.Tap("u_delete"));
        Assert.Equal(new[] { 2, 10, 23, 35 }, GD.list_ready_subject_units.Select(d => d.inx));
        Assert.Equal("Troops 15/240  Spells 2/11", G.tx_troop_info.text);
        // The castle list: a touch over the castle bar, then two archers and a lightning.
        Host.Touch(960, 180);
        Assert.True(G.selected_castle_dbar);
        Page(0);
        Add("u2", 2);
        Page(2);
        Add("u1");
        Assert.Equal("Castle Troops 2/35  Spells 2/2", G.tx_castle_info.text);
        Assert.True(Host.Tap("exit2"));
        Assert.Equal(DISPLAYMODE.READY, G.displayMode);
        Assert.True(Host.Tap("offense"));
        Assert.Equal(4, GD.list_ready_subject_units.Count);
        Assert.True(Host.Tap("challenge"));
        Assert.Equal(DISPLAYMODE.ATTACK, G.displayMode);
        // The deploy bar: the army, the castle's spell, and the clan-castle slot for its troops.
        Assert.Equal(new[] { 2, 10, 23, 35, 23, 36 }, GD.list_attack_subject_units.Select(d => d.inx));
        Assert.Equal(new[] { 1 }, GD.list_attack_subject_units_castle.Select(d => d.inx));
        Assert.Equal(-1, GD.selected_dbar_index);
        NoExceptions();
    }

    [Fact]
    public void TheArmyScreenKeepsToItsLimits()
    {
        ArmyScreen();
        // P.E.K.K.A takes 25: the tenth would pass 240.
        Add("u10", 10);
        Assert.Equal(9, GD.list_ready_subject_units[0].Number);
        Assert.True(Host.Tap("num_up"));
        Assert.Equal("Troops 225/240  Spells 0/11", G.tx_troop_info.text);
        Add("u1", 16);
        Assert.Equal("Troops 240/240  Spells 0/11", G.tx_troop_info.text);
        // Spells: five lightnings (2 each), then only a one-place haste fits.
        Page(2);
        Add("u1", 6);
        Page(3);
        Add("u3", 2);
        Assert.Equal("Troops 240/240  Spells 11/11", G.tx_troop_info.text);
        // Levels stay within UnitManager's caps, numbers at 1 or more.
        Assert.True(Host.Tap("level_up"));
        Assert.Equal(4, GD.list_ready_subject_units.Last().Level);
        Assert.EndsWith(" limit level 4", Host.Messages.Last());
        for (int i = 0; i < 4; i++) Assert.True(Host.Tap("level_down"));
        Assert.Equal(1, GD.list_ready_subject_units.Last().Level);
        Assert.True(Host.Tap("num_down"));
        Assert.Equal(1, GD.list_ready_subject_units.Last().Number);
        // The hero page has three slots; the fourth holds nothing.
        Page(4);
        Add("u4");
        Assert.Equal(new[] { 0, 9, 23, 31 }, GD.list_ready_subject_units.Select(d => d.inx));
        // The castle list: 35 places and 2 spell places, no heroes.
        Host.Touch(960, 180);
        Add("u1");
        Page(0);
        Add("u3", 8);
        Assert.Equal("Castle Troops 35/35  Spells 0/2", G.tx_castle_info.text);
        Page(2);
        Add("u1", 2);
        Assert.Equal("Castle Troops 35/35  Spells 2/2", G.tx_castle_info.text);
        Assert.Equal(new[] { 2, 23 }, GD.list_ready_subject_units_castle.Select(d => d.inx));
        NoExceptions();
    }

    [Fact]
    public void AnAttack()
    {
        Attack((0, "u1", 5), (0, "u2", 5), (0, "u3", 2));
        Host.Wait(1f);
        Assert.Equal("Battle starts in", G.playtitle.text);
        Assert.Equal("29s", G.playtime.text);
        Assert.Equal(6, G.total_building_count);
        Deploy(GEN_INX.GIANT, 8, 30);
        Assert.Equal("Battle ends in", G.playtitle.text);
        Assert.Equal("3m 0s", G.playtime.text);
        Deploy(GEN_INX.BABARIAN, 10, 30);
        Deploy(GEN_INX.ARCHER, 12, 30);
        Assert.Equal(3, GD.offense_army.Count);
        Assert.Equal(4, Left(GEN_INX.BABARIAN));
        Host.Wait(20f);
        Assert.Equal("2m 40s", G.playtime.text);
        // The defences fought back and buildings fell.
        Assert.True(GD.offense_army.Count < 3 || GD.offense_army.Any(u => u.hp < u.maxhp));
        Assert.True(GD.destroyed_building_count > 0);
        Assert.Equal(Mathf.CeilToInt(100f / 6 * GD.destroyed_building_count) + "%", G.playpercent.text);
        Assert.NotEmpty(G.rep.clip.list_unit_skill);
        NoExceptions();
    }

    [Fact]
    public void TroopsGoDownByTapHoldAndTwoFingersButSpellsAloneOnTheBuildings()
    {
        Attack((0, "u1", 30), (2, "u1", 2));
        TapSlot(Slot(GEN_INX.BABARIAN));
        TapMap(8, 30);
        Assert.Equal(29, Left(GEN_INX.BABARIAN));
        // A finger held 1.2 s: one after 0.3 s, then one every 0.3 s.
        Vector2 a = Map(8, 32), b = Map(12, 32);
        Fingers(TouchPhase.Began, a);
        for (int i = 0; i < 36; i++) Fingers(TouchPhase.Stationary, a);
        Fingers(TouchPhase.Ended, a);
        Assert.Equal(26, Left(GEN_INX.BABARIAN));
        // Two fingers: a quick tap drops one under each, held still they drop one each every 0.2 s.
        Fingers(TouchPhase.Began, a, b);
        Fingers(TouchPhase.Ended, a, b);
        Assert.Equal(24, Left(GEN_INX.BABARIAN));
        Fingers(TouchPhase.Began, a, b);
        for (int i = 0; i < 30; i++) Fingers(TouchPhase.Stationary, a, b);
        Fingers(TouchPhase.Ended, a, b);
        Assert.InRange(Left(GEN_INX.BABARIAN), 16, 18);
        Assert.Equal(30 - Left(GEN_INX.BABARIAN), GD.offense_army.Count);
        // On a building a troop is refused and the touch-limit mesh flashes; a spell is cast there.
        int left = Left(GEN_INX.BABARIAN);
        TapMap(13.5f, 19.5f);
        Assert.Equal(left, Left(GEN_INX.BABARIAN));
        Assert.True(G.TouchLimitMesh.GetComponent<Renderer>().enabled);
        Host.Wait(4f);
        Assert.False(G.TouchLimitMesh.GetComponent<Renderer>().enabled);
        building cannon = (building)GD.MasterArray[10];
        Deploy(GEN_INX.LIGHTENING_S, 13.5f, 19.5f);
        Assert.Equal(1, Left(GEN_INX.LIGHTENING_S));
        Host.Wait(2f);
        Assert.True(cannon.currentHP < cannon.maxHP);
        NoExceptions();
    }

    [Fact]
    public void WallsBlockTheWayAndWallBreakersOpenIt()
    {
        Attack(false, (0, "u1", 10), (0, "u5", 2));
        for (int i = 0; i < 10; i++) Deploy(GEN_INX.BABARIAN, 10 + i, 31);
        int broken = 0;
        for (int f = 0; f < 90; f++)
        {
            Host.Frame();
            // Every path runs cell by cell: no search takes over a cell of another's path.
            foreach (earth e in GD.offense_army.OfType<earth>())
                for (int j = 1; j < e.mystar.pathNode.Count; j++)
                    if (Math.Abs(e.mystar.pathNode[j].pos_x - e.mystar.pathNode[j - 1].pos_x) > 1
                        || Math.Abs(e.mystar.pathNode[j].pos_y - e.mystar.pathNode[j - 1].pos_y) > 1) broken++;
        }
        Assert.Equal(0, broken);
        Assert.All(GD.offense_army, u => Assert.True(u.wallAttack && ((earth)u).target_wall != null));
        // Nobody is inside the ring yet.
        Assert.All(GD.offense_army, u => Assert.False(u.tr.position.x > 18f && u.tr.position.x < 23f
            && u.tr.position.z > 18f && u.tr.position.z < 23f));
        Assert.Equal(24, GD.walls.Count(w => w.alive));
        Deploy(GEN_INX.WALLBREAKER, 20, 30);
        Deploy(GEN_INX.WALLBREAKER, 21, 30);
        Host.Wait(6f);
        Assert.True(GD.walls.Count(w => w.alive) < 24);
        Host.Wait(10f);
        building hall = (building)GD.MasterArray[0];
        Assert.True(hall.currentHP < hall.maxHP);
        NoExceptions();
    }

    [Fact]
    public void SpellsTheCastleFlagAndTheHeroesAbilities()
    {
        ArmyScreen();
        Add("u1", 3);
        Page(2);
        Add("u3");
        Page(4);
        Add("u1");
        Add("u2");
        Add("u3");
        Host.Touch(960, 180);
        Page(0);
        Add("u2", 2);
        Assert.True(Host.Tap("challenge"));
        for (int i = 0; i < 3; i++) Deploy(GEN_INX.BABARIAN, 8 + i, 30);
        Deploy(GEN_INX.RAGE_S, 9, 30);
        Host.Wait(1.5f);
        Assert.Contains(GD.offense_army, u => u.ragestate);
        // The flag: the castle's troops come out under it, one every 0.4 s.
        Deploy(GEN_INX.CLANCASTLE, 30, 32);
        Assert.True(GD.flag.activeSelf);
        Assert.Equal(30f, GD.flag.transform.position.x, 1);
        Assert.Equal(32f, GD.flag.transform.position.z, 1);
        Host.Wait(1f);
        Assert.Equal(0, GD.list_attack_subject_units_castle[0].Number);
        Assert.Equal(2, G.rep.clip.list_unit_skill.Count(r => r.kindofunit == KINDTROOP.OCASTLE_TROOP));
        // A hero on the map: a second tap on its slot fires its ability, once.
        Deploy(GEN_INX.BABARIANKING, 6, 32);
        TapSlot(Slot(GEN_INX.BABARIANKING));
        Assert.True(GD.offense_babarian.super_done);
        Deploy(GEN_INX.ARCHERQUEEN, 6, 34);
        TapSlot(Slot(GEN_INX.ARCHERQUEEN));
        Assert.True(GD.ACRoyalCloak);
        Assert.True(GD.offense_archerqueen.hiding);
        Deploy(GEN_INX.GRANDWARDEN, 8, 34);
        Assert.False(GD.offense_grandwarden.super_done);
        TapSlot(Slot(GEN_INX.GRANDWARDEN));
        Assert.True(GD.offense_grandwarden.super_done);
        TapSlot(Slot(GEN_INX.GRANDWARDEN));
        Assert.Equal(Slot(GEN_INX.GRANDWARDEN), GD.selected_dbar_index);
        // One record for each troop, spell and hero put down.
        Assert.Equal(7, G.rep.clip.list_unit_skill.Count(r => r.kindofunit == KINDTROOP.GENERAL_TROOP));
        Host.Wait(2f);
        NoExceptions();
    }

    [Fact]
    public void VictoryWhenEveryBuildingHasFallen()
    {
        Attack((0, "u1", 40), (0, "u2", 40), (0, "u3", 8));
        Drop(GEN_INX.GIANT, 8, 31);
        Drop(GEN_INX.BABARIAN, 40, 33);
        Drop(GEN_INX.ARCHER, 40, 35);
        for (int i = 0; i < 120 && G.running_state != 3; i++) Host.Wait(1f);
        Assert.Contains("Victory", Host.Messages);
        Assert.Equal("100%", G.playpercent.text);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(G.rep.clip.recordingDone);
        Assert.Equal(100, G.rep.clip.percent);
        // The army still stands on the won field until the battle is left.
        List<unit> won = GD.offense_army.ToList();
        Assert.NotEmpty(won);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Host.Click("Quit");
        Assert.Equal(DISPLAYMODE.READY, G.displayMode);
        Assert.Empty(GD.offense_army);
        Assert.All(won, u => Assert.False(u.tr.gameObject.activeSelf));
        NoExceptions();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DefeatWhenTheArmyIsSpentOrTheTimeRunsOut(bool spent)
    {
        Attack((0, "u1", 1));
        if (spent)
        {
            Deploy(GEN_INX.BABARIAN, 13.5f, 22f);
            while (GD.offense_army.Count > 0) Host.Frame();
            Host.Wait(1.8f);
            Assert.DoesNotContain(Host.Messages, m => m.StartsWith("Defeat"));
            Host.Wait(0.3f);
        }
        else
        {
            Host.Wait(211f);
            Assert.Equal("Time Over", G.playtime.text);
        }
        Assert.Equal("Defeat 0%", Host.Messages.Last());
        Assert.Equal(0f, Time.timeScale);
        Assert.True(G.rep.clip.recordingDone);
        NoExceptions();
    }

    [Fact]
    public void BackYesEndsTheBattleAndRetryAttacksTheSameBaseAgain()
    {
        Attack((0, "u1", 10), (2, "u1", 1));
        Drop(GEN_INX.BABARIAN, 10, 31);
        Deploy(GEN_INX.LIGHTENING_S, 20.5f, 27.5f);
        Host.Wait(8f);
        Assert.True(GD.destroyed_building_count > 0);
        Material used = G.dbarmanager.dbarObjs[0].IMG_bg.material;
        Assert.Equal(0f, used.mainTextureOffset.x);
        List<unit> fought = GD.offense_army.ToList();
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        // The battle stopped, its recording closed, and the results board opened over it.
        Assert.Empty(GD.offense_army);
        Assert.All(fought, u => Assert.False(u.tr.gameObject.activeSelf));
        Assert.True(G.rep.clip.recordingDone);
        Assert.True(G.challengeboard.gameObject.activeSelf);
        Assert.Equal(DISPLAYMODE.INIT, G.displayMode);
        Assert.Contains("[retry]", Engine.GuiText);
        Host.Click("retry");
        Host.Frames(3);
        Assert.Equal(DISPLAYMODE.ATTACK, G.displayMode);
        Assert.Equal(0, GD.destroyed_building_count);
        Assert.Equal(6, GD.list_building.Count(b => b.alive));
        Assert.Equal(10, Left(GEN_INX.BABARIAN));
        Assert.Equal(0.25f, used.mainTextureOffset.x);
        Assert.Empty(G.rep.clip.list_unit_skill);
        Assert.Equal("Battle starts in", G.playtitle.text);
        // Quit on the board goes home.
        Deploy(GEN_INX.LIGHTENING_S, 20.5f, 27.5f);
        Drop(GEN_INX.BABARIAN, 3, 31);
        Material spell = G.dbarmanager.dbarObjs[1].IMG_bg.material;
        Assert.Equal(0f, spell.mainTextureOffset.x);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Host.Click("Quit");
        Assert.Equal(DISPLAYMODE.READY, G.displayMode);
        Assert.Empty(GD.offense_army);
        Assert.Equal(1f, Time.timeScale);
        // The army screen shows the army whole again.
        Assert.True(Host.Tap("offense"));
        Assert.Equal(0.25f, spell.mainTextureOffset.x);
        NoExceptions();
    }

    [Fact]
    public void AChallengeAttacksTheDownloadedMapAndItsCastleTroops()
    {
        Home();
        // A shared map as the board hands it over: a town hall and a castle holding three giants;
        // the challenge allows barbarians up to level 3.
        G.ms.lists[0].maps = Pack(0, new[] { new dbar_subjects { inx = 2, Level = 2, Number = 3 } }, (0, 7, 30, 30), (90, 3, 12, 30));
        G.ms.lists[0].condition = new byte[] { 0, 240, 11, 7, 1, 0, 3 };
        G.ms.current_using_list_index = 0;
        G.mission_challenge();
        Assert.Equal(DISPLAYMODE.CHALLENGE_OFFENSE, G.displayMode);
        Add("u1", 2);
        Assert.True(Host.Tap("challenge"));
        clancastle castle = (clancastle)GD.MasterArray[GD.cc_binx];
        for (int round = 0; round < 2; round++)
        {
            Assert.True(GD.challenge_attack);
            Assert.Equal(2, G.total_building_count);
            Assert.Equal(new[] { 2 }, castle.ce.Select(d => d.inx));
            Assert.Equal(3, GD.list_attack_subject_units[0].Level);
            Assert.True(Host.Tap("back"));
            Assert.True(Host.Tap("yes"));
            Host.Click(round == 0 ? "retry" : "Quit");
            Host.Frames(3);
        }
        // A plain attack afterwards is on the war base again.
        Assert.True(Host.Tap("offense"));
        Assert.True(Host.Tap("challenge"));
        Assert.False(GD.challenge_attack);
        Assert.Equal(6, G.total_building_count);
        Assert.Equal(new[] { 1 }, castle.ce.Select(d => d.inx));
        NoExceptions();
    }

    [Fact]
    public void TheAttackingQueenAndHealerKeepToTheirOwnSide()
    {
        Attack((0, "u1", 3), (0, "u8", 1), (4, "u2", 1));
        for (int i = 0; i < 3; i++) Deploy(GEN_INX.BABARIAN, 8 + i, 30);
        Deploy(GEN_INX.HEALER, 9, 31);
        Deploy(GEN_INX.ARCHERQUEEN, 6, 32);
        Host.Wait(5f);
        // The queen goes for the base, the healer follows its own troops.
        Assert.IsAssignableFrom<building>(GD.offense_archerqueen.target);
        healer h = GD.offense_army.OfType<healer>().Single();
        Assert.Equal(UNIT_MODE.OFFENSE, Assert.IsAssignableFrom<unit>(h.target).umode);
        NoExceptions();
    }

    // A unit swept diagonally toward the ring of walls moves one cell, not 1.5 into the wall.
    [Theory]
    [InlineData(16, 16, 1, 1)]
    [InlineData(16, 25, 1, -1)]
    [InlineData(25, 25, -1, -1)]
    [InlineData(25, 16, -1, 1)]
    public void AUnitSweptDiagonallyStopsAtAWall(int x, int z, int dx, int dz)
    {
        Attack(false, (0, "u1", 1));
        Deploy(GEN_INX.BABARIAN, x, z);
        earth u = (earth)GD.offense_army.Single();
        Vector3 from = new Vector3(Mathf.RoundToInt(u.tr.position.x), 0f, Mathf.RoundToInt(u.tr.position.z));
        u.wave(from + new Vector3(dx, 0f, dz));
        Host.Wait(0.9f);
        Assert.InRange((u.tr.position.x - from.x) * dx, 0.5f, 1f);
        Assert.InRange((u.tr.position.z - from.z) * dz, 0.5f, 1f);
        NoExceptions();
    }

    // A touch on the troop list that begins past its last item and ends on an item, the one
    // tapped before, selects nothing.
    [Fact]
    public void ATouchFromTheListsEmptyEndSelectsNoItem()
    {
        ArmyScreen();
        Add("u1");
        Add("u2");
        TapSlot(0);
        Add("u3");
        Assert.Equal(2, G.inx_dbar);
        Vector2 first = OnScreen(G.sv.scCamera, G.dbarmanager.dbarObjs[0].transform.position);
        Host.Drag(1000, 65, first.x, first.y);
        Assert.Equal(2, G.inx_dbar);
        NoExceptions();
    }

    [Fact]
    public void ALightningStrikeOneToTwoUnitsAwayWeakensWithDistance()
    {
        // Level 7 lightning strikes for 95; its first strike lands on the circle's centre, 1.2 units
        // from the hall's nearest cell and then from a wall: 95 x (2 - 1.2) = 76 each.
        Attack(false, (2, "u1", 2));
        building hall = (building)GD.MasterArray[0];
        wall w = GD.walls.First(x => x.tr.position.x == 17.5f && x.tr.position.z == 20.5f);
        Deploy(GEN_INX.LIGHTENING_S, 20f, 22.2f);
        Host.Wait(1.5f);
        Assert.InRange(hall.maxHP - hall.currentHP, 66f, 86f);
        Deploy(GEN_INX.LIGHTENING_S, 16.3f, 20.5f);
        Host.Wait(1.5f);
        Assert.InRange(w.maxHP - w.currentHP, 66f, 86f);
        NoExceptions();
    }

    [Fact]
    public void TheSkeletonSpellCastAtTheMapsEdgeSummonsItsSkeletons()
    {
        Attack((3, "u4", 1));
        Deploy(GEN_INX.SUMMON_S, 45, 20);
        Host.Wait(3f);
        Assert.Contains(GD.offense_army, u => u is skeleton);
        NoExceptions();
    }

    // War base 1 laid from this pack, then the army screen.
    static void ArmyScreen(byte[] pack)
    {
        Host.Boot(new string[0]);
        LoadBase(pack);
        Host.Tap("coc");
        Host.Tap("view");
        Assert.True(Host.Tap("offense"));
    }

    // A town hall alone: a P.E.K.K.A beside it swings every 1.8 s (its attack speed), and a level
    // 3 witch raises five skeletons with her first summon.
    [Fact]
    public void APekkaSwingsAtItsAttackSpeedAndAWitchRaisesHerWholeWave()
    {
        ArmyScreen(Pack(0, new dbar_subjects[0], (0, 11, 18, 18)));
        Add("u10");
        Page(1);
        Add("u7");
        Assert.True(Host.Tap("challenge"));
        building hall = (building)GD.MasterArray[0];
        Deploy(GEN_INX.PEKKA, 15, 20);
        List<float> hits = new List<float>();
        float hp = hall.currentHP;
        for (int f = 0; f < 400 && hits.Count < 4; f++, Host.Frame())
            if (hall.currentHP < hp) { hp = hall.currentHP; hits.Add(Time.time); }
        Assert.Equal(4, hits.Count);
        for (int i = 1; i < hits.Count; i++) Assert.InRange(hits[i] - hits[i - 1], 1.75f, 1.9f);
        Deploy(GEN_INX.WITCH, 6, 36);
        Host.Wait(2.5f);
        Assert.Equal(5, GD.offense_army.Count(u => u is skeleton));
        NoExceptions();
    }

    // The castle's two minions, poisoned while the only attacker is a miner tunnelling (not
    // alive), fly out of the cloud.
    [Fact]
    public void PoisonedDefendersFlyOutOfTheCloudWhileNoAttackerShows()
    {
        ArmyScreen(Pack(0, new[] { new dbar_subjects { inx = 12, Level = 1, Number = 2 } }, (0, 7, 40, 4), (90, 3, 6, 20)));
        Add("u1");
        Page(1);
        Add("u2");
        Page(3);
        Add("u1");
        Assert.True(Host.Tap("challenge"));
        // A barbarian brings the minions out and falls to them.
        Deploy(GEN_INX.BABARIAN, 3, 25);
        for (int f = 0; f < 600 && (GD.defense_army.Count == 0 || GD.offense_army.Count > 0); f++) Host.Frame();
        Assert.Equal(2, GD.defense_army.Count);
        Deploy(GEN_INX.MINER, 30, 34);
        Vector3 cloud = GD.defense_army[0].tr.position;
        Deploy(GEN_INX.POISON_S, cloud.x, cloud.z);
        Host.Wait(4f);
        Assert.All(GD.defense_army, u => Assert.True(u.GetDistance(cloud) > 4.2f));
        NoExceptions();
    }

    // Chooses the army (button, count on its page) and goes home.
    static void Army(params (int page, string button, int times)[] army)
    {
        ArmyScreen(false);
        Choose(army);
        Assert.True(Host.Tap("exit2"));
    }

    // Attacks the base laid from these objects (the town hall at level 11, no castle troops).
    static void AttackBase(params (int index, int lev, int x, int y)[] objs)
    {
        LoadBase(Pack(0, new dbar_subjects[0], objs.Prepend((0, 11, 34, 34)).ToArray()));
        Assert.True(Host.Tap("offense"));
        Assert.True(Host.Tap("challenge"));
    }

    static IEnumerable<float> Hits(GEN_INX ginx) => G.rep.clip.list_unit_skill.Where(g => g.ginx == ginx)
        .SelectMany(g => g.r_event).Where(e => e.replaymode == REPLAYMODE.EVENT_DAMAGE).Select(e => e.addtion_inform);

    [Fact]
    public void TowersLaidAgainAtAHigherLevelHitWithItsPowerAndTheBurstBarrelComesBack()
    {
        // The cannon and the archer tower in their second form and an xbow fight at level 1, then
        // the base is laid again at higher levels.
        Army((0, "u1", 30));
        cannon c = (cannon)GD.MasterArray[10];
        float recoil = 0f;
        for (int round = 0; round < 2; round++)
        {
            AttackBase((10, round == 0 ? 101 : 110, 12, 18), (17, round == 0 ? 101 : 110, 12, 24), (76, round == 0 ? 1 : 5, 18, 12));
            Drop(GEN_INX.BABARIAN, 30, 26);
            for (int f = 0; f < 450; f++)
            {
                Host.Frame();
                recoil = Math.Max(recoil, Vector3.Distance(c.danimation.anchor2.localPosition, c.attack_ani_position));
            }
            if (round == 0)
            {
                Assert.True(Host.Tap("back"));
                Assert.True(Host.Tap("yes"));
                Host.Click("Quit");
            }
        }
        Assert.Equal(new[] { 14.08f, 32.5f, 52f }, Hits(GEN_INX.BABARIAN).Distinct().OrderBy(h => h));
        // Bursts cut short (a barbarian fell or left the range) put the barrel back; no recoil
        // piles on another.
        Assert.InRange(recoil, 0.01f, 0.3f);
        NoExceptions();
    }

    [Fact]
    public void TowersPassOverTheCloakedQueen()
    {
        Army((0, "u1", 3), (4, "u2", 1));
        AttackBase((35, 5, 12, 18), (17, 5, 15, 14));
        Deploy(GEN_INX.ARCHERQUEEN, 16, 23.5f);
        TapSlot(Slot(GEN_INX.ARCHERQUEEN));
        for (int i = 0; i < 3; i++) Deploy(GEN_INX.BABARIAN, 11 + i, 25);
        Host.Wait(3f);
        // The towers aim at the barbarians: a few attack records, and the barbarians were hit.
        foreach (building b in new[] { GD.MasterArray[35], GD.MasterArray[17] })
            Assert.InRange(b.rdef.r_event.Count(e => e.replaymode == REPLAYMODE.EVENT_DEFENSE_ATTACK || e.replaymode == REPLAYMODE.EVENT_DEFENSE_ATTACK_KEEP), 1, 5);
        Assert.NotEmpty(Hits(GEN_INX.BABARIAN));
        NoExceptions();
    }

    [Fact]
    public void AnEarthquakeDealsItsWholeShareInEachBattle()
    {
        Army((3, "u2", 4));
        // A level 1 cannon and a wall; the quakes are at level 4 (25%).
        AttackBase((10, 1, 12, 18), (GD.start_wall_index, 1, 24, 19));
        building c = (building)GD.MasterArray[10];
        wall w = (wall)GD.MasterArray[GD.start_wall_index];
        for (int round = 0; round < 2; round++)
        {
            // Three quakes on the wall in the first battle, one in the next; one on the cannon.
            for (int i = 0; i < 3 - 2 * round; i++) Deploy(GEN_INX.EARTHQUAKE_S, 24, 19);
            Deploy(GEN_INX.EARTHQUAKE_S, 13.5f, 19.5f);
            Host.Wait(4f);
            Assert.Equal(105f, c.maxHP - c.currentHP, 1);
            Assert.True(w.alive);
            Assert.True(Host.Tap("back"));
            Assert.True(Host.Tap("yes"));
            Host.Click("retry");
            Host.Frames(3);
        }
        NoExceptions();
    }

    [Fact]
    public void AFallenBombTowersBombStaysAWhileAfterItsBlast()
    {
        Army((0, "u1", 40));
        AttackBase((35, 1, 12, 18));
        Drop(GEN_INX.BABARIAN, 40, 23);
        building bt = (building)GD.MasterArray[35];
        for (int f = 0; f < 900 && bt.alive; f++) Host.Frame();
        Assert.False(bt.alive);
        // 1 s fuse, 0.5 s warning, the blast, 0.5 s circle, then 3 s before it goes.
        Host.Wait(2.5f);
        Assert.NotNull(GameObject.Find("effect/bombtower_deffect(Clone)"));
        Host.Wait(3f);
        Assert.Null(GameObject.Find("effect/bombtower_deffect(Clone)"));
        NoExceptions();
    }

    [Fact]
    public void AnEagleArtilleryFrozenAndThawedStaysShutUntilEnoughTroopsAreDeployed()
    {
        ArmyScreen(Pack(0, new dbar_subjects[0], (0, 11, 18, 18), (37, 1, 30, 30)));
        Add("u1");
        Page(2);
        Add("u5", 2);
        Assert.True(Host.Tap("challenge"));
        eagleartillery eagle = (eagleartillery)GD.MasterArray[37];
        // Two freezes cast together (level 6: 9 s) end in one frame and have thawed the tower; a
        // spell counts 10 towards the 180 troops.
        TapSlot(Slot(GEN_INX.FREEZE_S));
        Fingers(TouchPhase.Began, Map(32f, 32f), Map(31f, 31f));
        Fingers(TouchPhase.Ended, Map(32f, 32f), Map(31f, 31f));
        Host.Wait(11f);
        Assert.Empty(GD.spellobjs);
        Assert.Equal(20, GD.amount_troop_deployed);
        Assert.NotEqual(Color.blue, eagle.danimation.anchor.GetComponent<Renderer>().material.color);
        Assert.Equal(0f, eagle.danimation.anchor.localPosition.z);
        NoExceptions();
    }
}
