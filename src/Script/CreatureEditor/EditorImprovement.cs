/*
 * Builds a fresh table of editor part descriptions keyed by part name. Each entry can hold
 * per-level upgrade costs and descriptions, a sprite name, collider offset and size, a purchase
 * cost and flags. Once all entries are added, Update gives each one its own key as its name and
 * marks it as having its own collider when a size was given. Info also reports whether a part is
 * an ability, meaning it has descriptions, and whether the saved Progress state already unlocks
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.CreatureEditor
{
    public static class EditorImprovement
    {
        public static Dictionary<string, Info> Get()
        {
            Dictionary<string, Info> output = new Dictionary<string, Info>();

            // The five level costs and descriptions go together by index, one per ability level;
            // upgrading Digging through all levels costs 15 in total.
            output.Add("Digging", new Info
            {
                levelCost = new int[] { 2, 3, 4, 3, 3 },
                descrition = new string[] 
                {
                "Start stamina consumption",
                "Faster digging",
                "Shorter burrowing time",
                "Stamina consumption",
                "Faster digging"
                },
                spriteName = "OdnozeKopanie",
                offset = new Vector2(-0.42f, -0.058f),
                size = new Vector2(1.04f, 0.72f),
                oneTimePurchase = true,
                cost = 3
            });

            // RotationType.Leg is set on every leg-like part here except Digging.
            output.Add("Jumping", new Info
            {
                levelCost = new int[] { 2, 4, 3, 2, 4 },
                descrition = new string[]
                {
                "Jump range",
                "Targetting eatable things",
                "Stamina consumption",
                "Jump range",
                "Better targetting eatable things"
                },
                spriteName = "OdnozeSkok",
                offset = new Vector2(-0.675f, 0.002f),
                size = new Vector2(1.63f, 0.33f),
                oneTimePurchase = true,
                rotationType = RotationType.Leg,
                cost = 3
            });

            // Has no descriptions, so it is not an ability, and no size, so it has no separate
            // collider.
            output.Add("Normal", new Info() { rotationType = RotationType.Leg });

            // Without an offset or size the collider fields stay zero, so diffrentCollider ends up
            // false.
            output.Add("Running", new Info
            {
                levelCost = new int[] { 3, 3, 3, 3, 3 },
                descrition = new string[]
                {
                "Speed",
                "Stamina consumption",
                "Better turning ability",
                "Stamina consumption",
                "Speed"
                },
                spriteName = "OdnozeBieganie",
                oneTimePurchase = true,
                rotationType = RotationType.Leg,
                cost = 4
            });

            // The empty description array is not null, so Spider still counts as an ability. Being
            // passive, it is unlocked only when it is the saved passive ability, and
            // ApplyAbilities turns it into web walking.
            output.Add("Spider", new Info
            {
                levelCost = new int[1],
                descrition = new string[0],
                passive = true,
                spriteName = "OdnozeSiec",
                oneTimePurchase = true,
                rotationType = RotationType.Leg,
                cost = 5
            });

            // A passive part with one level; ApplyAbilities passes its level to EnableSwimming.
            output.Add("Swimming", new Info
            {
                levelCost = new int[] { 3 },
                descrition = new string[] { "Speed" },
                passive = true,
                spriteName = "OdnozePlywanie",
                offset = new Vector2(-0.667f, 0.007f),
                size = new Vector2(1.48f, 0.328f),
                oneTimePurchase = true,
                rotationType = RotationType.Leg,
                cost = 5
            });

            // This same array is also Shooting's parents list.
            string[] attackers = new string[] { "Hand", "Tail" };
            // Hand and Tail have no descriptions, so they are not abilities, but their sizes give
            // them their own colliders.
            output.Add("Hand", new Info() { offset = new Vector2(-0.54f, -0.224f), size = new Vector2(1.193f, 0.69f) });
            output.Add("Tail", new Info() { offset = new Vector2(0, -0.313f), size = new Vector2(0.182f, 0.662f) });

            // Lists only Hand as a parent, while Shooting lists both attackers.
            output.Add("Claw", new Info
            {
                levelCost = new int[] { 2, 2, 5, 3, 2 },
                descrition = new string[]
                {
                "Damage",
                "Damage",
                "Rotation block",
                "Stamina consumption",
                "Damage"
                },
                parents = new string[] { "Hand" },
                spriteName = "Szczypce",
                offset = new Vector2(-0.065f, 0.345f),
                size = new Vector2(0.54f, 0.94f),
                eye = true,
                cost = 4
            });

            // The fourth level costs 6, the highest single level cost in the table.
            output.Add("Shooting", new Info
            {
                levelCost = new int[] { 2, 2, 2, 6, 2 },
                descrition = new string[]
                {
                "Speed",
                "Damage",
                "Speed",
                "Poisoning effect",
                "Damage"
                },
                parents = attackers,
                spriteName = "Kolce",
                offset = new Vector2(0, 0.334f),
                size = new Vector2(0.428f, 1.18f),
                eye = true,
                cost = 5
            });

            // oneAxis is turned off for every eye; the zero offset still gets its own collider,
            // because Update checks only size.
            output.Add("Eye", new Info() { eye = true, oneAxis = false, offset = new Vector2(0, 0), size = new Vector2(0.364f, 0.364f) });

            // Without a size this eye keeps diffrentCollider false.
            output.Add("Fly Eye", new Info() { eye = true, oneAxis = false });
            output.Add("Snake Eye", new Info() { eye = true, oneAxis = false, offset = new Vector2(0.02f, 0.08f), size = new Vector2(0.367f, 0.4f) });
            output.Add("Spider Eye", new Info() { eye = true, oneAxis = false });

            // Five levels costing 15 in total, bought once.
            output.Add("Cobweb", new Info
            {
                levelCost = new int[] { 3, 4, 3, 2, 3 },
                descrition = new string[]
                {
                "Stamina consumption",
                "Size",
                "Duration",
                "Life time",
                "Stamina consumption"
                },
                spriteName = "Tkaczka",
                oneTimePurchase = true,
                cost = 5
            });

            // The highest purchase cost here, at 7.
            output.Add("Wing", new Info
            {
                levelCost = new int[] { 3, 3, 3, 3, 2 },
                descrition = new string[]
                {
                "Stamina consumption",
                "Stamina consumption",
                "Invisibility",
                "Stamina consumption",
                "Speed"
                },
                spriteName = "Skrzydlo",
                offset = new Vector2(-0.117f, -0.206f),
                size = new Vector2(0.496f, 0.623f),
                eye = true,
                oneTimePurchase = true,
                cost = 7
            });

            output.Add("Sonar", new Info
            {
                levelCost = new int[] { 2, 2, 2, 5, 2 },
                descrition = new string[]
                {
                "Duration",
                "Stamina consumption",
                "Duration",
                "Food detection",
                "Duration"
                },
                spriteName = "Czulki",
                offset = new Vector2(-0.059f, 0.048f),
                size = new Vector2(0.318f, 0.286f),
                eye = true,
                oneTimePurchase = true,
                cost = 4
            });

            // A single passive level; ApplyAbilities sets poisonResistence from it, so level 1
            // gives 0.
            output.Add("Antidote", new Info
            {
                levelCost = new int[] { 5 },
                descrition = new string[] { "Completely resistance to poisoning" },
                passive = true,
                spriteName = "Odtrutka",
                oneTimePurchase = true,
                cost = 4
            });
            // Its costs alternate between 3 and 2 across the five levels.
            output.Add("Camouflage", new Info
            { 
                levelCost = new int[] { 3, 2, 3, 2, 3 },
                descrition = new string[]
                {
                "Stamina consumption",
                "Speed",
                "Stamina consumption",
                "Speed",
                "Stamina consumption"
                },
                spriteName = "Kamuflaz",
                oneTimePurchase = true,
                cost = 3
            });

            // Only the entries' fields change, not the dictionary, so looping over Keys here is
            // allowed.
            foreach (string name in output.Keys) output[name].Update(name);
            return output;
        }

        /// <summary>
        /// A part's editor settings. Fields left unset keep their defaults, and only oneAxis starts
        /// true.
        /// </summary>
        public class Info
        {
            public int[] levelCost;
            public string[] descrition;
            public string[] parents;
            public bool passive;
            public string spriteName;
            public bool diffrentCollider;
            public Vector2 offset;
            public Vector2 size;
            public string name;
            public int cost;
            public bool eye;
            public bool oneAxis = true;
            public bool oneTimePurchase;
            public RotationType rotationType;

            public Info() { }

            public void Update(string name)
            {
                // Any non-zero size, even with a zero offset, means the part gets its own
                // collider.
                diffrentCollider = size != Vector2.zero;
                this.name = name;
            }

            public bool IsAbility()
            {
                // An empty description array still counts; only a missing one means the part is
                // not an ability.
                return descrition != null;
            }

            public bool IsUnlocked()
            {
                // Relies on name having been set by Update. A passive part is unlocked only when
                // it is the one saved passive ability.
                if (passive) return Progress.passiveAbility.name == name;
                else
                {
                    // A linear search through the saved active abilities by name.
                    foreach (Progress.Ability a in Progress.abilities)
                        if (a.name == name)
                            return true;
                    return false;
                }
            }
        }

    }
}
