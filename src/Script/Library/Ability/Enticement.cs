/*
 * Ability with a fixed start cost of 30 whose Begin and End only toggle the shared in-use flag and
 * slot state.
 */
using UnityEngine;

namespace Script.Library.Ability
{
    public class Enticement : Ability
    {
        public Enticement(Creature creature, int level) : base(creature, level)
        {
            startCost = 30;
        }

        public override void Begin()
        {
            base.Begin();
        }

        public override void End()
        {
            base.End();
        }
    }
}
