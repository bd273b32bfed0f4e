/*
 * Builds a creature's body from the saved Progress state. Fill scales the skeleton bones, sets the
 * body layer and diet from the food type, and adds a mouth. It then places every saved improvement
 * under the creature's model and, if asked, creates abilities. The static fields creature, parent
 * and info carry state between calls, so creature must be set before ApplyAbilities runs, and
 * CreateBodyPart reads whichever info ApplyImprovements set last. Hand parts are recorded while
 * parts are placed; afterwards the part that follows each hand is moved under it and listed in
 * claws or spikes.
 */
using Script.Library.Ability;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to spawn body parts in the main scene and in the creature editor scene
/// </summary>
public static class CreatureLoader
{
    /// <summary>
    /// Info about prepared hands, used to attach claws and spikes
    /// </summary>
    class HandInfo
    {
        /// <summary>
        /// Index of the hand's first model child, counted in ApplyImprovements as one child per
        /// earlier improvement plus one more for each copy.
        /// </summary>
        public int i;
        public Progress.ImprovementInfo info;

        public HandInfo(int i, Progress.ImprovementInfo info)
        {
            this.i = i;
            this.info = info;
        }
    }


    // -------- info

    public static Creature creature;
    /// <summary>
    /// The creature's model, under which ApplyImprovements places every body part.
    /// </summary>
    static Transform parent;
    /// <summary>
    /// The improvement being placed, read by CreateBodyPart to choose the prefab.
    /// </summary>
    static Progress.ImprovementInfo info;

    /// <summary>
    /// Filled by ApplyHand with each hand whose attached part is tagged "Claw"; every other
    /// attached part goes to spikes.
    /// </summary>
    public static List<Hand> claws;
    public static List<Hand> spikes;


    /// <summary>
    /// Fill must run first in a session because it sets creature and parent, which the later steps
    /// read.
    /// </summary>
    public static void Fill(Creature creature, bool abilities)
    {
        CreatureLoader.creature = creature;
        parent = creature.model;


        claws = new List<Hand>();
        spikes = new List<Hand>();


        // ApplyBodyShape reads one bodyShape entry per bone, so this array must not be longer than
        // bonesInSkieleton.
        var skeleton = creature.head.parent.GetChildren(Engine.bonesInSkieleton);
        Progress.ApplyBodyShape(skeleton);

        var body = creature.body.transform.GetChild(0);
        // Food type 0 gives layer 11 and food type 1 gives layer 9.
        body.gameObject.layer = 11 - Progress.foodType * 2;
        // Only food type 0 makes a meat eater.
        creature.meatEater = Progress.foodType == 0;


        var mouth = Progress.ApplyFoodType(creature.head);
        creature.mouthAnimation = mouth.GetComponent<Animation>();


        ApplyImprovements();

        if (abilities) ApplyAbilities(Progress.abilities, Progress.passiveAbility);
    }

    /// <summary>
    /// Reads the static creature, so Fill, or a caller such as Enemy.Begin, must set it first.
    /// </summary>
    public static void ApplyAbilities(Progress.Ability[] abilities, Progress.Ability passiveAbility)
    {
        var count = abilities.Length;
        creature.abilities = new Script.Library.Ability.Ability[abilities.Length];
        for (int i = 0; i < count; i++)
        {
            var info = abilities[i];
            // The class is found by name in Script.Library.Ability and must have a constructor
            // taking (Creature, int). If no type has that name, Type.GetType returns null and
            // CreateInstance throws.
            var ability = System.Activator.CreateInstance(System.Type.GetType("Script.Library.Ability." + info.name), creature, info.level) as Script.Library.Ability.Ability;
            creature.abilities[i] = ability;
        }


        // Passive names other than these three, including an empty name, leave the creature
        // unchanged.
        switch (passiveAbility.name)
        {
            case "Swimming":
                creature.EnableSwimming(passiveAbility.level);
                break;
            case "Spider":
                creature.webWalker = true;
                break;
            case "Antidote":
                // Level 0 gives 0.5 and level 1 gives 0.
                creature.poisonResistence = (1 - passiveAbility.level) * 0.5f;
                break;
            default:
                break;
        }
    }

    static void ApplyImprovements()
    {
        List<HandInfo> infos = new List<HandInfo>();

        int k = 0;
        var max = Progress.improvementInfos.Length;
        for (int i = 0; i < max; i++)
        {
            info = Progress.improvementInfos[i];
            // info is the shared Progress record, so posY is flipped only while the part is placed
            // and flipped back at the end of the loop, which leaves the saved value unchanged.
            info.posY *= -1;

            var improvement = CreateBodyPart();
            Progress.ApplyImprovement(improvement, parent, info);
            if (info.hand) infos.Add(new HandInfo(k, info));
            // A copied part adds a mirrored second child, so the next improvement starts two
            // indices later.
            k += 1 + info.copy.ToInt();
            info.posY *= -1;
        }

        // The first two children of the model are skipped.
        for (int i = 2; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            child.rotation = Quaternion.Euler(child.eulerAngles);
        }

        // ApplyHand moves a child out of parent, which shifts the indices of every later child.
        // Working from the last hand to the first, and handling a copy at data.i + 1 before
        // data.i, keeps the indices still to be used valid.
        infos.Reverse();
        foreach (var data in infos)
        {
            // Example: a copied hand recorded at k = 3 gets its hands at children 4 and 5. The
            // copy takes claw child 4 + 2 + 1 = 7, then the main hand takes child 3 + 2 + 1 = 6,
            // which are the next part and its mirror.
            if (data.info.copy) ApplyHand(data.i + 1, data.info, 1 + data.info.copy.ToInt());
            ApplyHand(data.i, data.info, 1 + data.info.copy.ToInt());
        }

        creature.legsAnimation = Main.GetAllChildrenWithTag<Animation>(parent, "Leg");
    }

    /// <summary>
    /// bonus is 2 when the hand has a mirror and 1 when it does not, so the attached part is looked
    /// up past it.
    /// </summary>
    static void ApplyHand(int i, Progress.ImprovementInfo info, int bonus)
    {
        var hand = parent.GetChild(i + 1).GetComponent<Hand>();
        var claw = parent.GetChild(i + bonus + 1);
        hand.child = claw;
        // The part keeps the hand's parent as its own parent and is placed at the parent's origin.
        claw.SetParent(hand.parent);
        claw.localPosition = Vector3.zero;
        (claw.tag == "Claw" ? claws : spikes).Add(hand);
    }
    /// <summary>
    /// The prefab is looked up by the current info.name in Info.Body.allParts.
    /// </summary>
    static Transform CreateBodyPart() => GameObject.Instantiate(Info.Body.allParts[info.name]).transform;
}
