/*
 * One-shot ranged ability. Begin spawns one spine per spike hand at the hand's tip with the
 * model's rotation, and each spine gets the creature's facing times data.speed as its initial
 * velocity. It then plays the attack animation followed by stand and ends at once. Enemies fire it
 * every 8 seconds at a reduced speed.
 */
using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Shooting : Ability
    {
        public static GameObject spine;
        private readonly Data data;
        private readonly Animation[] hands;
        private readonly Transform[] claws;

        public Shooting(Creature creature, int level) : base(creature, level)
        {
            startCost = 30;
            requiredSurplus = 0;
            int numberOfHands = CreatureLoader.spikes.Count;
            float damageController = (numberOfHands % 2);
            // With no spike hands the constructor stops here, and data, hands and claws stay null.
            if (numberOfHands == 0)
            {
                return;
            }
            // An odd hand count raises each spine's damage by a factor of 1 + 1/n; three hands
            // give 40 * 4/3 ≈ 53.3 at low levels. Even counts keep the base damage.
            float damage = (40 + GetAmount(1, 4) * 5) * (1f + damageController / numberOfHands);

            if (creature.IsEnemy())
            {
                // Enemies scale damage by (size + 2) / 4, so size 2 leaves it unchanged.
                damage *= (creature.GetSize() + 2) * 0.25f;
            }

            data = new Data
            {
                damage = damage,
                poison = GetAmount(3) > 0,
                speed = (28 + GetAmount(0, 2) * 14)
            };

            hands = new Animation[numberOfHands];
            claws = new Transform[numberOfHands];
            for (int i = 0; i < numberOfHands; i++)
            {
                Hand hand = CreatureLoader.spikes[i];
                hands[i] = hand.GetComponent<Animation>();
                claws[i] = hand.child;
            }
        }

        public override void AssignEnemyAbility(Enemy enemy)
        {
            enemy.StartCoroutine(UseAsEnemy());
        }

        public override void Begin()
        {
            base.Begin();
            Vector3 startSpeed = creature.GetNormalizedDirection() * data.speed;
            Quaternion rotation = creature.model.rotation;
            foreach (Transform claw in claws)
            {
                Object.Instantiate(spine, claw.position, rotation).GetComponent<Round>().Begin(creature, data, startSpeed);
            }
            hands.Play("rangeAttack");

            hands.PlayQueued("stand");
            End();
        }

        public override void End()
        {
            base.End();
        }

        public override IEnumerator UseAsEnemy()
        {
            // Speed becomes 4 * sqrt(speed), truncated; 28 gives 21 and 56 gives 29.
            data.speed = (int)(Mathf.Sqrt(data.speed) * 4);
            while (true)
            {
                yield return new WaitForSeconds(8);
                creature.ActiveAbility(this);
            }
        }

        public class Data
        {
            public float damage;
            public bool poison;
            public int speed;
        }
    }
}
