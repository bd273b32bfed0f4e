/*
 * Underground movement phase that hides the body, disables physics, slows the creature and wipes
 * aggressor information; End restores all of these and checks for drowning. The speed factor is
 * 0.5, plus 0.2 above level 1 and again above level 4.
 */
using UnityEngine;

namespace Script.Library.Ability
{
    public class DiggingAction : MovementAbility
    {
        private readonly float speedController;

        public DiggingAction(Creature creature, int level) : base(creature, level)
        {
            speedController = 0.5f + GetAmount(1, 4) * 0.2f;
            SetMovementCost(15 - GetAmount(3) * 5);
            requiredSurplus = 0;
        }

        public override void Begin()
        {
            base.Begin();
            creature.HideBody();
            creature.DisableRigidbody();
            creature.speedController = speedController;
            creature.carrion.WipeAggressorsInformation();
        }

        public override void End()
        {
            base.End();
            creature.ShowBody();
            creature.EnableRigidbody();
            creature.speedController = 1f;
            creature.TryDrown();
        }

        public override bool IsMovementAvailable()
        {
            return (creature.currentDirection.magnitude > 0f);
        }

        /// <summary>
        /// When stamina runs short the creature stops moving but stays underground. The factor is
        /// reapplied on each call, so movement resumes once stamina is enough.
        /// </summary>
        public override void Movement()
        {
            creature.speedController = speedController;
            if (!CheckStamina(costPerFrame))
            {
                creature.speedController = 0f;
            }
        }
    }
}
