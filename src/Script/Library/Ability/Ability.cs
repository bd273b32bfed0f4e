/*
 * Base ability that holds the stamina checks, the level scaling and two creature slots. Abilities
 * with priority above 0 occupy creature.ability between Begin and End. MovementAbility also
 * occupies creature.movementAbility and pays stamina on each Movement call. Check both tests and
 * charges the start cost, so an ability that passes Check has already been paid for.
 */
using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Ability
    {
        public Creature creature;
        public int level;
        public byte priority;
        protected bool inUse;
        protected float startCost;
        /// <summary>
        /// Stamina that must remain on top of startCost for Check to pass.
        /// </summary>
        protected int requiredSurplus = 10;

        public Ability(Creature creature, int level)
        {
            this.creature = creature;
            this.level = level;
        }

        public virtual void AssignEnemyAbility(Enemy enemy) { }

        /// <summary>
        /// Priority 0 abilities never take or clear the shared slot.
        /// </summary>
        public virtual void Begin()
        {
            inUse = true;

            if (priority > 0)
            {
                creature.ability = this;
            }
        }

        public virtual bool Cancel()
        {
            return true;
        }

        /// <summary>
        /// Passes when no ability is active or this priority is numerically lower than the active
        /// one's, and stamina covers startCost plus requiredSurplus; only startCost is taken. With
        /// cost 30 and the default surplus of 10, a stamina of 40 passes and leaves 10.
        /// </summary>
        public virtual bool Check()
        {
            return (creature.ability == null || priority < creature.ability.priority) && CheckStamina(startCost, requiredSurplus);
        }

        public virtual void End()
        {
            inUse = false;

            if (priority > 0)
            {
                creature.ability = null;
            }
        }

        public virtual bool IsInUse()
        {
            return inUse;
        }

        public virtual IEnumerator UseAsEnemy()
        {
            yield break;
        }

        protected bool CheckStamina(float cost)
        {
            if (creature.stamina >= cost)
            {
                creature.SetStamina(-cost);
                return true;
            }
            return false;
        }

        protected bool CheckStamina(float cost, int surplus)
        {
            if (creature.stamina >= cost + surplus)
            {
                creature.SetStamina(-cost);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the thresholds that the level exceeds; at level 3, GetAmount(0, 2, 4) is 2.
        /// </summary>
        protected int GetAmount(params int[] args)
        {
            int value = 0;
            foreach (int i in args)
            {
                value += level > i ? 1 : 0;
            }
            return value;
        }
    }

    public class MovementAbility : Ability
    {
        protected float costPerFrame;

        public MovementAbility(Creature creature, int level) : base(creature, level)
        {
            priority = 1;
        }

        public override void Begin()
        {
            base.Begin();
            creature.movementAbility = this;
        }

        /// <summary>
        /// Refuses while another movement ability holds the slot.
        /// </summary>
        public override bool Check()
        {
            return creature.movementAbility == null && base.Check();
        }

        public override void End()
        {
            base.End();
            creature.movementAbility = null;
        }

        public virtual bool IsMovementAvailable()
        {
            return true;
        }

        /// <summary>
        /// Pays one call's cost and ends the ability when stamina runs short.
        /// </summary>
        public virtual void Movement()
        {
            if (!CheckStamina(costPerFrame))
            {
                creature.EndAbility(this);
            }
        }

        public virtual void PrepareToEnd() { }

        public virtual bool IsControllingLegs()
        {
            return true;
        }

        /// <summary>
        /// The cost is given per second and paid on each of the Engine.fixedFrameRate calls a
        /// second; SetMovementCost(15) gives 0.5 per call.
        /// </summary>
        protected void SetMovementCost(float value)
        {
            costPerFrame = value / Engine.fixedFrameRate;
        }
    }
}
