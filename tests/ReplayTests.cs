using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

// Recording a battle and playing it again (REPLAY).
public class ReplayTests : GameTest
{
    // A town hall, two cannons, an archer tower, a bomb, a skeleton trap (on the ground) and the
    // clan castle.
    static readonly byte[] Base = Pack(0x10, new[] { new dbar_subjects { inx = 1, Level = 5, Number = 2 } }, (0, 5, 20, 20), (10, 3, 14, 21), (11, 3, 27, 20), (17, 3, 21, 15),
        (38, 2, 21, 27), (82, 1, 19, 30), (90, 3, 15, 14));

    // War base 1 holds Base; the army screen gets 20 barbarians, 20 archers, a lightning and the
    // archer queen.
    static void Attack()
    {
        Host.Boot(new string[0]);
        LoadBase(Base);
        Host.Tap("coc");
        Host.Tap("view");
        Host.Tap("offense");
        for (int i = 0; i < 20; i++) Host.Tap("u1");
        for (int i = 0; i < 20; i++) Host.Tap("u2");
        while (G.unit_screen_index != 2) Host.Tap("right");
        Host.Tap("u1");
        while (G.unit_screen_index != 4) Host.Tap("right");
        Host.Tap("u2");
        Assert.True(Host.Tap("challenge"));
    }

    static Vector2 OnScreen(Camera cam, Vector3 p)
    {
        Vector3 s = cam.WorldToScreenPoint(p);
        return new Vector2(s.x, s.y);
    }

    static void TapSlot(int slot)
    {
        Vector2 s = OnScreen(G.sv.scCamera, G.dbarmanager.dbarObjs[slot].transform.position);
        Host.Touch(s.x, s.y);
    }

    // Slot i of the deploy bar, then n taps on the map along z from x.
    static void Deploy(int slot, int n, float x, float z)
    {
        TapSlot(slot);
        for (int i = 0; i < n; i++)
        {
            Vector2 p = OnScreen(G.mainCam, new Vector3(x + i, 0f, z));
            Host.Touch(p.x, p.y);
        }
    }

    // What a battle or its replay showed: when (on the record clock) and where each unit first
    // stood, where it last stood alive, and when each building fell.
    class Seen
    {
        public Dictionary<ushort, (float t, Vector3 p)> units = new Dictionary<ushort, (float, Vector3)>();
        public Dictionary<int, float> fell = new Dictionary<int, float>();
        public Dictionary<ushort, Vector3> last = new Dictionary<ushort, Vector3>();
    }

    // Frames until the game stops (GAMEOVER) or the time is up, noting what shows.
    static Seen Watch(float seconds)
    {
        Seen seen = new Seen();
        for (int i = 0; i < seconds * 30 && !G.GAMEOVER; i++)
        {
            Host.Frame();
            float t = G.getGentime_record();
            foreach (unit u in GD.offense_army.Concat(GD.defense_army))
            {
                if (!seen.units.ContainsKey(u.ID)) seen.units[u.ID] = (t, u.tr.position);
                if (u.alive) seen.last[u.ID] = u.tr.position;
            }
            foreach (building b in GD.list_building)
                if (!b.alive && !seen.fell.ContainsKey(b.master_Index)) seen.fell[b.master_Index] = t;
        }
        return seen;
    }

    // The army put down: ten barbarians, ten archers, a lightning on the right cannon, and the
    // queen, who then cloaks (her ability).
    static Seen Fight(float seconds)
    {
        Attack();
        Deploy(0, 10, 15, 34);
        Deploy(1, 10, 15, 33);
        Deploy(2, 1, 28, 21.5f);
        Deploy(3, 1, 25, 34);
        TapSlot(3);
        return Watch(seconds);
    }

    // The replay shows each recorded unit where and when it was put down, and the buildings fall
    // as in the battle (a building takes one recorded event a frame, so a crowd's hits can make it
    // fall a little later).
    static void SameAsRecorded(replayclip clip, Seen fought, Seen replayed)
    {
        foreach (replay_gen_element g in clip.list_unit_skill.Where(g => g.ginx < GEN_INX.LIGHTENING_S || g.ginx > GEN_INX.SUMMON_S))
        {
            var (t, p) = replayed.units[g.ID];
            Assert.InRange(t - g.gentime, 0f, 0.05f);
            Assert.Equal(g.pos_x, p.x, 2);
            Assert.Equal(g.pos_z, p.z, 2);
        }
        Assert.Equal(fought.fell.Keys.OrderBy(k => k), replayed.fell.Keys.OrderBy(k => k));
        foreach (var f in fought.fell) Assert.InRange(replayed.fell[f.Key] - f.Value, -0.05f, 1f);
    }

