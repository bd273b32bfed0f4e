/*
 * Movement ability that makes the creature untouchable and slower and swaps its body renderers to
 * the shared static material until it ends. The cost per second is 15 at level 1 and falls by 5 at
 * levels 3 and 5. The speed factor is 0.8, plus 0.1 above level 1 and again above level 3.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Camouflage : MovementAbility
    {
        public static Material material;
        private readonly Renderer[] renderers;
        private readonly Material sharedMaterial;
        private readonly float speed;

        public Camouflage(Creature creature, int level) : base(creature, level)
        {
            SetMovementCost(20 - GetAmount(0, 2, 4) * 5);
            speed = 0.8f + GetAmount(1, 3) * 0.1f;
            // Priority 0 leaves creature.ability untouched, so this does not block abilities that
            // check that slot.
            priority = 0;

            List<Renderer> tempRenderers = new List<Renderer>();
            // Only renderers whose shared material has exactly this name are swapped, and the
            // first one's material is kept so End can restore it.
            foreach (Renderer r in creature.model.GetComponentsInChildren<Renderer>())
            {
                if (r.sharedMaterial.name == "Cialo")
                {
                    tempRenderers.Add(r);
                }
            }

            renderers = tempRenderers.ToArray();
            sharedMaterial = tempRenderers[0].sharedMaterial;
        }

        public override void Begin()
        {
            base.Begin();
            creature.untouchable = true;
            creature.speedController = speed;
            creature.carrion.SendInformationToAggressors();
            SetMaterial(material);
        }

        public override void End()
        {
            base.End();
            creature.untouchable = false;
            creature.speedController = 1f;
            SetMaterial(sharedMaterial);
        }

        public override bool IsControllingLegs()
        {
            return false;
        }

        private void SetMaterial(Material material)
        {
            foreach (Renderer renderer in renderers)
            {
                renderer.material = material;
            }
        }
    }
}
