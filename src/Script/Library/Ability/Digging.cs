/*
 * Two-phase ability. Begin blocks movement and plays the dig animation for a fixed number of
 * physics steps, and End then hands over to a DiggingAction that moves the creature underground.
 * IsInUse stays true across both phases.
 */
using System.Collections;

namespace Script.Library.Ability
{
    public class Digging : MovementAbility
    {
        private DiggingAction digging;
        private readonly int diggingTime;

        public Digging(Creature creature, int level) : base(creature, level)
        {
            digging = new DiggingAction(creature, level);

            startCost = 30 - GetAmount(0) * 10;
            // The number of steps scales with Engine.fixedFrameRate; at 30 a second it is 42 below
            // level 3 and 21 from level 3 on.
            diggingTime = (int)(Engine.fixedFrameRate * (1.4f - GetAmount(2) * 0.7f));
            requiredSurplus = 0;
        }

        public override void Begin()
        {
            base.Begin();
            creature.BeginBlockingMovement();
            creature.StartLegsAnimation("dig");
            creature.StartCoroutine(Action());
        }

        /// <summary>
        /// Always returns false. In the underground phase it ends the action. While digging, it
        /// tears down through base.End and skips End, so no action starts.
        /// </summary>
        public override bool Cancel()
        {
            if (digging.IsInUse())
            {
                creature.EndAbility(digging);
                return false;
            }

            base.End();
            creature.StartLegsAnimation();
            creature.EndBlockingMovement();
            return false;
        }

        public override bool Check()
        {
            return creature.movementAbility == null && base.Check();
        }

        public override void End()
        {
            // base.End clears creature.movementAbility first, and DiggingAction's Check needs that
            // slot to be empty.
            base.End();
            creature.EndBlockingMovement();
            creature.ActiveAbility(digging);
        }

        public override bool IsInUse() => base.IsInUse() || digging.IsInUse();

        private IEnumerator Action()
        {
            for (int i = 0; i < diggingTime; i++)
            {
                yield return Info.waitFixed;
                if (!inUse) yield break;
            }
            End();
        }
    }
}
