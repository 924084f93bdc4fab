// The host does Unity's part: these are the prefabs (the game's Resources folder). Each is a blank
// placeholder object that carries the component its loader reads and every child object and field
// that component's code touches. There is no art: renderers only hold state.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Builds one placeholder object for each prefab path the game loads and registers it with the
    /// engine. Register clears the name list and then, for each path, calls a builder. Add passes
    /// the built root to Engine.RegisterPrefab and records the path, so Names follows registration
    /// order. Each builder adds the game component and points its fields at child objects made with
    /// Make: renderers, text meshes, line renderers and particle emitters. Footprint and IsTrap
    /// look up the game class that has the prefab's name in gm's assembly, which sets each
    /// building's collider size and whether it gets the "touchlimit" tag.
    /// </summary>
    public static class Prefabs
    {
        // Building prefabs (d_animation), loaded by BUILDING_OBJ.buildinginit(name).
        public static readonly string[] Buildings =
        {
            "townhall", "laboratory", "armycamp", "buildershut", "airbomb", "airdefense", "airsweeper",
            "archerqueenaltar", "archertower", "babarkingaltar", "barracks", "bomb", "bombtower", "cannon",
            "clancastle", "darkbarracks", "darkelixirdrill", "darkelixirstoragy", "darkspellfactory",
            "eagleartillery", "elixircollector", "elixirstoragy", "giantbomb", "goldmine", "goldstoragy",
            "grandwardenalter", "hiddentesla", "infernotower", "mortar", "seekingairmine", "skeletontrap",
            "spellfactory", "springtrap", "wizardtower", "xbow",
        };

        // Unit prefabs (u_animation), loaded by unit.unitinit(name).
        public static readonly string[] Units =
        {
            "archer", "archerqueen", "babarian", "babarianking", "babydragon", "balloon", "bowler", "dragon",
            "giant", "goblin", "golem", "golemite", "grandwarden", "healer", "hogrider", "lavahound", "lavapup",
            "miner", "minion", "pekka", "skeleton", "skeleton_sky", "valkyrie", "wallbreaker", "witch", "wizard",
        };

        // The heroes keep their health bar and level shown (u_animation.king).
        static readonly HashSet<string> Heroes = new HashSet<string> { "babarianking", "archerqueen", "grandwarden" };

        // Particle effects (bombeffect), loaded by gmdata.init.
        public static readonly string[] Effects =
        {
            "effect/bowleffect", "effect/minereffect", "effect/bomb", "effect/bombm", "effect/bombtoweref",
            "effect/springeffect", "targetmark", "bullet_dragon", "effect/ef_tome", "effect/balloondie",
        };

        /// <summary>
        /// Each arrow gets an arrowsc and one hidden Renderer on its root (ArrowPrefab).
        /// </summary>
        public static readonly string[] Arrows = { "arrow", "fireball", "fireball_witch" };

        /// <summary>
        /// Built as bullet_archer, with the root Renderer wired into its mrenderer field.
        /// </summary>
        public static readonly string[] ArcherBullets =
            { "bullet_archer", "bullet_cannon", "bullet_xbow", "bullet_archer_lava", "bullet_pup", "bullet_minion" };

        /// <summary>
        /// Built as bullet_wizard, with the root Renderer wired into its renderer field.
        /// </summary>
        public static readonly string[] WizardBullets = { "bullet_wizard", "bullet_witch", "bullet_babydragon", "bullet_bomb" };

        // Names the player shows for the buildings (d_animation.name).
        static readonly Dictionary<string, string> Titles = new Dictionary<string, string>
        {
            { "townhall", "Town Hall" }, { "laboratory", "Laboratory" }, { "armycamp", "Army Camp" },
            { "buildershut", "Builder's Hut" }, { "airbomb", "Air Bomb" }, { "airdefense", "Air Defense" },
            { "airsweeper", "Air Sweeper" }, { "archerqueenaltar", "Archer Queen Altar" },
            { "archertower", "Archer Tower" }, { "babarkingaltar", "Barbarian King Altar" },
            { "barracks", "Barracks" }, { "bomb", "Bomb" }, { "bombtower", "Bomb Tower" }, { "cannon", "Cannon" },
            { "clancastle", "Clan Castle" }, { "darkbarracks", "Dark Barracks" },
            { "darkelixirdrill", "Dark Elixir Drill" }, { "darkelixirstoragy", "Dark Elixir Storage" },
            { "darkspellfactory", "Dark Spell Factory" }, { "eagleartillery", "Eagle Artillery" },
            { "elixircollector", "Elixir Collector" }, { "elixirstoragy", "Elixir Storage" },
            { "giantbomb", "Giant Bomb" }, { "goldmine", "Gold Mine" }, { "goldstoragy", "Gold Storage" },
            { "grandwardenalter", "Grand Warden Altar" }, { "hiddentesla", "Hidden Tesla" },
            { "infernotower", "Inferno Tower" }, { "mortar", "Mortar" }, { "seekingairmine", "Seeking Air Mine" },
            { "skeletontrap", "Skeleton Trap" }, { "spellfactory", "Spell Factory" }, { "springtrap", "Spring Trap" },
            { "wizardtower", "Wizard Tower" }, { "xbow", "X-Bow" }, { "wall", "Wall" },
        };

        /// <summary>
        /// The paths in the order Add received them.
        /// </summary>
        static readonly List<string> registered = new List<string>();

        // Every name registered by the last Register().
        public static IReadOnlyList<string> Names => registered;

        // Registers every prefab (call inside a scene build, before anything instantiates them).
        public static void Register()
        {
            // Clearing first keeps Names to a single registration when the host boots again;
            // otherwise every boot would append the whole list once more.
            registered.Clear();
            // Every name in Buildings has an entry in Titles, which BuildingPrefab indexes
            // directly, so a building added without a title makes Register throw.
            foreach (string name in Buildings) Add(name, BuildingPrefab(name));
            Add("wall", WallPrefab());
            foreach (string name in Units) Add(name, UnitPrefab(name));
            foreach (string name in Effects) Add(name, EffectPrefab(name, 12));
            Add("moveMark", MoveMarkPrefab());
            foreach (string name in Arrows) Add(name, ArrowPrefab(name));
            Add("dbar_obj_units", BarItemPrefab());
            Add("cunit_unit_board", CastleBoardElementPrefab());
            Add("condition_unit", ConditionTilePrefab());
            Add("msg1", MessagePrefab());
            Add("circle", PicturePrefab("circle"));
            // The lambda sets whichever field each bullet class uses for its renderer, because the
            // classes differ between mrenderer and renderer.
            foreach (string name in ArcherBullets) Add(name, Bullet<bullet_archer>(name, (b, r) => b.mrenderer = r));
            foreach (string name in WizardBullets) Add(name, Bullet<bullet_wizard>(name, (b, r) => b.renderer = r));
            Add("bullet_bowler", Bullet<bullet_bowler>("bullet_bowler", (b, r) => b.renderer = r));
            // bullet_wing's wiring ignores the renderer and points tr at its own transform; the
            // hidden Renderer is still added to the root.
            Add("bullet_wing", Bullet<bullet_wing>("bullet_wing", (b, r) => b.tr = b.transform));
            Add("bullet_eg", Bullet<bullet_eagle>("bullet_eg", (b, r) => b.mrenderer = r));
            Add("targetmark_eagle", PicturePrefab("targetmark_eagle"));
            Add("mortar_ball", Bullet<d_arrow>("mortar_ball", (b, r) => b.renderer = r));
            Add("effect/bombtower_deffect", BombTowerDeathPrefab());
            Add("levmark", LevelMarkPrefab());
            Add("checked", PicturePrefab("checked"));
            Add("opennode", PicturePrefab("opennode"));
        }

        static void Add(string path, GameObject root)
        {
            Engine.RegisterPrefab(path, root);
            // Names records the path whatever the engine does with a repeated one, so a duplicate
            // path would appear twice in the list.
            registered.Add(path);
        }

        // Side of the collider that covers a building's footprint, in cells (read from its class:
        // node4_3 marks 3x3 cells, node3_2 and node5_2 2x2, node2_1 and a trap one, a giant bomb 2x2).
        public static int Footprint(string name)
        {
            // Only a type whose full name is exactly the prefab name is found, so a class inside a
            // namespace or spelled differently falls back to a footprint of 1.
            System.Type t = typeof(gm).Assembly.GetType(name);
            if (t == null) return 1;
            // The first matching check wins, so a class that derives node4_3 gets 3 before the
            // 2-cell checks run.
            if (typeof(node4_3).IsAssignableFrom(t)) return 3;
            if (typeof(node3_2).IsAssignableFrom(t) || typeof(node5_2).IsAssignableFrom(t)) return 2;
            if (typeof(giantbomb).IsAssignableFrom(t)) return 2;
            return 1;
        }

        public static bool IsTrap(string name)
        {
            // Uses the same lookup as Footprint: a name with no matching class counts as not a
            // trap.
            System.Type t = typeof(gm).Assembly.GetType(name);
            return t != null && typeof(trap).IsAssignableFrom(t);
        }

        // ---- one builder per component kind ----

        // d_animation: the building's body, turret anchors, HP line, ground patch, range circles and
        // the name / level / extra labels shown while selected.
        static d_animation Animation(GameObject root, string title)
        {
            d_animation d = root.AddComponent<d_animation>();
            // Each of these is a child with its own Renderer, so the game can move or hide the
            // body and the two turret anchors separately through their transforms.
            d.buildingbody = Make.RendererChild(root, "buildingbody").transform;
            d.anchor = Make.RendererChild(root, "anchor").transform;
            d.anchor2 = Make.RendererChild(root, "anchor2").transform;
            d.linerendererbg = Make.RendererChild(root, "linerendererbg", false);
            // The HP line starts 1.5 units left of centre and 2.5 up, and its second point lies 3
            // units further along x, so a full bar spans 3 units. It stays disabled until the game
            // turns it on.
            GameObject line = Make.Child(root, "linerenderer", new Vector3(-1.5f, 2.5f, 0f));
            d.linerenderer = line.AddComponent<LineRenderer>();
            d.linerenderer.enabled = false;
            d.linerenderer.SetPosition(0, Vector3.zero);
            d.linerenderer.SetPosition(1, new Vector3(3f, 0.25f, 0f));
            d.grassrenderer = Make.RendererChild(root, "grass");
            // The three labels are hidden and stacked at height 3, at local z 1, 0.5 and 0. Under
            // a camera looking down with screen up along +Z, this shows the name above the level
            // above the extra line.
            d.name = Make.TextChild(root, "name", title, false);
            d.name.transform.localPosition = new Vector3(0f, 3f, 1f);
            d.level = Make.TextChild(root, "level", "", false);
            d.level.transform.localPosition = new Vector3(0f, 3f, 0.5f);
            d.addtion = Make.TextChild(root, "addtion", "", false);
            d.addtion.transform.localPosition = new Vector3(0f, 3f, 0f);
            // Two range circles, both hidden until the game shows them.
            d.circleLine = new[] { Make.RendererChild(root, "circleLine0", false), Make.RendererChild(root, "circleLine1", false) };
            d.base_scale = new Vector3(1f, 1f, 1f);
            return d;
        }

        static GameObject BuildingPrefab(string name)
        {
            bool isTrap = IsTrap(name);
            int cells = Footprint(name);
            // Traps get no tag and every other building gets "touchlimit".
            GameObject root = Make.Obj(name, null, isTrap ? null : "touchlimit");
            d_animation d = Animation(root, Titles[name]);
            d.istrap = isTrap;
            // The box side equals the footprint in cells, and it is 2 high and centred 1 up, so it
            // covers y 0 to 2. For example, a 3-cell building gets a 3 x 2 x 3 box, which the
            // host's tap raycasts hit.
            Make.Box(root, new Vector3(cells, 2f, cells), new Vector3(0f, 1f, 0f));
            // Only these three buildings get a beam controller; every other building carries just
            // d_animation.
            switch (name)
            {
                case "grandwardenalter":
                case "hiddentesla":
                    {
                        lrcontrol l = root.AddComponent<lrcontrol>();
                        l.lr = Line(root, "lr");
                        break;
                    }
                case "infernotower":
                    {
                        lrcontrol_infe l = root.AddComponent<lrcontrol_infe>();
                        // Five separate beams and one text label.
                        l.lrs = new LineRenderer[5];
                        for (int i = 0; i < 5; i++) l.lrs[i] = Line(root, "lr" + i);
                        l.tmtext = Make.TextChild(root, "tmtext");
                        break;
                    }
            }
            return root;
        }

        static GameObject WallPrefab()
        {
            // Unlike the buildings, the wall root has a Renderer of its own, and its box is always
            // one cell wide.
            GameObject root = Make.Obj("wall", null, "touchlimit");
            root.AddComponent<Renderer>();
            d_animation d = Animation(root, Titles["wall"]);
            d.iswall = true;
            Make.Box(root, new Vector3(1f, 2f, 1f), new Vector3(0f, 1f, 0f));
            return root;
        }

        static LineRenderer Line(GameObject parent, string name)
        {
            // Both ends sit at the origin and the line is disabled, so nothing is drawn until the
            // game sets its points and enables it.
            LineRenderer lr = Make.Child(parent, name).AddComponent<LineRenderer>();
            lr.enabled = false;
            lr.SetPosition(0, Vector3.zero);
            lr.SetPosition(1, Vector3.zero);
            return lr;
        }

        // u_animation: the body (anchor and renderer), where effects start, the HP line and the
        // level label.
        static GameObject UnitPrefab(string name)
        {
            GameObject root = Make.Obj(name);
            u_animation u = root.AddComponent<u_animation>();
            // The body renderer is a child of the anchor, so moving or scaling the anchor carries
            // the body with it.
            GameObject anchor = Make.Child(root, "body_anchor");
            u.body_anchor = anchor.transform;
            u.body_renderer = Make.RendererChild(anchor, "body");
            u.effect_pos = Make.Child(root, "effect_pos", new Vector3(0f, 1f, 0.5f)).transform;
            // The HP line runs 1 unit from x -0.5, so it is centred over the unit. A value of 1
            // means full health, and unlike a building's line it starts enabled.
            GameObject line = Make.Child(root, "linerenderer", new Vector3(-0.5f, 1.5f, 0f));
            u.linerenderer = line.AddComponent<LineRenderer>();
            u.linerenderer.SetPosition(0, Vector3.zero);
            u.linerenderer.SetPosition(1, new Vector3(1f, 0f, 0f));
            u.linerendererbg = Make.RendererChild(root, "linerendererbg");
            u.linerenderer_value = 1f;
            u.tx = Make.TextChild(root, "tx", "", false);
            u.tx.transform.localPosition = new Vector3(0f, 1.8f, 0f);
            // Only the three names in Heroes are marked king.
            u.king = Heroes.Contains(name);
            if (name == "grandwarden")
            {
                grandwarden_ctl g = root.AddComponent<grandwarden_ctl>();
                g.lr = Line(root, "lr");
            }
            return root;
        }

        // bombeffect: a set of particle emitters (each with its Renderer); the troop-hit overload
        // reads up to 12 of them.
        static GameObject EffectPrefab(string name, int emitters)
        {
            GameObject root = Make.Obj(name);
            bombeffect b = root.AddComponent<bombeffect>();
            b.tr = root.transform;
            // The array length follows the emitters argument. Register passes 12, which gives
            // children ef0 to ef11.
            b.efs = new ParticleEmitter[emitters];
            for (int i = 0; i < emitters; i++) b.efs[i] = Emitter(root, "ef" + i);
            return root;
        }

        static ParticleEmitter Emitter(GameObject parent, string name)
        {
            GameObject go = Make.Child(parent, name);
            // Each emitter sits on its own child, with a Renderer beside it.
            go.AddComponent<Renderer>();
            return go.AddComponent<ParticleEmitter>();
        }

        static GameObject MoveMarkPrefab()
        {
            GameObject root = Make.Obj("moveMark");
            movemark m = root.AddComponent<movemark>();
            m.tr = root.transform;
            // The text label is shown from the start.
            m.tx = Make.TextChild(root, "tx");
            m.emm = Make.RendererChild(root, "emm");
            return root;
        }

        static GameObject ArrowPrefab(string name)
        {
            GameObject root = Make.Obj(name);
            arrowsc a = root.AddComponent<arrowsc>();
            // The Renderer sits on the root itself and stays hidden until the game shows the
            // arrow.
            a.renderer = root.AddComponent<Renderer>();
            a.renderer.enabled = false;
            return root;
        }

        // A projectile: its component and the Renderer on its root.
        static GameObject Bullet<T>(string name, System.Action<T, Renderer> wire) where T : MonoBehaviour
        {
            GameObject root = Make.Obj(name);
            // The Renderer starts hidden; wire receives the new component and this Renderer.
            Renderer r = root.AddComponent<Renderer>();
            r.enabled = false;
            wire(root.AddComponent<T>(), r);
            return root;
        }

        // A bar item (scrollview child): tagged "dbar" with a collider facing the bar camera, which
        // looks along +Z; icon, background, count and level.
        static GameObject BarItemPrefab()
        {
            GameObject root = Make.Obj("dbar_obj_units", null, "dbar");
            // The box is square in x and y and 1 deep along z, facing a camera that looks along
            // +Z.
            Make.Box(root, new Vector3(Scene0.BarItemSize, Scene0.BarItemSize, 1f), Vector3.zero);
            dbar_display_objs d = root.AddComponent<dbar_display_objs>();
            d.tr = root.transform;
            d.IMG_bg = Make.RendererChild(root, "IMG_bg");
            d.IMG_center = Make.RendererChild(root, "IMG_center");
            d.TM_number = Make.TextChild(root, "TM_number");
            // A negative z pulls the number and level 0.1 towards the bar camera; the number sits
            // below the icon and the level at its upper left.
            d.TM_number.transform.localPosition = new Vector3(0f, -0.55f, -0.1f);
            d.TM_level = Make.TextChild(root, "TM_level");
            d.TM_level.transform.localPosition = new Vector3(-0.55f, 0.55f, -0.1f);
            // Plain Materials that are told apart only by their names.
            d.mUnits = new Material { name = "units" };
            d.mBuildings = new Material { name = "buildings" };
            d.Selected_Effect_Scale = 1.2f;
            return root;
        }

        // One troop on the clan-castle board.
        static GameObject CastleBoardElementPrefab()
        {
            GameObject root = Make.Obj("cunit_unit_board");
            element_ctl e = root.AddComponent<element_ctl>();
            e.tr = root.transform;
            e.unit_image = Make.RendererChild(root, "unit_image");
            e.number = Make.TextChild(root, "number");
            // The count sits below and nearer the top-down view, and the level sits to the left
            // and further back.
            e.number.transform.localPosition = new Vector3(0f, 0.1f, -0.5f);
            e.level = Make.TextChild(root, "level");
            e.level.transform.localPosition = new Vector3(-0.5f, 0.1f, 0.5f);
            return root;
        }

        // A tile of the upload board: tagged "mission", its name is set to its board index.
        static GameObject ConditionTilePrefab()
        {
            GameObject root = Make.Obj("condition_unit", null, "mission");
            // The box is flat, 0.7 by 1.05 in x and z and 0.2 thick, so a camera looking straight
            // down hits it.
            Make.Box(root, new Vector3(0.7f, 0.2f, 1.05f), Vector3.zero);
            condition_unit_ctls c = root.AddComponent<condition_unit_ctls>();
            c.bg = Make.RendererChild(root, "bg");
            c.unit = Make.RendererChild(root, "unit");
            c.bg_level = Make.RendererChild(root, "bg_level");
            c.maxlevel = Make.TextChild(root, "maxlevel");
            c.maxlevel.transform.localPosition = new Vector3(0f, 0.1f, -0.4f);
            return root;
        }

        // A popup message: the text and its renderer on the root, hidden until used.
        static GameObject MessagePrefab()
        {
            GameObject root = Make.Obj("msg1");
            msg1 m = root.AddComponent<msg1>();
            // Make.Text puts the TextMesh and a disabled Renderer on the root, and tx_renderer
            // picks up that same Renderer. Enabling it is what makes the popup text count as
            // shown, and the host prints messages only from msg1 objects at the scene root.
            m.text = Make.Text(root, "", false);
            m.tx_renderer = root.GetComponent<Renderer>();
            m.tr = root.transform;
            m.preColor = Color.white;
            return root;
        }

        // Something that only draws: a Renderer on the root.
        static GameObject PicturePrefab(string name)
        {
            GameObject root = Make.Obj(name);
            // A Renderer with no collider, so raycasts pass through and the host's Locate never
            // finds it.
            root.AddComponent<Renderer>();
            return root;
        }

        // The bomb a falling bomb tower leaves: emitters, the bomb and the blast circle.
        static GameObject BombTowerDeathPrefab()
        {
            GameObject root = Make.Obj("effect/bombtower_deffect");
            bt_deffect b = root.AddComponent<bt_deffect>();
            // Three emitters, ef0 to ef2. The bomb renderer starts shown and the blast circle
            // starts hidden.
            b.efs = new ParticleEmitter[3];
            for (int i = 0; i < 3; i++) b.efs[i] = Emitter(root, "ef" + i);
            b.bombrenderer = Make.RendererChild(root, "bomb");
            b.mcircle = Make.RendererChild(root, "mcircle", false);
            return root;
        }

        // A level label over a building (gm.GetTMESH).
        static GameObject LevelMarkPrefab()
        {
            GameObject root = Make.Obj("levmark");
            levmark l = root.AddComponent<levmark>();
            // Make.Text leaves the Renderer enabled by default, so this label is visible from the
            // start, unlike the building labels.
            l.text = Make.Text(root);
            l.tr = root.transform;
            return root;
        }
    }
}
