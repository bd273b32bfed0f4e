/*
 * Moves a mirrored pair of body parts while the left mouse button is held and settles them once it
 * is released. While dragging, a part that lists parents snaps onto a free Hand of a matching
 * collider, and its copy snaps onto the mirrored collider's Hand. Any other part slides along the
 * body surface found by 3D raycasts, is hidden where it overlaps other parts and is turned
 * according to its rotation type. Dragging onto the left half of the screen marks the pair for
 * removal. On release EditorController.SetImprovement charges for or refuses the part and restores
 * Idle, and the pair is then either parented into improvementContainer or destroyed.
 */
using UnityEngine;

namespace Script.CreatureEditor
{
    public class Improvement : EditorAction
    {
        /// <summary>
        /// result starts as Create, its default value, so a release before any drag still counts as
        /// creation when the other conditions hold.
        /// </summary>
        private enum Result //W przypadku zakończenia działania, określa czy udało się zakończyć działanie 
        {
            Create,
            Destroy
        }

        private Transform choosenBodyPart; //Dana część ciała
        private Transform choosenBodyPart2; //Część ciała po przeciwnej stronie (w przypadku wyboru części z seryjnymi parami)
        private Renderer choosenRenderer; //Dane renderowania ciała gracza
        private Renderer choosenRenderer2; //Dane renderowania ciała po przeciwnej stronie (w przypadku wyboru części z seryjnymi parami)
        private GameObject choosenGameObject; //GameObject danej części ciała gracza
        private GameObject choosenGameObject2; //GameObject części ciała po przeciwnej stronie (w przypadku wyboru części z seryjnymi parami)
        private bool oko; //Okazuje czy dana część ciała jest oczem
        private float skala; //Skala ciała gracza
        private Vector2 graniceBox; //Granice box'a wybranej części 
        private Result result; //Obecny wynik działania programu 
        private float posX; //Pozycja na osi X
        //Dotyczące łączenia części ciała z rodzicem//
        private Hand hand1; //Referencja do manipulatora danej części
        private Hand hand2; //Referencja do manipulatora drugiej części (w przypadku wyboru części z seryjnymi parami)
        private bool hitTarget; //Okazuje czy jest obecnie wybrany jakiś rodzic
        /// <summary>
        /// True for a part that Idle picked up from the body; such a part is not paid for again and
        /// is refunded through SellImprovement if it is removed.
        /// </summary>
        private bool created; //Okazuje czy dany obiekt został dopiero co utworzony
        //czy dany obiekt jest oczem. Obsługa pewnego błędu
        private bool eyeTag;
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="choosenBodyPart">Referencja do danej części ciała</param>
        /// <param name="choosenBodyPart2">Referencja do drugiej części ciała (w przypadku wyboru części z seryjnymi parami)</param>
        /// <param name="created">Okazuje czy dany obiekt został dopiero co utworzony</param>
        public Improvement(EditorController editorController, Transform choosenBodyPart, Transform choosenBodyPart2, bool created) : base(editorController)
        {
            this.choosenBodyPart = choosenBodyPart;
            this.choosenBodyPart2 = choosenBodyPart2;
            // A part that is already placed starts with hitTarget set, so it can be dropped back
            // as it is; a new part first needs a hit surface or a Hand.
            this.created = hitTarget = created;
            choosenRenderer = choosenBodyPart.GetComponentInChildren<Renderer>();
            choosenRenderer2 = choosenBodyPart2.GetComponentInChildren<Renderer>();
            choosenGameObject = choosenBodyPart.gameObject;
            choosenGameObject2 = choosenBodyPart2.gameObject;
            parents = editor.improvementInfo.parents;
            if (parents != null && created)
            {
                // Placed parts follow the layout that ApplyHand reads: the part holding a Hand
                // sits two siblings before the part it carries, so index minus 2 finds the current
                // holder of each side.
                hand1 = editor.improvementContainer.GetChild(choosenBodyPart.GetSiblingIndex() - 2).GetComponentInChildren<Hand>();
                hand2 = editor.improvementContainer.GetChild(choosenBodyPart2.GetSiblingIndex() - 2).GetComponentInChildren<Hand>();
            }
            else if(parents == null)
            {
                // A part without parents may itself carry another part through its own Hand; hand2
                // is read only when the main side has one.
                hand1 = choosenBodyPart.GetComponentInChildren<Hand>();
                if(hand1)
                    hand2 = choosenBodyPart2.GetComponentInChildren<Hand>();
            }
            oko = editor.improvementInfo.eye;
            skala = editor.body.localScale.x;
            posX = editor.body.position.x;
            eyeTag = choosenBodyPart.tag == "Eye";
            var box = choosenBodyPart.GetComponent<BoxCollider2D>();
            // delta is the distance from the pivot to the top of the box in world units; for
            // example, size.y 1, offset.y 0.25 and skala 2 give delta 1.5 and graniceBox (-1.5,
            // 1.5).
            float delta = (box.size.y / 2 + box.offset.y) * skala;
            graniceBox = new Vector2(-delta, delta);
            // The part's own collider stays off while it is dragged, so the 2D overlap tests below
            // do not find it; it is turned back on only when the part is kept.
            box.enabled = false;
        }

