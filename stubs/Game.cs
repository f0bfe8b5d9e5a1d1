// Stand-in for the game's own classes that the plug-in patches and calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class Character : MonoBehaviour
{
}

public class Player : Character
{
    public static Player m_localPlayer;
    public float m_stamina;
    public Vector3 m_moveDir;
    private readonly Skills m_skills = new Skills();

    public float GetStamina() => m_stamina;
    public Vector3 GetMoveDir() => m_moveDir;
    public Skills GetSkills() => m_skills;
    public void RaiseSkill(Skills.SkillType skill, float value) => m_skills.RaiseSkill(skill, value);
}

public class Skills
{
    public enum SkillType
    {
        Unarmed
    }

    private readonly Dictionary<SkillType, float> m_levels = new Dictionary<SkillType, float>();

    public void RaiseSkill(SkillType skill, float value)
    {
        m_levels[skill] = Math.Min(m_levels.GetValueOrDefault(skill) + value, 100f);
    }

    public float GetSkillFactor(SkillType skill) => m_levels.GetValueOrDefault(skill) / 100f;
}

public class SEMan
{
    private Character m_character;
}

// The patched methods are kept out of line, so that a caller never runs an inlined, unpatched copy.
public class Vagon : MonoBehaviour
{
    public float m_baseMass;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetMass(float mass)
    {
        GetComponent<Rigidbody>().mass = mass;
    }

    public bool IsAttached(Character character)
    {
        ConfigurableJoint joint = GetComponent<ConfigurableJoint>();
        return joint != null && joint.connectedBody == character.GetComponent<Rigidbody>();
    }
}

public class Chat
{
    public InputField m_input = new InputField();
    public List<string> m_lines = new List<string>();

    private void AddString(string text) => m_lines.Add(text);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InputText()
    {
        AddString(m_input.text);
    }
}
