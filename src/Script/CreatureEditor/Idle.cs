/*
 * Waits for a left click on a placed body part and passes the mirrored pair that part belongs to
 * into an Improvement action.
 */
using UnityEngine;

namespace Script.CreatureEditor
{
	public class Idle : EditorAction
	{
		public Idle(EditorController editorController) : base(editorController)
		{
		}

		public override void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				var selectedBodyPart = WskazanyObiekt();
				if (selectedBodyPart)
                {
                    Transform implant;
                    // Parts sit in pairs with the main one at the even index, so a click on the
                    // odd copy takes its partner instead; GetCopy maps 5 to 4.
                    if (selectedBodyPart.GetSiblingIndex() % 2 != 0)
                    {
                        implant = editor.GetCopy(selectedBodyPart);
                    }
                    else
                        implant = selectedBodyPart;
                    editor.improvementInfo = editor.improvementsInfo[implant.name];
                    // true marks a part already on the body, so dropping it again costs nothing
                    // and removing it refunds it.
                    editor.BeginAction(new Improvement(editor, implant, editor.GetCopy(implant), true));
                }
			}
		}
	}
}
