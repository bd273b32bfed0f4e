/*
 * Melee movement ability in which one hit collider per claw hand follows the claw tip and damages
 * the creatures it touches on every third Movement call. At level 3 and above, the creature's
 * rotation stays locked to its value at Begin. Enemies trigger it from a repeating timer
 * coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Claw : MovementAbility
    {
        public static GameObject colliderObject;
        private const int @break = 3;
        private readonly float damage;
        private readonly bool lockRotation;
        private readonly Animation[] hands;
        private readonly Transform[] claws;
        private readonly CircleCollider2D[] circleColliders;
        private float rotationZ;
        private int count;

        public Claw(Creature creature, int level) : base(creature, level)
        {
            // Damage per hit is (40 + 8 per level threshold passed) / 30 * 3; level 1 gives 48 /
            // 30 * 3 = 4.8.
            damage = (40 + GetAmount(0, 1, 4) * 8) / 30f * @break;
            SetMovementCost(10 - GetAmount(3) * 4);
            lockRotation = level >= 3;
            priority = 0;

            int numberOfHands = CreatureLoader.claws.Count;

            hands = new Animation[numberOfHands];
            claws = new Transform[numberOfHands];
            circleColliders = new CircleCollider2D[numberOfHands];
            // With no claw hands the arrays stay empty and no collider or animation is set up.
            if (numberOfHands == 0)
            {
                return;
            }

            for (int i = 0; i < numberOfHands; i++)
            {
                Hand hand = CreatureLoader.claws[i];
                hands[i] = hand.GetComponent<Animation>();
                claws[i] = hand.child;
                circleColliders[i] = Object.Instantiate(colliderObject, creature.transform).GetComponent<CircleCollider2D>();
            }
            hands.Play();
        }

        public override void AssignEnemyAbility(Enemy enemy)
        {
            enemy.StartCoroutine(UseAsEnemy());
        }

        public override void Begin()
        {
            base.Begin();
            rotationZ = creature.rigidbody.rotation;
            EnableColliders(true);
            count = 0;
            hands.Play("meleeAttack");
        }

        public override void End()
        {
            base.End();
            EnableColliders(false);
            hands.Play();
        }

        public override void Movement()
        {
            for (int i = 0; i < claws.Length; i++)
            {
                // The colliders are children of the creature, not of the claws, so they are moved
                // to the claw positions on each call.
                circleColliders[i].transform.position = claws[i].position;
            }

            // count restarts at 0 in Begin, so hits land on calls 3, 6, 9 and so on.
            if (++count % @break == 0)
            {
                // Each collider reports at most 10 contacts, and a creature touched by several
                // colliders is damaged once per collider.
                Collider2D[] tempColliders = new Collider2D[10];
                foreach (CircleCollider2D collider in circleColliders)
                {
                    int hit = collider.GetContacts(tempColliders);
                    for (int i = 0; i < hit; i++)
                    {
                        Creature target = Info.GetCreatureFromMeat(tempColliders[i]);
                        if (target)
                        {
                            target.SetHealth(-damage);
                        }
                    }
                }
            }

            if (lockRotation)
            {
                // Holds the heading that Begin captured.
                creature.SetRotation(rotationZ);
            }

            if (!CheckStamina(costPerFrame))
            {
                creature.EndAbility(this);
            }
        }

        public override bool IsControllingLegs()
        {
            return false;
        }

        /// <summary>
        /// Loops forever: it waits 4 seconds, calls ActiveAbility, then calls it again 1 second
        /// later.
        /// </summary>
        public override IEnumerator UseAsEnemy()
        {
            while (true)
            {
                yield return new WaitForSeconds(4);
                creature.ActiveAbility(this);
                yield return new WaitForSeconds(1);
                creature.ActiveAbility(this);
            }
        }

        private void EnableColliders(bool enable)
        {
            foreach (CircleCollider2D circleCollider in circleColliders)
            {
                circleCollider.enabled = enable;
            }
        }
    }
}
