/*
 * Handles a drag from an empty slot: on release it ends the action through SetImprovement, and a
 * release on the right half counts as success.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Script.CreatureEditor
{
    public class ImprovementNull : EditorAction
    {
        public ImprovementNull(EditorController editorController) : base(editorController)
        {
        }

        public override void Update()
        {
            if (!Input.GetMouseButton(0))
            {
                editor.SetImprovement(HalfOfTheScreen(), false);
            }
        }
    }
}
