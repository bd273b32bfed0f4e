/*
 * Ability that shows a UI overlay while active. The constructor places the sonar controller under
 * the canvas as its first child and passes it this ability, and Begin and End only toggle the
 * overlay. It cannot be cancelled.
 */
using UnityEngine;

namespace Script.Library.Ability
{
    public class Sonar : Ability
    {
        public static GameObject sonarController;
        public readonly int duration;
        public readonly bool plantEater;
        private GameObject gameObject;

        public Sonar(Creature creature, int level) : base(creature, level)
        {
            startCost = 45 - GetAmount(1) * 10;
            duration = 4 + GetAmount(0, 2, 4) * 2;
            // plantEater is set from level 4 up.
            plantEater = (GetAmount(3) > 0);

            Transform canvas = Main.CanvasChildNew(Info.canvas, sonarController);
            canvas.SetSiblingIndex(0);
            canvas.GetComponent<SonarController>().Begin(this);
            gameObject = canvas.gameObject;
        }

        public override void Begin()
        {
            base.Begin();
            gameObject.SetActive(true);
        }

        public override bool Cancel()
        {
            return false;
        }

        public override void End()
        {
            base.End();
            gameObject.SetActive(false);
        }
    }
}
