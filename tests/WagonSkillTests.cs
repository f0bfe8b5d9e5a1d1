/*
 * Tests load the plug-in through Program after writing its cfg file, then check four things: skill
 * registration, the Harmony patches on Vagon.SetMass and Chat.InputText, wagon mass and skill gain
 * from pulling, and the chat command. xUnit builds a new instance for each test. The constructor
 * therefore makes a fresh local player, clears the injector's registry and creates the config
 * folder. Dispose removes every patch owned by the plug-in's GUID and deletes the cfg, so the next
 * test's Load starts unpatched.
 */
using System;
using System.IO;
using HarmonyLib;
using Pipakin.SkillInjectorMod;
using UnityEngine;
using Xunit;
using Plugin = WagonSkill.WagonSkill;

// Harmony's patches hold for the whole process: the tests stay in one class and undo them.
public class WagonSkillTests : IDisposable
{
    private const string CfgPath = "BepInEx/config/" + Plugin.GUID + ".cfg";
    /// <summary>
    /// The cast of the Skill ID 7 that Load writes, used to raise and read the plug-in's skill on
    /// the player.
    /// </summary>
    private const Skills.SkillType Skill = (Skills.SkillType)7;
    private readonly Player m_player = Program.CreatePlayer();

    public WagonSkillTests()
    {
        SkillInjector.RegisteredSkills.Clear();
        Directory.CreateDirectory("BepInEx/config");
    }

    public void Dispose()
    {
        new Harmony(Plugin.GUID).UnpatchAll(Plugin.GUID);
        File.Delete(CfgPath);
    }

    private static void Load(string line)
    {
        // The extra line comes last under [General], and Bind takes the last matching line; with
        // an empty line, Enabled keeps its default.
        File.WriteAllText(CfgPath, "[General]\nSkill ID = 7\nWeight Cap = 100\n" + line);
        Program.LoadPlugin();
    }

    private static bool Patched(Type type, string method)
    {
        // GetPatchInfo gives null for a method that was never patched, which makes this false
        // instead of throwing.
        return Harmony.GetPatchInfo(AccessTools.Method(type, method))?.Owners.Contains(Plugin.GUID) == true;
    }

    private static float Mass(Vagon wagon)
    {
        return wagon.GetComponent<Rigidbody>().mass;
    }

    [Fact]
    public void LoadRegistersTheSkillAndPatchesUnlessDisabled()
    {
        Load("Enabled = false");
        Assert.Empty(SkillInjector.RegisteredSkills);
        Assert.False(Patched(typeof(Vagon), "SetMass") || Patched(typeof(Chat), "InputText"));

        // A second load in the same test, now without the Enabled line, so the default lets Awake
        // register and patch.
        Load("");
        Assert.Equal("Wagons", SkillInjector.RegisteredSkills[7].Name);
        Assert.True(Patched(typeof(Vagon), "SetMass") && Patched(typeof(Chat), "InputText"));
    }

    [Fact]
    public void PullingLightensLinkedWagonsDownToBaseMassAndTrainsOnlyTheDirectOne()
    {
        Load("");
        m_player.RaiseSkill(Skill, 50f);
        Vagon[] wagons = Program.CreateWagons(m_player);

        // Skill 50, then 52, of 100 takes 500, then 520, of ten times the cap off.
        Program.Pull(wagons, 900f);
        // The pulled wagon gets 900 − 500 = 400. The chained one is set after the skill rose to
        // 52, so it gets 900 − 520 = 380. The loose wagon keeps 900.
        Assert.Equal(new[] { 400f, 380f, 900f }, Array.ConvertAll(wagons, Mass));
        // Only the directly pulled wagon trained, adding 2 points.
        Assert.Equal(0.52f, m_player.GetSkills().GetSkillFactor(Skill));

        Program.Pull(wagons, 700f);
        // 700 − 520 would be 180, below 300, so both linked wagons stop at BaseMass.
        Assert.Equal(new[] { Program.BaseMass, Program.BaseMass, 700f }, Array.ConvertAll(wagons, Mass));
    }

    [Fact]
    public void TrainingNeedsStaminaAndMovementAndTheWeightAnEnabledLocalPlayer()
    {
        Load("");
        m_player.RaiseSkill(Skill, 10f);
        Vagon[] wagons = Program.CreateWagons(m_player);
        m_player.m_stamina = 0f;
        Program.Pull(wagons, 900f);
        m_player.m_stamina = 1f;
        m_player.m_moveDir = new Vector3();
        // With no stamina, and then with no move direction, the skill stays at the 10 points
        // raised by hand.
        Program.Pull(wagons, 900f);
        Assert.Equal(0.1f, m_player.GetSkills().GetSkillFactor(Skill));

        Plugin.ModEnabled.Value = false;
        Program.Pull(wagons, 900f);
        Assert.Equal(900f, Mass(wagons[0]));
        Plugin.ModEnabled.Value = true;
        Player.m_localPlayer = null;
        // Clearing either ModEnabled or the local player leaves the given mass unchanged.
        Program.Pull(wagons, 900f);
        Assert.Equal(900f, Mass(wagons[0]));
    }

    [Fact]
    public void WagonCommandAnswersWithTheReductionAndOtherLinesShowAsTyped()
    {
        Load("");
        m_player.RaiseSkill(Skill, 30f);
        Chat chat = new Chat();
        Program.Type(chat, "/wagon");
        Program.Type(chat, "hello");
        // Skill 30 of 100 takes 300 off ten times the cap. The command gets an answer instead of
        // being echoed, while other text passes through.
        Assert.Equal(new[] { "Your wagon pulling skill reduces a wagon's weight by 300.", "hello" }, chat.m_lines);
    }
}
