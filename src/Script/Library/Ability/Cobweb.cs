/*
 * One-shot ability that spawns a web object, hands it the creature and a Data set computed from
 * the level, and plays the cobweb-tagged animations. It ends within the same Begin call. Enemies
 * use it every 10 seconds.
 */
using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Cobweb : Ability
    {
        public static GameObject cobweb;
        private readonly Data data;
        private readonly Animation[] animations;

        public Cobweb(Creature creature, int level) : base(creature, level)
        {
            // The start cost is 32 from level 1 and 24 at level 5, with no surplus required.
            startCost = 40 - GetAmount(0, 4) * 8;
            requiredSurplus = 0;
            // duration is 4, or 6 above level 2; scale is 1, or 1.5 above level 1; timeOfLife is
            // 30, or 40 above level 3.
            data = new Data()
            {
                duration = 4 + GetAmount(2) * 2,
                scale = Vector3.one * (1 + GetAmount(1) * 0.5f),
                timeOfLife = 30 + GetAmount(3) * 10
            };
            animations = Main.GetAllChildrenWithTag<Animation>(creature.model, "Cobweb");
        }

        public override void AssignEnemyAbility(Enemy enemy)
        {
            enemy.StartCoroutine(UseAsEnemy());
        }

        public override void Begin()
        {
            base.Begin();
            Object.Instantiate(cobweb).GetComponent<Spiderweb>().Begin(creature, data);
            animations.Play();
            End();
        }

        public override void End()
        {
            base.End();
        }

        public override IEnumerator UseAsEnemy()
        {
            while (true)
            {
                yield return new WaitForSeconds(10);
                creature.ActiveAbility(this);
            }
        }

        public class Data
        {
            public float duration;
            public Vector3 scale;
            public float timeOfLife;
        }
    }
}
