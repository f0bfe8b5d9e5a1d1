/*
 * A game plugin that adds a wagon-pulling skill. On startup it registers the skill and, if
 * enabled, installs two Harmony prefixes. The first rewrites the mass passed to each wagon's
 * SetMass. When the wagon's joint chain leads to the local player, it subtracts a skill-scaled
 * amount, and it trains the skill while that player is directly attached and moving. The second
 * intercepts chat input so that "/wagon" reports the current reduction. Both patches share the
 * static config entries, and both do nothing when the mod is disabled or there is no local player.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using UnityEngine;
using System.Reflection;
using System.Reflection.Emit;
using Pipakin.SkillInjectorMod;

namespace WagonSkill
{
    [BepInPlugin(GUID, "Wagon Skill", VERSION)]
    [BepInDependency("com.pipakin.SkillInjectorMod")]
    public class WagonSkill : BaseUnityPlugin
    {
        public const string GUID = "com.zennenia.wagonskill";
        public const string VERSION = "1.0.0";
        public static WagonSkill m_instance;

        /// <summary>
        /// Distinguishes a wagon hitched straight to the player from one hitched behind another
        /// wagon.
        /// </summary>
        private enum AttachedTo
        {
            None,
            Player,
            Vagon
        }
        public static ConfigEntry<int> skillType;
        private int SKILL_TYPE = 352670;
        private static ConfigEntry<int> nexusID;
        public static ConfigEntry<bool> ModEnabled;
        public static ConfigEntry<int> WeightCap;
        public static bool linkedWagons = false;

        /// <summary>
        /// Reflection handle for Chat's non-public instance AddString(string), used by AddToChat to
        /// print local chat lines.
        /// </summary>
        public static MethodInfo AddStringMethod = typeof(Chat).GetMethod("AddString", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null);
        public static AccessTools.FieldRef<SEMan, Character> seman_m_character = AccessTools.FieldRefAccess<SEMan, Character>("m_character");


        /// <summary>
        /// Shared guard for both patches, checked on every call, so they also stop working if the
        /// setting is switched off at runtime.
        /// </summary>
        private static bool CanContinue()
        {
            return ModEnabled.Value && Player.m_localPlayer != null;
        }

        private void Awake()
        {
            m_instance = this;
            Harmony harmony = new Harmony(GUID);
            ModEnabled = Config.Bind<bool>("General", "Enabled", true, "Enable this mod.");
            skillType = Config.Bind<int>("General", "Skill ID", SKILL_TYPE, "The id of the skill. Change this if there is a conflict with another skill.(you will lose all progress on change)");
            nexusID = Config.Bind<int>("General", "NexusID", 1063, "Nexus mod ID for updates");
            WeightCap = Config.Bind<int>("General", "Weight Cap", 250, "Maximum amount of weight reduced from wagons by wagons skill");

            // Patches are only installed when the mod is enabled at startup.
            if (ModEnabled.Value)
            {
                SkillInjector.RegisterNewSkill(skillType.Value, "Wagons", "Your professiency in pulling of wagons.", 1f, null, Skills.SkillType.Unarmed);
                harmony.PatchAll(typeof(VagonSetMass_patcher));
                harmony.PatchAll(typeof(InputTextChat_patcher));
            }
        }

        [HarmonyPatch(typeof(Vagon), "SetMass")]
        private class VagonSetMass_patcher
        {
            /// <summary>
            /// Lowers the mass but never below the wagon's m_baseMass. For example, mass 1500,
            /// reduction 1250 and base 400 give 250, which is raised to 400.
            /// </summary>
            private static void Prefix(Vagon __instance, ref float mass)
            {
                if (!WagonSkill.CanContinue())
                {
                    return;
                }
                if (WagonSkill.VagonIsLinkedToPlayer(Player.m_localPlayer, __instance))
                {
                    float reducedWeight = WagonSkill.GetReducedWeight(Player.m_localPlayer);
                    if (WagonSkill.VagonAttachType(Player.m_localPlayer, __instance) == WagonSkill.AttachedTo.Player && Player.m_localPlayer.GetStamina() > 0f)
                    {
                        // The skill only rises while the player is trying to move (squared move
                        // direction above 0.1) and has stamina.
                        if (Player.m_localPlayer.GetMoveDir().sqrMagnitude > 0.1f)
                        {
                            Player.m_localPlayer.RaiseSkill((Skills.SkillType)WagonSkill.skillType.Value, 2f);
                        }
                    }
                    float newMass = mass - reducedWeight;
                    mass = newMass < __instance.m_baseMass ? __instance.m_baseMass : newMass;
                }
            }
        }

        private static void AddToChat(Chat instance, string str)
        {
            AddStringMethod.Invoke(instance, new object[] { str });
        }

        /// <summary>
        /// With linkedWagons false, only a direct hitch counts. Otherwise a wagon whose joint body
        /// carries a Vagon counts as Vagon-attached.
        /// </summary>
        private static AttachedTo VagonAttachType(Player player, Vagon vagon)
        {
            bool directlyAttached = vagon.IsAttached(player);
            if (!linkedWagons)
            {
                if (!directlyAttached)
                {
                    return AttachedTo.None;
                }
                return AttachedTo.Player;
            }
            if (directlyAttached)
            {
                return AttachedTo.Player;
            }
            ConfigurableJoint joint = vagon.GetComponent<ConfigurableJoint>();
            if (joint != null && joint.connectedBody.gameObject.GetComponent<Vagon>() != null)
            {
                return AttachedTo.Vagon;
            }
            return AttachedTo.None;
        }

        /// <summary>
        /// Follows the joint from wagon to wagon, recursing until it reaches a body with a Player
        /// or a body with neither component. It returns true only if that player is the given one,
        /// and false when there is no joint.
        /// </summary>
        public static bool VagonIsLinkedToPlayer(Player player, Vagon vagon)
        {
            ConfigurableJoint joint = vagon.GetComponent<ConfigurableJoint>();
            if (joint != null)
            {
                Player connectedPlayer = joint.connectedBody.gameObject.GetComponent<Player>();
                Vagon connectedVagon = joint.connectedBody.gameObject.GetComponent<Vagon>();
                if (connectedPlayer == null && connectedVagon != null)
                {
                    return WagonSkill.VagonIsLinkedToPlayer(player, connectedVagon);
                }
                if (connectedPlayer != null && connectedPlayer == player)
                {
                    return true;
                }
            }
            return false;
        }

        [HarmonyPatch(typeof(Chat), "InputText")]
        private class InputTextChat_patcher
        {
            /// <summary>
            /// Returning false makes Harmony skip the original InputText, so the "/wagon" text is
            /// answered locally and not processed further by the original method.
            /// </summary>
            private static bool Prefix(Chat __instance)
            {
                if (!WagonSkill.CanContinue())
                {
                    return true;
                }
                if (__instance.m_input.text.StartsWith("/wagon"))
                {
                    WagonSkill.AddToChat(__instance, string.Format("Your wagon pulling skill reduces a wagon's weight by {0}.", WagonSkill.GetReducedWeight(Player.m_localPlayer)));
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Interpolates from 0 to ten times WeightCap using the skill factor, which Mathf.Lerp
        /// clamps to 0–1. With the default cap of 250 and a factor of 0.5, the result is 1250.
        /// </summary>
        public static float GetReducedWeight(Player player)
        {
            Skills skills = player.GetSkills();
            return Mathf.Lerp(0f, WagonSkill.WeightCap.Value * 10, skills.GetSkillFactor((Skills.SkillType)WagonSkill.skillType.Value));
        }
    }
}