        public override void End()
        {
        }

        public override void Update()
        {
            if (!Input.GetMouseButton(0))
            {
                // The main side must be visible, which means not blocked by an overlap, and must
                // have met a surface or a Hand.
                bool success = (result == Result.Create) && choosenRenderer.enabled && hitTarget;
                // SetImprovement is called even on failure because it also ends this action; a
                // refused purchase or a full ability slot turns a success into removal.
                if (editor.SetImprovement(success, created) && success)
                {
                    choosenBodyPart.SetParent(editor.improvementContainer);
                    choosenBodyPart2.SetParent(editor.improvementContainer);
                    if (parents != null && hand1)
                    {
                        // Placing each part two siblings after its holder keeps the layout that
                        // ApplyHand and the constructor read back.
                        choosenBodyPart.SetSiblingIndex(hand1.transform.parent.GetSiblingIndex() + 2);
                        choosenBodyPart2.SetSiblingIndex(hand2.transform.parent.GetSiblingIndex() + 2);
                        // Attached parts take the active state of their holder, so a part carried
                        // by a hidden copy stays hidden.
                        choosenGameObject.SetActive(hand1.transform.parent.gameObject.activeSelf);
                        choosenGameObject2.SetActive(hand2.transform.parent.gameObject.activeSelf);
                    }
                    else
                    {
                        // A copy that was blocked by an overlap is left inactive, so only one side
                        // is kept.
                        choosenGameObject2.SetActive(choosenRenderer2.enabled);
                    }
                    if (parents == null && hand1 && hand1.child)
                    {
                        // The part carried by the copy's Hand follows the copy's visibility.
                        hand2.child.gameObject.SetActive(choosenRenderer2.enabled);
                    }
                    choosenBodyPart.GetComponent<BoxCollider2D>().enabled = true;
                }
                else
                {
                    // Both sides are destroyed, along with any parts their Hands carry;
                    // SellImprovement is called only when the part was already placed.
                    Object.Destroy(choosenGameObject);
                    Object.Destroy(choosenGameObject2);
                    if(created)
                        editor.SellImprovement(choosenBodyPart.name);
                    if(parents == null && hand1 && hand1.child)
                    {
                        Object.Destroy(hand1.child.gameObject);
                        Object.Destroy(hand2.child.gameObject);
                        if (created)
                            editor.SellImprovement(hand1.child.name);
                    }
                }
            }
            else
            {
                if (!HalfOfTheScreen())
                {
                    // Hiding happens once, on entering the left half; result stays Destroy until
                    // the pointer returns to the right half.
                    if (result != Result.Destroy)
                    {
                        choosenGameObject.SetActive(false);
                        choosenGameObject2.SetActive(false);
                        result = Result.Destroy;
                    }
                }
                else
                {
                    result = Result.Create;
                    Vector3 point = WskazanyPunkt();
                    if (editor.improvementInfo.oneAxis)
                    {
                        // Points right of centre are mirrored left, the side that WskazaneMiejsce's
                        // ray from x = 0 meets, so the main copy always stays there. For example,
                        // with posX = 4.5 and x = 6, x becomes 3.
                        float delta = posX - point.x;
                        if(delta < 0)
                            point.x += delta * 2;
                    }
                    if(parents != null)
                    {
                        // Attaching needs a collider under the pointer that holds a free Hand
                        // other than the current one and whose name is listed in parents.
                        Collider2D collider = Physics2D.OverlapPoint(point);
                        if (collider)
                        {
                            Hand hand;
                            if((hand = collider.GetComponentInChildren<Hand>()) && hand != hand1 && !hand.child && System.Array.Exists(parents, delegate(string o) {
                                return o == collider.name;
                            }))
                            {
                                // The old holders release the pair before the new holder and its
                                // mirrored counterpart from GetCopy take over.
                                if(hand1)
                                {
                                    hand1.child = null;
                                    hand2.child = null;
                                }
                                hand.child = choosenBodyPart;
                                choosenBodyPart.position = hand.parent.position;
                                hand1 = hand;

                                Transform parentCopy = editor.GetCopy(collider.transform);
                                hand = parentCopy.GetComponentInChildren<Hand>();
                                hand.child = choosenBodyPart2;
                                choosenBodyPart2.position = hand.parent.position;
                                hand2 = hand;

                                hitTarget = true;
                            }
                        }
                    }
                    else
                    {
                        // Index 0 blocks the main side and index 1 blocks the copy.
                        bool[] ifAnyCollider = new bool[2];
                        // The test box is half the collider size, or 0.4 of it for eyes, so parts
                        // may touch a little before they count as overlapping.
                        float boxScale = 0.5f;
                        if (oko)
                            boxScale = 0.4f;
                        var box = choosenBodyPart.GetComponent<BoxCollider2D>();
                        Vector3 boxCenter = choosenBodyPart.position + choosenBodyPart.right * box.offset.x * skala;
                        Collider2D[] colliders = Physics2D.OverlapBoxAll(boxCenter, box.size * skala * boxScale, choosenBodyPart.eulerAngles.z);
                        foreach (var item in colliders)
                        {
                            // Eyes clash only with eyes, and other parts only with non-eyes; every
                            // collider name found must be a key of improvementsInfo.
                            if (oko != editor.improvementsInfo[item.name].eye)
                                continue;
                            // Any collider other than this pair's own copy blocks both sides.
                            if (item.transform != choosenBodyPart2)
                            {
                                ifAnyCollider = new bool[] { true, true };
                                break;
                            }
                            // When the only overlap is the part's own copy, one side is hidden:
                            // the main part if the pointer is right of centre, otherwise the copy;
                            // for eyes it is always the copy.
                            if (point.x > posX && !oko)
                                ifAnyCollider[0] = true;
                            else
                                ifAnyCollider[1] = true;
                        }
                        // Above the upper body bound the pair is hidden and marked for removal,
                        // and placement is skipped.
                        if (point.y > editor.bodyBounds.y)
                        {
                            choosenRenderer.enabled = false;
                            choosenRenderer2.enabled = false;
                            result = Result.Destroy;
                            return;
                        }
                        choosenRenderer.enabled = !ifAnyCollider[0];
                        choosenRenderer2.enabled = !ifAnyCollider[1];
                    }
                    if (hitTarget)
                    {
                        // Once a target has been hit, both sides are shown again, undoing the
                        // hiding done on the left half.
                        choosenGameObject.SetActive(true);
                        choosenGameObject2.SetActive(true);
                    }
                    if(parents == null)
                    {
                        RaycastHit hit;
                        if(!oko)
                        {
                            // Non-eye parts cast a horizontal ray from x = 0 at the pointer's
                            // height, while eyes cast along z at the pointer.
                            hit = WskazaneMiejsce(point);
                        }
                        else
                        {
                            hit = WskazaneMiejsceGora(point);
                        }
                        Vector3 destination = new Vector3();
                        // With no surface hit, a non-eye part rests at the body's x, on the bottom
                        // bound when the pointer is below y = 0 and on the top bound otherwise; an
                        // eye stays where it is.
                        if (!hit.transform)
                        {
                            if (!oko)
                            {
                                if (point.y < 0)
                                    destination.y = editor.bodyBounds.x;
                                else
                                    destination.y = editor.bodyBounds.y;
                                destination.x = posX;
                            }
                            else
                            {
                                destination = choosenBodyPart.position;
                            }
                        }
                        else
                        {
                            destination = hit.point;
                            hitTarget = true;
                        }
                        // Eyes tagged "Eye" that have moved are shifted 0.2 toward negative z from
                        // the hit point.
                        if (!oko)
                        {
                            destination.z = 0;
                        }
                        else if (eyeTag && destination != choosenBodyPart.position)
                            destination.z -= 0.2f;

                        choosenBodyPart.position = destination;
                        // The copy is mirrored across the body centre at x' = 2·bodyX − x; with
                        // the body at 1 and the part at 3, the copy goes to -1.
                        choosenBodyPart2.position = new Vector3(destination.x + (destination.x - editor.body.position.x) * -2, destination.y, destination.z);
                        // Parts carried by the Hands are moved to their holders' positions.
                        if(hand1 && hand1.child)
                        {
                            hand1.child.position = hand1.parent.position;
                            hand2.child.position = hand2.parent.position;
                        }
                        if(editor.improvementInfo.rotationType == RotationType.Auto)
                        {
                            choosenBodyPart.rotation = Quaternion.identity;
                            // At or below the lower bound the part simply faces the ninth child of
                            // the body's first child.
                            if (destination.y <= editor.bodyBounds.x)
                            {
                                Obrot(choosenBodyPart, editor.body.GetChild(0).GetChild(8).position);
                            }
                            else
                            {
                                // The body surface is sampled at the bottom and top of the box, at
                                // lowerY ± delta; each distance from x = 0 is the surface's x
                                // there, and a miss on the lower ray counts as 1000. With delta
                                // 0.5, a lower distance of 2 and an upper distance of 1.5,
                                // atan(-0.5 / 1) is about -26.6°, so the part turns to z = 26.6°.
                                float lowerY = choosenBodyPart.position.y;
                                Vector2 a = graniceBox + new Vector2(lowerY, lowerY);
                                hit = WskazaneMiejsce(new Vector2(point.x, a.x));
                                destination.x = hit.distance == 0 ? 1000 : hit.distance;
                                hit = WskazaneMiejsce(new Vector2(point.x, a.y));
                                destination.y = hit.distance;
                                float rotation = Mathf.Rad2Deg * Mathf.Atan((destination.y - destination.x) / (a.y - a.x));
                                choosenBodyPart.rotation = Quaternion.Euler(0, 0, -rotation);
                            }
                            // The copy takes the mirrored angle.
                            choosenBodyPart2.rotation = Quaternion.Euler(0, 0, -choosenBodyPart.eulerAngles.z);
                        }
                        else if(editor.improvementInfo.rotationType == RotationType.Leg)
                        {
                            Vector2 a = editor.bodyBounds;
                            float posY = destination.y - a.x;
                            // Legs tilt with height: t = 1 − posY / range, clamped by Lerp, gives
                            // 50° at the lower bound, -60° at the upper bound and -5° midway.
                            float rotation = Mathf.Lerp(-60, 50, 1 - posY / (a.y - a.x));
                            choosenBodyPart.rotation = Quaternion.Euler(0, 0, rotation);
                            choosenBodyPart2.rotation = Quaternion.Euler(0, 0, -rotation);
                        }
                    }
                }
            }
        }

        protected RaycastHit WskazaneMiejsceGora(Vector3 punkt)
        {
            // The ray runs along +z from z = -10 at the pointer, with x snapped to the body centre
            // when it is within 0.1, so a centred eye lands exactly on the axis.
            punkt.z = -10;
            if (Mathf.Abs(punkt.x - posX) < 0.1f)
                punkt.x = posX;
            Physics.Raycast(punkt, Vector3.forward, out var rayHit, 100);
            return rayHit;
        }
    }
}
