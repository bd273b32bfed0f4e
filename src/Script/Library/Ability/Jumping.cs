/*
 * Short leap ability that raises the creature, disables its rigidbody and changes its layer while
 * it moves at boosted speed in the direction it had at Begin. After the targeting time it looks
 * for the nearest edible food ahead, steers toward it and lands early on reaching it. Otherwise
 * landing starts once the duration has passed. The leap cannot be cancelled.
 */
using UnityEngine;

namespace Script.Library.Ability
{
    public class Jumping : MovementAbility
    {
        private const float height = 4;
        private readonly int detectionArea;
        private readonly float duration;
        private readonly float speedBoost;
        private readonly float targeting;
        private readonly int layer;

        private Transform target;
        private Vector2 direction;
        private float time;
        private bool prepareToEnd;

        public Jumping(Creature creature, int level) : base(creature, level)
        {
            startCost = 28 - GetAmount(2) * 8;
            speedBoost = 2f + GetAmount(0, 3) * 0.5f;
            // The search radius is 4, or 8 above level 4.
            detectionArea = (2 + GetAmount(4) * 2) * 2;
            duration = 0.3f + GetAmount(0, 3) * 0.1f;
            // Targeting starts at a fraction of the duration; level 5 gives a duration of 0.5 and
            // targeting at 0.5 * (1 - 0.6) = 0.2.
            targeting = duration * (1f - GetAmount(1, 4) * 0.3f);
            requiredSurplus = 0;

            layer = creature.meatEater ? Layer.meat : Layer.plant;
        }

        public override void Begin()
        {
            base.Begin();
            direction = creature.GetNormalizedDirection();
            creature.speedController = speedBoost;
            creature.body.layer = Layer.GameObject.duck;
            creature.DisableRigidbody();
            time = 0;
            prepareToEnd = false;
            target = null;
            creature.StartLegsAnimation("jump");
            creature.LiftBody(-height);
        }

        public override bool Cancel()
        {
            return false;
        }

        public override void End()
        {
            base.End();
            creature.speedController = 1f;
            creature.RestoreDefaultLayer();
            creature.EnableRigidbody();
            creature.StartLegsAnimation();
            creature.TryDrown();
        }

        public override void Movement()
        {
            // The Begin heading is reset on each call, and the steering below overrides it once a
            // target is found.
            creature.currentDirection = direction;
            time += Time.deltaTime;
            // Once landing has begun, a call only keeps the heading and advances the time.
            if (prepareToEnd)
            {
                return;
            }

            if (time > duration)
            {
                PrepareToEnd();
                return;
            }

            if (time > targeting)
            {
                if (target)
                {
                    Vector3 vector = target.position - creature.GetPosition();
                    // Coming within half the body size plus the jump height lands at once.
                    if (vector.magnitude < (creature.GetHalfOfBodySize() + height))
                    {
                        creature.LiftBody(Engine.beginningHeight);
                        creature.EndAbility(this);
                    }
                    creature.currentDirection = vector.normalized;
                }
                else
                {
                    FindFood();
                }
            }
        }

        private void FindFood()
        {
            // The search circle is centred ahead of the creature, along the model's negative up
            // axis, just clear of its body.
            Vector3 center = (creature.GetPosition() - creature.model.up * (detectionArea + creature.GetHalfOfBodySize()));
            if(creature.meatEater == false)
            {
                // For plant eaters the query includes trigger colliders; afterwards the setting is
                // set to false rather than to its earlier value.
                Physics2D.queriesHitTriggers = true;
            }
            Collider2D[] circleFood = Physics2D.OverlapCircleAll(center, detectionArea, layer);
            if (creature.meatEater == false)
            {
                Physics2D.queriesHitTriggers = false;
            }

            // Keeps the eatable candidate nearest to the search centre; target stays null when
            // nothing is eatable.
            float distance = 10000f;
            foreach (Collider2D collider in circleFood)
            {
                IFood food = collider.GetComponent<IFood>();
                if (food.IsEatable(creature))
                {
                    Transform foodTransform = collider.transform;
                    float loopDistance = Vector3.Distance(center, foodTransform.position);

                    if (loopDistance < distance)
                    {
                        target = foodTransform;
                        distance = loopDistance;
                    }
                }
            }
        }

        public override void PrepareToEnd()
        {
            prepareToEnd = true;
            creature.LiftBody(Engine.beginningHeight, this);
        }
    }
}