    [Fact]
    public void AWonBattlePlaysAgainFromTheResultsBoard()
    {
        Seen fought = Fight(60);
        Assert.Equal("Victory", Host.Messages.Last());
        var stood = GD.offense_army.ToDictionary(u => u.ID, u => u.tr.position);
        Assert.NotEmpty(stood);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Host.Click("replay");
        Host.Frame();
        // The won field is cleared and the base stands again.
        Assert.Equal(DISPLAYMODE.REPLAY, G.displayMode);
        Assert.Empty(GD.offense_army);
        Assert.All(GD.list_building, b => Assert.True(b.alive));
        Seen replayed = Watch(60);
        SameAsRecorded(G.rep.clip, fought, replayed);
        Assert.Equal(2, Host.Messages.Count(m => m == "Victory"));
        Assert.Equal("100%", G.playpercent.text);
        // The same units stand, the troops where the battle left them (the queen records her steps
        // cell by cell).
        Assert.Equal(stood.Keys.OrderBy(k => k), GD.offense_army.Select(u => u.ID).OrderBy(k => k));
        foreach (unit u in GD.offense_army.Where(u => u.master_Index <= (int)GEN_INX.BOWLER))
            Assert.True(Vector3.Distance(stood[u.ID], u.tr.position) < 0.2f);
        NoExceptions();
    }

    [Fact]
    public void PlayChangesTheSpeedPauseStopsTheClockAndYesGoesBackToTheBoard()
    {
        Seen fought = Fight(12);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Host.Click("replay");
        Host.Frame();
        Assert.Equal("x1", G.px_tm.text);
        Assert.True(Host.Tap("play"));
        Assert.Equal("x2", G.px_tm.text);
        float t = G.getGentime_record();
        Host.Wait(1f);
        Assert.Equal(t + 2f, G.getGentime_record(), 1);
        Assert.True(Host.Tap("play"));
        Assert.Equal("x4", G.px_tm.text);
        Assert.Equal(4f, Time.timeScale);
        Assert.True(Host.Tap("pause"));
        t = G.getGentime_record();
        int shown = GD.offense_army.Count;
        Host.Wait(2f);
        Assert.Equal(t, G.getGentime_record());
        Assert.Equal(shown, GD.offense_army.Count);
        Assert.True(Host.Tap("play"));
        Assert.Equal("x1", G.px_tm.text);
        Assert.Equal(1f, Time.timeScale);
        // "yes" goes back to the results board, and its "replay" plays the battle from the start.
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Assert.Equal(DISPLAYMODE.INIT, G.displayMode);
        Assert.Contains("[replay]", Engine.GuiText);
        Host.Click("replay");
        Host.Frame();
        Assert.Empty(GD.offense_army);
        SameAsRecorded(G.rep.clip, fought, Watch(20));
        NoExceptions();
    }

    // Every field of every element of a clip, in order.
    static List<object> Fields(replayclip c)
    {
        List<object> f = new List<object> { c.endtime, c.percent, c.recordingDone };
        foreach (replay_gen_element g in c.list_unit_skill)
        {
            f.Add((g.ID, g.kindofunit, g.ginx, g.pos_x, g.pos_z, g.lev, g.gentime, g.usethis));
            f.AddRange(g.r_event.Select(e => (object)(e.occur, e.replaymode, e.addtion_inform, e.usethis)));
            f.AddRange(g.r_active.Select(a => (object)(a.endtime, a.replaymode, a.d_x, a.d_z, a.usethis)));
        }
        foreach (replay_defense_element d in c.list_defense)
        {
            f.Add(d.usethis);
            f.AddRange(d.r_event.Select(e => (object)(e.occur, e.replaymode, e.addtion_inform, e.usethis)));
        }
        return f;
    }

    [Fact]
    public void AClipReadFromItsPackHoldsTheSameElements()
    {
        Fight(6);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        replayclip recorded = G.rep.clip;
        // Troops, the lightning, the castle's defenders, and events of units and buildings.
        Assert.Contains(recorded.list_unit_skill, g => g.ginx == GEN_INX.LIGHTENING_S);
        Assert.Contains(recorded.list_unit_skill, g => g.kindofunit == KINDTROOP.DEFENSE_TROOP);
        Assert.Contains(recorded.list_unit_skill, g => g.r_event.Count > 0 && g.r_active.Count > 0);
        Assert.Equal(gmdata.allobjectNumber, recorded.list_defense.Length);
        Assert.Contains(recorded.list_defense, d => d.r_event.Count > 0);
        byte[] pack = recorded.getPack();
        G.rep.Setpack(pack);
        Assert.NotSame(recorded, G.rep.clip);
        Assert.Equal(Fields(recorded), Fields(G.rep.clip));
        // The same download handed over twice (mission and results board) gives the same clip.
        G.rep.Setpack(pack);
        Assert.Equal(Fields(recorded), Fields(G.rep.clip));
        NoExceptions();
    }

