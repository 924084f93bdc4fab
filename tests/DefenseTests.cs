/*
 * Exercises the war-base screens of a booted host through taps, drags and raw touch frames,
 * reading results back through G and the Android calls Engine logs. Tests start from Defense or
 * Edit, which boot with no arguments and walk the menus. Objects are then pulled from the
 * scrolling bar by FromBar and found on screen through OnMap, which projects ground points with
 * the main camera. Placed counts a group's objects on the map across its inclusive index range in
 * building_round_inx. buildingNumber holds the group's stock left in the bar, so the two move in
 * opposite directions as objects are placed or deleted.
 */
using System.Collections.Generic;
using Player;
using UnityEngine;
using Xunit;

// Browsing the war bases, editing one, the auto wall row, the castle troops and saving a base.
public class DefenseTests : GameTest
{
    /// <summary>
    /// Group numbers, used as the first index of building_round_inx and buildingNumber and matched
    /// against inx in the bar list.
    /// </summary>
    const int Mortar = 1, Cannon = 3, Castle = 26, Wall = 35;

    static BUILDING_OBJ Obj(int inx) => (BUILDING_OBJ)G.gd.MasterArray[inx];

    static void Defense()
    {
        Host.Boot(new string[0]);
        Host.Tap("coc");
        Host.Tap("view");
        Host.Tap("defense");
    }

    static void Edit()
    {
        Defense();
        Host.Tap("edit");
    }

    static Vector2 OnMap(float x, float z)
    {
        Vector3 p = G.mainCam.WorldToScreenPoint(new Vector3(x, 0f, z));
        return new Vector2(p.x, p.y);
    }

    static Vector2 OnMap(int inx) => OnMap(Obj(inx).tr.position.x, Obj(inx).tr.position.z);

    static void Drag(Vector2 a, Vector2 b) => Host.Drag(a.x, a.y, b.x, b.y);

    static void Touch(Vector2 p) => Host.Touch(p.x, p.y);

    // The bar item of a building group, the bar scrolled until it shows.
    static Vector2 BarItem(int group)
    {
        // The item's position in the bar list is also its index into DOBJ.
        int i = G.gd.list_dedit_subject_buildings.FindIndex(d => d.inx == group);
        Vector3 p = G.sv.scCamera.WorldToScreenPoint(G.dbarmanager.DOBJ[i].transform.position);
        // An x under 1240 counts as in view; otherwise the bar is dragged left 900 pixels and
        // given 2 s to settle, then searched again until the item shows.
        if (p.x < 1240) return new Vector2(p.x, p.y);
        Host.Drag(1200, 65, 300, 65);
        Host.Wait(2);
        return BarItem(group);
    }

    // Drags the next object of the group out of the bar to (x, z); returns its MasterArray index.
    static int FromBar(int group, float x, float z)
    {
        Drag(BarItem(group), OnMap(x, z));
        // The dragged object must fall in the group's inclusive index range, which confirms the
        // drag picked one up.
        Assert.InRange(G.movingIndex, G.building_round_inx[group, 0], G.building_round_inx[group, 1]);
        return G.movingIndex;
    }

    // One finger through the given map points, without lifting in between.
    static void Gesture(params Vector2[] points)
    {
        // Each Moved frame carries the step from the previous point as its delta; the finger lifts
        // at the last point, and 0.1 s passes so the release is handled.
        Engine.SetTouches(new Touch(0, points[0], Vector2.zero, TouchPhase.Began));
        Host.Frame();
        for (int i = 1; i < points.Length; i++)
        {
            Engine.SetTouches(new Touch(0, points[i], (Vector3)points[i] - points[i - 1], TouchPhase.Moved));
            Host.Frame();
        }
        Engine.SetTouches(new Touch(0, points[points.Length - 1], Vector2.zero, TouchPhase.Ended));
        Host.Wait(0.1f);
    }

    static int Placed(int group)
    {
        int n = 0;
        // useInMap is 1 for an object on the map and 0 otherwise, as the asserts show, so the sum
        // counts placed objects.
        for (int a = G.building_round_inx[group, 0]; a <= G.building_round_inx[group, 1]; a++) n += Obj(a).useInMap;
        return n;
    }

