// One test a job of the mod, through the plug-in as the host starts it. The hooks apply once per
// process, so the plug-in starts once and the tests stay in this class, which runs them in turn.
using System;
using System.Collections.Generic;
using System.Linq;
using Menu.Remix.MixedUI;
using MoreSlugcats;
using MouseSaint;
using UnityEngine;
using Xunit;

public class MouseSaintTests : IDisposable
{
    /// <summary>
    /// The static constructor runs once per process, before the first test's instance, so the hooks
    /// are patched only once.
    /// </summary>
    private static readonly MouseSaintPlugin plugin = new MouseSaintPlugin();

    static MouseSaintTests()
    {
        // The order matters: OnEnable adds the hooks, OnModsInit then runs the mod's hook, which
        // registers the options, and Initialize fills the options page that Boxes reads.
        plugin.OnEnable();
        new RainWorld().OnModsInit();
        MachineConnector.GetRegisteredOI("allaren.2").Initialize();
    }

    private static IEnumerable<OpCheckBox> Boxes() => MachineConnector.GetRegisteredOI("allaren.2").Tabs[0].items.OfType<OpCheckBox>();

    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every setting is
    /// off again before the next test starts.
    /// </summary>
    public void Dispose()
    {
        foreach (OpCheckBox box in Boxes())
            box.cfg.Value = false;
    }

    // An ascended Saint with its head at (500, 200), and the mouse on a creature 510 units away.
    private static (Player, Creature) Scene(bool npc = false)
    {
        Room room = new Room { game = new RainWorldGame { cameras = new[] { new RoomCamera { pos = new Vector2(300f, 100f) } } } };
        // The mouse at (700, 200) plus the camera at (300, 100) puts the cursor on the creature at
        // (1000, 300), 500 right of and 100 above the head.
        Futile.mousePosition = new Vector2(700f, 200f);
        return (new Player(room, new Vector2(500f, 200f)) { SlugCatClass = MoreSlugcatsEnums.SlugcatStatsName.Saint, isNPC = npc, monkAscension = true, godTimer = 100f },
            new Creature(room, new Vector2(1000f, 300f)));
    }

    private static void Frame(Player saint, bool left, bool right = true, bool thrw = false)
    {
        Input.mouseButtons[0] = left;
        Input.mouseButtons[1] = right;
        saint.input[0].thrw = thrw;
        saint.ClassMechanicsSaint();
    }

    [Fact]
    public void StartRegistersOneOptionsPageAndStopUnregistersTheSound()
    {
        OptionInterface options = MachineConnector.GetRegisteredOI("allaren.2");
        // A second OnModsInit must not register a new options page in place of the first.
        new RainWorld().OnModsInit();
        Assert.Same(options, MachineConnector.GetRegisteredOI("allaren.2"));
        Assert.Contains("snipersound", SoundID.values);
        plugin.OnDisable();
        Assert.DoesNotContain("snipersound", SoundID.values);
    }

    [Fact]
    public void OptionsPageHasTheThreeSettingsOffByDefault()
    {
        OptionInterface options = MachineConnector.GetRegisteredOI("allaren.2");
        options.Initialize();
        Assert.Equal("Main Page", Assert.Single(options.Tabs).name);
        Assert.Equal(new[] { "Mousesaint_sniper_sound", "Mousesaint_instant_pop", "Mousesaint_infinite_god_time" }, Boxes().Select(box => box.cfg.key));
        Assert.All(Boxes(), box => Assert.False(box.cfg.Value));
        Assert.Equal(new[] { "Sniper Sound", "Instant Pop", "Infinite God Time" }, options.Tabs[0].items.OfType<OpLabel>().Select(label => label.text));
    }

    [Fact]
    public void RightButtonAimsAtTheCursorWithoutCharging()
    {
        (Player saint, _) = Scene();
        Frame(saint, left: false);
        // The offset (500, 100) becomes burstY 40, because the game adds 60 to burstY; throw must
        // read as held after the frame while killFac stays 0.
        Assert.Equal((500f, 40f, true, 0f), (saint.burstX, saint.burstY, saint.input[0].thrw, saint.killFac));
    }

    // With no setting, the left button charges 0.025 a frame, so the 41st frame pops the burst at
    // the cursor, beyond the game's reach of 400; a setting changes the sound, charge or god timer.
    [Theory]
    [InlineData(null, 41, "SS_AI_Give_The_Mark_Boom", 58f)]
    [InlineData("Mousesaint_sniper_sound", 41, "snipersound", 58f)]
    [InlineData("Mousesaint_instant_pop", 1, "SS_AI_Give_The_Mark_Boom", 98f)]
    [InlineData("Mousesaint_infinite_god_time", 41, "SS_AI_Give_The_Mark_Boom", 100f)]
    public void LeftButtonFiresAsTheSettingsSay(string key, int frames, string sound, float godTimer)
    {
        // With key null, every setting is turned off.
        foreach (OpCheckBox box in Boxes())
            box.cfg.Value = box.cfg.key == key;
        (Player saint, Creature creature) = Scene();
        // One right-button-only frame aims before any charging starts.
        Frame(saint, left: false);
        for (int frame = 1; frame <= frames; frame++)
        {
            Assert.False(creature.dead);
            Frame(saint, left: true);
        }
        Assert.True(creature.dead);
        Assert.Equal(new[] { sound }, saint.room.played.Select(played => played.ToString()));
        // Each frame takes 1 from the god timer of 100: one aiming frame plus 41 firing frames
        // leaves 58, and one plus one leaves 98.
        Assert.Equal(godTimer, saint.godTimer);
    }

    [Fact]
    public void SettingsAreReadAtTheSaintsFirstFrame()
    {
        (Player saint, _) = Scene();
        Frame(saint, left: false);
        Boxes().First(box => box.cfg.key == "Mousesaint_instant_pop").cfg.Value = true;
        Frame(saint, left: true);
        // 0.025 is one ordinary charge step, so instant pop, turned on after the first frame, does
        // not apply to this saint.
        Assert.Equal(0.025f, saint.killFac);
    }

    [Theory]
    [InlineData(false, false, 0.525f)]
    [InlineData(true, true, 0.5f)]
    public void SaintNotAimingAndNpcSaintAreLeftToTheGame(bool npc, bool right, float killFac)
    {
        (Player saint, _) = Scene(npc);
        saint.killFac = 0.5f;
        Frame(saint, left: false, right, thrw: true);
        // With neither button held, the game's own throw charge runs: burstX stays 0 and killFac
        // goes from 0.5 to 0.525.
        Assert.Equal((0f, killFac), (saint.burstX, saint.killFac));
    }
}
