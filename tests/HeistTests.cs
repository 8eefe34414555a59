// Runs the mod as the game does: a new game on the stand-in, the script created in a folder holding the
// test's own scripts/armenianheist.ini, then keys, controls, moves and kills, each followed by a frame.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

public class HeistTests : IDisposable
{
    /// <summary>
    /// Key K and MoneyAmount 1234 are what the tests check for: pressing K starts the heist and the
    /// final payment is 1234.
    /// </summary>
    const string Settings = "[settings]\nKey=K\nMoneyAmount=1234\n";
    static readonly Vector3 DoorMarker = new Vector3(241.7905f, 360.1667f, 104.6186f);
    static readonly Vector3 CoverMarker = new Vector3(251.6204f, 358.1052f, 104.7364f);
    static readonly Vector3 StoreGoonsMarker = new Vector3(243.5125f, 364.8509f, 104.7382f);
    static readonly Vector3 Hideout = new Vector3(-226.094f, -2647.082f, 6.000292f);
    static readonly Vector3 ContainerMarker = new Vector3(-229.6122f, -2657.648f, 5.000294f);
    static readonly Vector3 CaseMarker = new Vector3(-229.4932f, -2662.951f, 5.198705f);

    /// <summary>
    /// Collects console output, which UI.Show writes as one "kind: text" line per message. A
    /// message is left out when it repeats the last one of its kind, so a prompt appears once
    /// however many frames it stays up.
    /// </summary>
    readonly StringWriter screen = new StringWriter();
    /// <summary>
    /// This is a fresh random folder under the temp path for each test instance. Dispose first
    /// moves the current directory off it, because Windows will not delete the working directory,
    /// and then removes it with all its contents.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Script script;

    public void Dispose()
    {
        Environment.CurrentDirectory = Path.GetTempPath();
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Start may run twice in one test. Any earlier ini is deleted first, so Start(null) leaves no
    /// file and ScriptSettings.Load gives no values. Output is redirected and Game.NewGame runs
    /// before the script is constructed, so the script sees only a fresh world and player.
    /// </summary>
    void Start(string settings)
    {
        Directory.CreateDirectory(Path.Combine(folder, "scripts"));
        File.Delete(Path.Combine(folder, "scripts", "armenianheist.ini"));
        if (settings != null)
            File.WriteAllText(Path.Combine(folder, "scripts", "armenianheist.ini"), settings);
        Environment.CurrentDirectory = folder;
        Console.SetOut(screen);
        Game.NewGame();
        script = new Test.Main();
    }

    /// <summary>
    /// Each RaiseTick adds 33 ms to World.time, so Frames(100) is 3300 ms. That is past the 3000 ms
    /// a synchronized scene takes at rate 1, which makes it enough to finish one.
    /// </summary>
    void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            script.RaiseTick();
    }

    void Key(Keys key)
    {
        script.RaiseKeyDown(key);
        Frames(1);
    }

    /// <summary>
    /// Game.NextFrame turns last frame's presses into just-pressed, so the control reads as just
    /// pressed only in this one Tick and is cleared by the next.
    /// </summary>
    void Press(GTA.Control control)
    {
        Game.PressControl(control);
        Frames(1);
    }

    /// <summary>
    /// The player is placed exactly at position, with no walking in between, and one frame runs so
    /// the script sees where the player now stands.
    /// </summary>
    void GoTo(Vector3 position)
    {
        Game.Player.Character.Position = position;
        Frames(1);
    }

    void Kill(params Ped[] peds)
    {
        foreach (Ped ped in peds)
            ped.Kill();
        Frames(1);
    }

    /// <summary>
    /// Living peds come out in the order they were created. The tests rely on that order when they
    /// pick goons[0] or goons[7].
    /// </summary>
    static Ped[] LivingPeds => World.Entities.OfType<Ped>().Where(ped => ped != Game.Player.Character && !ped.IsDead).ToArray();

    /// <summary>
    /// Model equality compares the hashes, and names are lower-cased before hashing, so the match
    /// ignores case.
    /// </summary>
    static Prop[] Props(string model) => World.Entities.OfType<Prop>().Where(prop => prop.Model == new Model(model)).ToArray();

    // The heist played up to the end of each part, as the player would; a second time in the same game.
    void BlowTheDoor()
    {
        if (script == null)
            Start(Settings);
        Key(Keys.K);
        GoTo(DoorMarker);
        Press(GTA.Control.Context);
        Frames(100);
        GoTo(CoverMarker);
        Press(GTA.Control.Cover);
        Frames(3);
    }

