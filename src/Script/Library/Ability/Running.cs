/*
 * Sprint ability that raises both speed and legs animation speed and limits how fast the heading
 * can turn. Movement turns the last heading toward the requested one by at most agility degrees
 * per second and sets the direction from it. The ability ends when stamina runs out.
 */
using UnityEngine;

namespace Script.Library.Ability
{
    public class Running : MovementAbility
    {
        private readonly int agility;
        private readonly float speedBoost;
        private float lastZ;

        public Running(Creature creature, int level) : base(creature, level)
        {
            // With the default surplus of 10, starting needs 20 stamina and takes 10.
            startCost = 10;
            SetMovementCost(15 - GetAmount(1, 3) * 4);
            speedBoost = 1.8f + GetAmount(0, 4) * 0.25f;
            agility = 75 + GetAmount(2) * 30;
        }

        public override void Begin()
        {
            base.Begin();

            creature.speedController = speedBoost;
            creature.ChangeLegsAnimationSpeed(speedBoost);
            lastZ = Main.CalculateRotation(creature.GetNormalizedDirection());
        }

        public override void End()
        {
            base.End();

            creature.speedController = 1f;
            creature.ChangeLegsAnimationSpeed(1f);
        }

        public override void Movement()
        {
            float angle = Main.CalculateRotation(creature.GetNormalizedDirection());
            // At agility 75 and a 0.02 s frame, the heading turns by at most 1.5 degrees.
            angle = Mathf.MoveTowardsAngle(lastZ, angle, agility * Time.deltaTime);
            Info.emptyTransform.rotation = Quaternion.Euler(0, 0, angle);
            lastZ = angle;
            creature.currentDirection = -Info.emptyTransform.up;

            if (!CheckStamina(costPerFrame))
            {
                creature.EndAbility(this);
            }
        }
    }
}