    [Fact]
    public void BrowsingStepsThroughTheTenBasesCopiesPastesAndExits()
    {
        Defense();
        // Bases wrap: left from 1 goes to 10, and two rights from 10 go to 1 and then 2.
        Assert.Equal("War Base   1/10", G.tx_mapstate.text);
        Assert.True(Host.Tap("left"));
        Assert.Equal("War Base   10/10", G.tx_mapstate.text);
        Host.Tap("right");
        Host.Tap("right");
        Assert.Equal("War Base   2/10", G.tx_mapstate.text);
        Host.Tap("left");
        Host.Tap("edit");
        // Base 1 is saved and then copied; pasting onto base 2 puts its town hall, index 0, on the
        // map.
        Host.Tap("save");
        Host.Tap("copy");
        Host.Tap("right");
        Assert.Equal(0, Obj(0).useInMap);
        Assert.True(Host.Tap("paste"));
        Assert.Equal(1, Obj(0).useInMap);
        Assert.Equal(G.gd.maps[0], G.gd.maps[1]);
        // The pasted map is equal in value to the copy but is a separate instance.
        Assert.NotSame(G.gd.maps[0], G.gd.maps[1]);
        Assert.True(Host.Tap("exit"));
        Assert.Equal(DISPLAYMODE.READY, G.displayMode);
        NoExceptions();
    }

    [Fact]
    public void EditingPlacesMovesDeletesLevelsSwitchesModesSavesAndCancels()
    {
        Edit();
        Assert.Equal(1, Obj(0).useInMap);
        int cannons = G.buildingNumber[Cannon];
        int cannon = FromBar(Cannon, 10, 30);
        // Taking an object from the bar lowers the group's stock by one, and delete gives it back.
        Assert.Equal(cannons - 1, G.buildingNumber[Cannon]);
        int mortar = FromBar(Mortar, 16, 30);
        int wall = FromBar(Wall, 30, 30);
        Assert.Equal(1, Obj(wall).useInMap);

        Drag(OnMap(cannon), OnMap(10, 20));
        Assert.Equal(18, Obj(cannon).DB_In().y);
        Assert.True(Host.Tap("delete"));
        Assert.Equal(0, Obj(cannon).useInMap);
        Assert.Equal(cannons, G.buildingNumber[Cannon]);

        Touch(OnMap(mortar));
        Assert.Equal(new[] { "cancel", "save", "alldelete", "delete", "BG", "up", "down", "mode" },
            Host.VisibleButtons().FindAll(n => !char.IsDigit(n[0])));
        Host.Tap("down");
        Assert.Equal(9, Obj(mortar).lev);
        Host.Tap("mode");
        Assert.True(((mortar)Obj(mortar)).twotwo);

        Host.Tap("save");
        // The save writes this base as a 1693-byte array.
        Assert.Contains("[android] setStageN(0, byte[1693])", Engine.AndroidCalls);
        Host.Tap("right");
        // Base 2 lacks the mortar; going back to base 1 reloads it with its saved level and mode,
        // and the deleted cannon stays off.
        Assert.Equal(0, Obj(mortar).useInMap);
        Host.Tap("left");
        Assert.Equal(1, Obj(mortar).useInMap);
        Assert.Equal(9, Obj(mortar).lev);
        Assert.True(((mortar)Obj(mortar)).twotwo);
        Assert.Equal(0, Obj(cannon).useInMap);

        Host.Tap("edit");
        Host.Tap("alldelete");
        Host.Tap("yes");
        Assert.Equal(0, Obj(mortar).useInMap);
        // cancel drops the unsaved clear and restores the saved layout, wall included.
        Host.Tap("cancel");
        Assert.Equal(1, Obj(mortar).useInMap);
        Assert.Equal(1, Obj(wall).useInMap);
        NoExceptions();
    }

