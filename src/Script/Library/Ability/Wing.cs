/*
 * Flight movement ability that raises the creature, stops its rigidbody and legs animation and
 * scales its speed; at level 3 and above it also wipes aggressor information. Ending takes two End
 * calls. The first starts the landing with the stamina cost set to zero, and the second restores
 * physics, cost, speed and animations and checks for drowning.
 */
using UnityEngine;

namespace Script.Library.Ability
{
    public class Wing : MovementAbility
    {
        private const float height = 4f;
        private readonly Animation[] animations;
        private readonly float movementCost;
        private readonly float speed;
        private readonly bool invisibility;
        private bool fellDown;

        public Wing(Creature creature, int level) : base(creature, level)
        {
            // The cost per second is 20 at level 1 and drops by 5 above level 1 and again above
            // level 3.
            SetMovementCost(25 - GetAmount(0, 1, 3) * 5);
            speed = 1f + GetAmount(4) * 0.25f;
            invisibility = level >= 3;
            // The cost is saved because the landing phase sets costPerFrame to 0.
            movementCost = costPerFrame;

            animations = Main.GetAllChildrenWithTag<Animation>(creature.model, "Wing");
            animations.Play();
        }

        public override void Begin()
        {
            base.Begin();
            creature.DisableRigidbody();
            creature.StopLegsAnimation();
            creature.LiftBody(-height);
            creature.speedController = speed;

            if (invisibility)
            {
                creature.carrion.WipeAggressorsInformation();
            }
            fellDown = false;
            animations.Play("fly");
        }

        public override bool Cancel()
        {
            // Can only be cancelled before the landing has started.
            return !fellDown;
        }

        public override void End()
        {
            if (!fellDown)
            {
                fellDown = true;
                costPerFrame = 0;
                creature.LiftBody(Engine.beginningHeight, this);
                return;
            }
            base.End();
            creature.EnableRigidbody();
            creature.StartLegsAnimation();
            costPerFrame = movementCost;
            creature.speedController = 1f;
            animations.Play();
            creature.TryDrown();
        }
    }
}