    [Fact]
    public void AClipFromTheMissionBoardPlaysTheSameWay()
    {
        Seen fought = Fight(12);
        List<unit> fighting = GD.offense_army.Where(u => u.alive && u.master_Index <= (int)GEN_INX.BOWLER).ToList();
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        // Where the troops (the queen aside, as above) stood when "yes" ended the battle.
        var stood = fighting.ToDictionary(u => u.ID, u => u.tr.position);
        int percent = G.rep.clip.percent;
        Assert.InRange(percent, 1, 99);
        byte[] clip = G.rep.clip.getPack();
        // Another day: the mission board hands over the downloaded clip and map. Both handlers of
        // the download read the clip, the map is laid, then the replay starts.
        Host.Boot(new string[0]);
        Host.Tap("coc");
        Host.Tap("view");
        G.ChangeDisplayMode(DISPLAYMODE.MISSION);
        G.ms.gameObject.SetActive(true);
        G.ms.current_using_list_index = 0;
        G.rep.Setpack(clip);
        G.rep.Setpack(clip);
        G.ms.pack_preview(Base);
        G.mission_to_replay();
        Assert.Contains("[android] admobhide()", Engine.AndroidCalls);
        Seen replayed = Watch(30);
        SameAsRecorded(G.rep.clip, fought, replayed);
        // The replay stops at the clip's end on the recorded percent.
        Assert.True(G.GAMEOVER);
        Assert.InRange(G.getGentime_record() - G.rep.clip.endtime, 0f, 0.05f);
        Assert.Equal(percent + "%", G.playpercent.text);
        foreach (var st in stood) Assert.True(Vector3.Distance(st.Value, replayed.last[st.Key]) < 0.2f);
        Assert.DoesNotContain(GD.offense_army, u => u.alive);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Assert.Equal(DISPLAYMODE.MISSION, G.displayMode);
        Assert.Equal("[android] admobshow()", Engine.AndroidCalls.Last());
        NoExceptions();
    }

    [Fact]
    public void TroopsRagedByTheKingsIronfistPlayAgainWithDoubledPower()
    {
        Host.Boot(new string[0]);
        LoadBase(Base);
        Host.Tap("coc");
        Host.Tap("view");
        Host.Tap("offense");
        for (int i = 0; i < 3; i++) Host.Tap("u1");
        while (G.unit_screen_index != 4) Host.Tap("right");
        Host.Tap("u1");
        Assert.True(Host.Tap("challenge"));
        Deploy(0, 3, 15, 34);
        Deploy(1, 1, 16, 35);
        TapSlot(1);
        Host.Wait(1f);
        Assert.Contains(GD.offense_army, u => u.master_Index == 0 && u.ironfist_ragestate);
        Host.Wait(12f);
        Assert.DoesNotContain(GD.offense_army, u => u.ironfist_ragestate);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Host.Click("replay");
        bool doubled = false;
        for (int f = 0; f < 420; f++)
        {
            Host.Frame();
            doubled |= GD.offense_army.Any(u => u.master_Index == 0 && u.power == u.base_power * 2f);
        }
        Assert.True(doubled);
        // The rage's end plays again too.
        Assert.DoesNotContain(GD.offense_army, u => u.ironfist_ragestate);
        NoExceptions();
    }

    // The castle's minions, frozen while they wait, thaw on the record and stand until the time is
    // over; the replay plays their thaw after their last recorded action.
    [Fact]
    public void AFreezeEndingAfterTheLastRecordedActionPlaysAgain()
    {
        Host.Boot(new string[0]);
        LoadBase(Pack(0, new[] { new dbar_subjects { inx = 12, Level = 1, Number = 2 } }, (0, 7, 40, 4), (90, 3, 6, 20)));
        Host.Tap("coc");
        Host.Tap("view");
        Host.Tap("offense");
        Host.Tap("u1");
        Host.Tap("u1");
        while (G.unit_screen_index != 2) Host.Tap("right");
        Host.Tap("u5");
        Assert.True(Host.Tap("challenge"));
        // A barbarian brings the minions out and falls to them; the other stays on the bar.
        Deploy(0, 1, 3, 25);
        for (int f = 0; f < 600 && (GD.defense_army.Count == 0 || GD.offense_army.Count > 0); f++) Host.Frame();
        Vector3 at = GD.defense_army[0].tr.position;
        Deploy(1, 1, at.x, at.z);
        Host.Wait(211f);
        Assert.Equal("Time Over", G.playtime.text);
        Assert.All(GD.defense_army, u => Assert.Contains(u.rgen.r_event, e => e.replaymode == REPLAYMODE.EVENT_SPELL_FREEZE_END));
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Host.Click("replay");
        Host.Frame();
        Watch(20);
        Assert.Equal(2, GD.defense_army.Count(u => u.alive));
        NoExceptions();
    }
}