    [Theory]
    [InlineData(true, "Set the Town Hall")]
    [InlineData(false, "can't save")]
    public void SavingIsRefusedWithoutTheTownHallOrWithAnObjectNotPutDown(bool deleteHall, string message)
    {
        Edit();
        if (deleteHall)
        {
            Host.Tap("delete");
        }
        else
        {
            // A tap on the bar puts the cannon in the middle of the view, on the town hall.
            Touch(BarItem(Cannon));
            // movingObject stays set while the cannon overlaps the hall, and save refuses because
            // of it.
            Assert.True(Obj(G.movingIndex).movingObject);
        }
        Host.Tap("save");
        Assert.Contains(message, Host.Messages);
        // A refused save writes nothing and stays in the editor at state 2.
        Assert.DoesNotContain(Engine.AndroidCalls, c => c.Contains("setStageN"));
        Assert.Equal(2, G.defensemode_event_state);
        if (!deleteHall)
        {
            // Once the cannon is moved clear, the same save goes through.
            Drag(OnMap(G.movingIndex), OnMap(10, 30));
            Host.Tap("save");
            Assert.Contains("[android] setStageN(0, byte[1693])", Engine.AndroidCalls);
        }
        NoExceptions();
    }

    [Fact]
    public void AMoveOntoAnOccupiedPlaceIsRefusedAndALineMovesAndDeletesTogetherUntilTheEditEnds()
    {
        Edit();
        int cannon = FromBar(Cannon, 10, 22);
        // The cannon cannot land on the hall: it stays left of the hall's footprint and is no
        // longer left moving.
        Drag(OnMap(cannon), OnMap(22, 22));
        building c = (building)Obj(cannon), hall = (building)Obj(0);
        Assert.True(c.maxx < hall.minx);
        Assert.False(c.movingObject);

        int wall = FromBar(Wall, 10, 28);
        Drag(OnMap(wall), OnMap(14, 28));
        int walls = G.buildingNumber[Wall];
        // Touching empty ground first and then the wall makes the wall the selection that line
        // works from.
        Touch(OnMap(35, 18));
        Touch(OnMap(wall));
        Assert.True(Host.Tap("line"));
        // line gathers five walls into list_group; one drag moves them all to y 31, and delete
        // removes them together, returning all five to stock.
        Assert.Equal(5, G.list_group.Count);
        Drag(OnMap(wall), OnMap(10.5f, 31.5f));
        Assert.All(G.list_group, w => Assert.Equal(31, w.DB_In().y));
        Host.Tap("delete");
        Assert.Equal(0, Placed(Wall));
        Assert.Equal(walls + 5, G.buildingNumber[Wall]);

        // A line left by "cancel" is not what the next edit deletes.
        wall = FromBar(Wall, 10, 28);
        Drag(OnMap(wall), OnMap(12, 28));
        Host.Tap("line");
        Host.Tap("cancel");
        Host.Tap("edit");
        // After the fresh edit, delete removes the town hall, not the line left by cancel.
        Host.Tap("delete");
        Assert.Equal(0, Obj(0).useInMap);
        NoExceptions();
    }

    [Fact]
    public void LevelsStayWithinTheTownHallsLimitsAndKeepTheMode()
    {
        Edit();
        Host.Tap("up");
        // The hall rises one level to 11, but the mortar cannot go above 10.
        Assert.Equal(11, Obj(0).lev);
        int mortar = FromBar(Mortar, 16, 30);
        Host.Tap("up");
        Assert.Equal(10, Obj(mortar).lev);
        Host.Tap("mode");
        // The mode survives a level change.
        Host.Tap("down");
        Assert.Equal(9, Obj(mortar).lev);
        Assert.True(((mortar)Obj(mortar)).twotwo);
        Touch(OnMap(0));
        Host.Tap("down");
        Host.Tap("down");
        // Dropping the hall to 9 pulls the mortar down to the limit_hall entry in row 8, one below
        // the hall's level.
        Assert.Equal(9, Obj(0).lev);
        Assert.Equal(G.limit_hall[8, mortar], Obj(mortar).lev);
        int wall = FromBar(Wall, 30, 30);
        // A new wall starts at the wall limit for that hall level, and up cannot pass it.
        Assert.Equal(G.limit_wall[8, 1], Obj(wall).lev);
        Host.Tap("up");
        Assert.Equal(G.limit_wall[8, 1], Obj(wall).lev);
        NoExceptions();
    }

