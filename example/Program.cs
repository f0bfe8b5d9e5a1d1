// Does the loader's and the game's part: loads the plug-in for a moving local player, pulls wagons
// and types the rest of the command line into the chat.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public const float BaseMass = 300f;

    public static void Main(string[] args)
    {
        float mass = args.Length > 0 ? float.Parse(args[0]) : 900f;
        int pulls = args.Length > 1 ? int.Parse(args[1]) : 5;
        Player player = CreatePlayer();
        LoadPlugin();
        Vagon[] wagons = CreateWagons(player);
        for (int i = 1; i <= pulls; i++)
        {
            Pull(wagons, mass);
            float level = player.GetSkills().GetSkillFactor((Skills.SkillType)WagonSkill.WagonSkill.skillType.Value) * 100f;
            Console.WriteLine($"pull {i}: skill {level}, pulled/chained/loose wagon mass {string.Join(" ", wagons.Select(wagon => wagon.GetComponent<Rigidbody>().mass))}");
        }
        Chat chat = new Chat();
        foreach (string line in args.Skip(2))
        {
            Type(chat, line);
        }
        chat.m_lines.ForEach(line => Console.WriteLine("chat: " + line));
    }

    public static Player CreatePlayer()
    {
        GameObject gameObject = new GameObject();
        gameObject.AddComponent<Rigidbody>();
        Player player = gameObject.AddComponent<Player>();
        player.m_stamina = 100f;
        player.m_moveDir = new Vector3 { x = 1f };
        Player.m_localPlayer = player;
        return player;
    }

    // As the loader does: Awake reads the cfg file, registers the skill and applies the patches.
    public static void LoadPlugin()
    {
        new GameObject().AddComponent<WagonSkill.WagonSkill>();
    }

    // A wagon pulled by the player, one joined to that wagon and one joined to neither.
    public static Vagon[] CreateWagons(Player player)
    {
        Vagon pulled = CreateWagon(player.GetComponent<Rigidbody>());
        return new[] { pulled, CreateWagon(pulled.GetComponent<Rigidbody>()), CreateWagon(null) };
    }

    private static Vagon CreateWagon(Rigidbody joinedTo)
    {
        GameObject gameObject = new GameObject();
        gameObject.AddComponent<Rigidbody>();
        if (joinedTo != null)
        {
            gameObject.AddComponent<ConfigurableJoint>().connectedBody = joinedTo;
        }
        Vagon wagon = gameObject.AddComponent<Vagon>();
        wagon.m_baseMass = BaseMass;
        return wagon;
    }

    // As the game does while the wagons move.
    public static void Pull(Vagon[] wagons, float mass)
    {
        foreach (Vagon wagon in wagons)
        {
            wagon.SetMass(mass);
        }
    }

    public static void Type(Chat chat, string line)
    {
        chat.m_input.text = line;
        chat.InputText();
    }
}