    void KillTheStoreGoons()
    {
        BlowTheDoor();
        GoTo(StoreGoonsMarker);
        Press(GTA.Control.Context);
        Kill(LivingPeds);
    }

    [Fact]
    public void The_key_from_the_settings_starts_the_heist()
    {
        Start(Settings);
        // J is not the key the settings name, so nothing is shown and no blip is made.
        Key(Keys.J);
        Assert.Equal("", screen.ToString());
        Assert.Empty(World.Blips);

        Key(Keys.K);
        Assert.Contains("notify: Drive to the location I sent you . You will know what to do after.", screen.ToString());
        Blip blip = Assert.Single(World.Blips);
        Assert.Equal("Armenian Gang heist", blip.Name);
        Assert.True(blip.ShowRoute);
        Assert.Equal(new Vector3(241.2484f, 358.3255f, 105.5936f), blip.Position);

        // With no ini there are no settings, yet J alone starts the heist again in the new game.
        Start(null);
        Key(Keys.J);
        Assert.Single(World.Blips);
    }

    [Fact]
    public void The_bomb_breaches_the_door()
    {
        Start(Settings);
        Key(Keys.K);
        Prop door = World.CreateProp(new Model("v_ilev_epsstoredoor"), new Vector3(241.5f, 360.5f, 105.6f), false, false);
        // Two units east of the marker, the Context press plants no bomb. The door is still moved
        // to its fixed place and frozen.
        GoTo(new Vector3(DoorMarker.X + 2f, DoorMarker.Y, DoorMarker.Z));
        Press(GTA.Control.Context);
        Frames(2);
        Assert.Empty(Props("prop_ld_bomb"));
        Assert.Equal(new Vector3(241.3621f, 361.0471f, 105.8883f), door.Position);
        Assert.Equal(159.9f, door.Heading);
        Assert.True(door.FreezePosition);

        GoTo(DoorMarker);
        Press(GTA.Control.Context);
        // The press moves the player to this spot before the scene plays.
        Assert.Equal(new Vector3(242.0241f, 360.7802f, 104.7381f), Game.Player.Character.Position);
        Frames(2);
        Assert.False(Assert.Single(Props("prop_ld_bomb")).FreezePosition);
        Assert.Single(Props("hei_p_m_bag_var22_arm_s"));
        Assert.NotNull(World.RenderingCamera);

        Frames(100);
        Assert.Null(World.RenderingCamera);
        Assert.Empty(Props("hei_p_m_bag_var22_arm_s"));
        Prop bomb = Assert.Single(Props("prop_ld_bomb"));
        Assert.Equal(new Vector3(241.9299f, 360.718f, 106.3193f), bomb.Position);
        Assert.True(bomb.FreezePosition);

        GoTo(CoverMarker);
        Assert.True(door.FreezePosition);
        Press(GTA.Control.Cover);
        // The explosion is printed as soon as Cover is pressed. ExplosionType names no members, so
        // the type prints as a number.
        Assert.Contains("explosion: 29 at 241.7905, 360.1667, 105.1", screen.ToString());
        Frames(1);
        Assert.False(door.FreezePosition);
    }

    [Fact]
    public void The_store_goons_talk_then_die_and_the_gang_stands_at_Elysian_Island()
    {
        BlowTheDoor();
        Ped[] storeGoons = LivingPeds;
        Assert.Equal(2, storeGoons.Length);
        GoTo(StoreGoonsMarker);
        // Two looped effects are running when the player reaches the goons, and the Context press
        // stops both.
        Assert.Equal(2, World.LoopedParticleEffects);
        Press(GTA.Control.Context);
        Assert.Equal(0, World.LoopedParticleEffects);
        Assert.Contains("subtitle: Show me where the fuck is the Armenian boss !", screen.ToString());
        Assert.Contains("subtitle: ~r~Goon : ~w~Ok please just dont kill me ! , He's located at ~Y~Elysian Island", screen.ToString());
        // With one goon still alive both blips remain and no hideout vehicles exist yet. Only the
        // second kill removes the blips and fills the hideout.
        Kill(storeGoons[0]);
        Assert.True(storeGoons[0].CurrentBlip.Exists());
        Assert.Empty(World.Entities.OfType<Vehicle>());

        Kill(storeGoons[1]);
        Assert.All(storeGoons, storeGoon => Assert.False(storeGoon.CurrentBlip.Exists()));
        Blip blip = Assert.Single(World.Blips);
        Assert.Equal("Armenian Location", blip.Name);
        Assert.True(blip.ShowRoute);
        Assert.Equal(4, World.Entities.OfType<Vehicle>().Count(vehicle => vehicle.Position.DistanceTo(Hideout) < 60f));
        Assert.Equal(8, LivingPeds.Count(goon => goon.Position.DistanceTo(Hideout) < 60f));
        Assert.Equal(new Vector3(-229.5615f, -2660.045f, 5.0018f), Assert.Single(Props("tr_prop_tr_container_01a")).Position);
    }