    [Fact]
    public void DraggingOutFromAWallLaysARowThatSkipsTakenCellsStopsAtTheEdgeAndShrinks()
    {
        Edit();
        FromBar(Cannon, 14, 30);
        int wall = FromBar(Wall, 10.5f, 30.5f);
        int stock = G.buildingNumber[Wall];
        // The finger goes out to 18.5 and comes back to 15.4, so the row grows and then shrinks to
        // end at cell 15.
        Gesture(OnMap(10.5f, 30.5f), OnMap(12, 30.5f), OnMap(16.5f, 30.5f), OnMap(18.5f, 30.5f), OnMap(15.4f, 30.5f));
        // Cells 11 to 15 along y 30, less the cannon's 13 and 14.
        Assert.Equal(4, Placed(Wall));
        // Stock was read after the first wall at cell 10 was placed, so only the three row walls
        // at 11, 12 and 15 come off it; four walls are placed in all.
        Assert.Equal(stock - 3, G.buildingNumber[Wall]);
        Assert.Equal(15, Obj(G.movingIndex).DB_In().x);

        int end = FromBar(Wall, 40.5f, 20.5f);
        Drag(OnMap(end), OnMap(46f, 20.5f));
        // Dragged toward 46, the row stops at x 43; walls at 40 to 43 add four more, eight in all.
        Assert.Equal(43, Obj(G.movingIndex).DB_In().x);
        Assert.Equal(8, Placed(Wall));
        NoExceptions();
    }

    [Fact]
    public void CastleTroopsAreChosenWithinItsCapacitySavedAndShown()
    {
        Edit();
        FromBar(Castle, 30, 30);
        Assert.True(Host.Tap("castle"));
        // Eight taps on c3 add only seven, because the castle's capacity stops the eighth.
        for (int i = 0; i < 8; i++) Host.Tap("c3");
        List<dbar_subjects> cc = G.gd.maps_clancastle_unit[0];
        Assert.Single(cc);
        Assert.Equal(7, cc[0].Number);
        Host.Tap("c_del");
        Host.Tap("c_page");
        Host.Tap("c1");
        // After c_del and a tap on c1 from the next page, the list still has one entry, now of
        // six.
        Assert.Equal(6, cc[0].Number);
        Assert.Single(cc);
        Host.Tap("c_close");
        Host.Tap("save");
        // Four bytes more than the 1693 written for bases saved in the other tests.
        Assert.Contains("[android] setStageN(0, byte[1697])", Engine.AndroidCalls);
        Host.Tap("right");
        Host.Tap("left");
        Touch(OnMap(G.gd.cc_binx));
        // After the reload, the castle's info shows the saved troops against its capacity.
        Assert.Contains("texts: Clan Castle Troops : 30/35", Host.Show());
        NoExceptions();
    }

    // A row that used the last wall in stock still shrinks when the finger comes back, and the
    // walls it gives back return to the bar.
    [Fact]
    public void ARowThatTookTheLastWallShrinksBackIntoTheBar()
    {
        Edit();
        // Ten downs take the hall to level 1.
        for (int i = 0; i < 10; i++) Host.Tap("down");
        Assert.Equal(1, Obj(0).lev);
        FromBar(Wall, 10.5f, 30.5f);
        Assert.Equal(26, G.buildingNumber[Wall]);
        Gesture(OnMap(10.5f, 30.5f), OnMap(12, 30.5f), OnMap(38.5f, 30.5f), OnMap(15.4f, 30.5f));
        // The row runs out to 38.5 and back to 15.4, leaving six walls; stock drops from 26 to 21,
        // so five came from the bar.
        Assert.Equal(6, Placed(Wall));
        Assert.Equal(21, G.buildingNumber[Wall]);
        // The bar list shows the same 21.
        Assert.Contains(G.gd.list_dedit_subject_buildings, d => d.inx == Wall && d.Number == 21);
        NoExceptions();
    }

    // Each skeleton trap keeps its own mode in a saved base: here the third alone (bit 0).
    [Fact]
    public void ASavedBaseKeepsEachSkeletonTrapsMode()
    {
        Host.Boot(new string[0]);
        // The base is loaded before the menus are opened, so the defense view shows it.
        LoadBase(Pack(1, new dbar_subjects[0], (0, 11, 20, 20), (82, 2, 5, 5), (83, 2, 8, 5), (84, 2, 11, 5)));
        Host.Tap("coc");
        Host.Tap("view");
        Host.Tap("defense");
        // Traps 82, 83 and 84 are read in that order, and only the last has earthMode.
        Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(new[] { 82, 83, 84 }, i => ((skeletontrap)Obj(i)).earthMode));
        NoExceptions();
    }
}
