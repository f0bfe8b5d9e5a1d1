// Stand-in for the skill injector plug-in, which adds new skills to the game.
using System.Collections.Generic;
using UnityEngine;

namespace Pipakin.SkillInjectorMod
{
    public record SkillDef(string Name, string Description, float IncreaseStep, Sprite Icon, Skills.SkillType SkillType);

    public static class SkillInjector
    {
        public static readonly Dictionary<int, SkillDef> RegisteredSkills = new Dictionary<int, SkillDef>();

        public static void RegisterNewSkill(int id, string name, string description, float increaseStep, Sprite icon, Skills.SkillType skillType)
        {
            RegisteredSkills[id] = new SkillDef(name, description, increaseStep, icon, skillType);
        }
    }
}