    [Fact]
    public void The_goons_turn_hostile_at_the_hideout_and_all_eight_must_die()
    {
        KillTheStoreGoons();
        Ped[] goons = LivingPeds;
        // Seventy units north of the hideout is outside the 60-unit radius the counts above use,
        // and no goon gets a blip there.
        GoTo(new Vector3(Hideout.X, Hideout.Y + 70f, Hideout.Z));
        Assert.All(goons, goon => Assert.Null(goon.CurrentBlip));

        GoTo(Hideout);
        // One more frame passes before the blips and the hostile relationship are checked.
        Frames(1);
        Assert.All(goons, goon => Assert.True(goon.CurrentBlip.Exists()));
        Assert.All(goons, goon => Assert.Equal(Relationship.Hate, World.GetRelationshipBetweenGroups(Game.Player.Character.RelationshipGroup, goon.RelationshipGroup)));

        Kill(goons[0]);
        Assert.False(goons[0].CurrentBlip.Exists());
        Assert.True(goons[1].CurrentBlip.Exists());
        // Skip(1).Take(6) kills goons 1 to 6 and leaves goons[7] alive, so the container gives no
        // prompt and no grinder appears.
        Kill(goons.Skip(1).Take(6).ToArray());
        GoTo(ContainerMarker);
        Press(GTA.Control.Context);
        Frames(2);
        Assert.Empty(Props("tr_prop_tr_grinder_01a"));
        Assert.DoesNotContain("open the Container", screen.ToString());

        Kill(goons[7]);
        // One more frame follows the last kill before the help prompt is expected.
        Frames(1);
        Assert.Contains("help: Press ~INPUT_CONTEXT~ to open the Container", screen.ToString());
    }

    [Fact]
    public void The_container_opens_and_the_statue_is_paid_for()
    {
        KillTheStoreGoons();
        GoTo(Hideout);
        Kill(LivingPeds);
        GoTo(ContainerMarker);
        Press(GTA.Control.Context);
        Frames(1);
        Assert.Single(Props("tr_prop_tr_grinder_01a"));
        Assert.Empty(Props("tr_prop_tr_adv_case_01a"));

        Frames(100);
        Assert.Single(Props("tr_prop_tr_adv_case_01a"));
        Assert.Empty(Props("tr_prop_tr_grinder_01a"));
        Assert.Empty(Props("tr_prop_tr_container_01a"));
        Assert.Single(Props("prop_container_03_ld"));
        Assert.Empty(World.Entities.OfType<Vehicle>());

        GoTo(CaseMarker);
        Press(GTA.Control.Context);
        Frames(100);
        Assert.Contains("help: Press ~INPUT_ATTACK~ to steal it", screen.ToString());
        // The case has been opened, but the player is not paid until Attack.
        Assert.Equal(0, Game.Player.Money);

        Press(GTA.Control.Attack);
        Frames(100);
        Assert.Contains("notification: ~y~Anon : Great Job , Im sending the payment now", screen.ToString());
        Assert.Equal(1234, Game.Player.Money);
        // Another 3300 ms pass without a second payment.
        Frames(100);
        Assert.Equal(1234, Game.Player.Money);

        // Clearing the output does not clear UI's memory of the last help text. The check below
        // still works because that last text was the steal prompt, not the container one.
        screen.GetStringBuilder().Clear();
        KillTheStoreGoons();
        // This time the goons are left alive, so going to the container gives no prompt.
        GoTo(Hideout);
        GoTo(ContainerMarker);
        Frames(1);
        Assert.DoesNotContain("open the Container", screen.ToString());
    }
}
