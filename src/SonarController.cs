/*
 * Shows sonar icons on a canvas for a limited time. Begin stores the Sonar and computes clamp
 * bounds; enabling the object shows the canvas and starts a timer that fades it and calls
 * sonar.End. Each frame, icons follow meat-eater enemies and, when the sonar has plantEater set,
 * either plant-eater enemies or plant colliders. Icons are pooled per list and created,
 * reactivated or deactivated to match the current count. Their sprite and transparency show
 * whether each target is dangerous or eatable to the sonar's creature.
 */
using Script.Library.Ability;
using static Script.Library.Ability.Shooting;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SonarController : MonoBehaviour
{
    //Requirements
    [Header("Requirement")]
    public CanvasGroup canvasGroup;
    /// <summary>
    /// Its RectTransform width sets how far icons are kept from the canvas edges.
    /// </summary>
    public GameObject iconPrefab;
    public new Transform transform;
    //Options
    [Header("Requirement")]
    public Sprite dangerous;
    public Sprite notDangerous;
    //Private fields
    private Sonar sonar;
    /// <summary>
    /// Pool and active count for plant icons, used only by UpdatePlantIcons; Eater holds the same
    /// pair for each creature list.
    /// </summary>
    private List<Icon> icons = new List<Icon>();
    private int amountOfActivated;
    /// <summary>
    /// Both are built when the component is constructed, from the CreatureController lists at that
    /// moment.
    /// </summary>
    private Eater meatEater = new Eater(CreatureController.meatEaters);
    private Eater plantEater = new Eater(CreatureController.plantEaters);
    /// <summary>
    /// Null until the first UpdatePlantIcons call; waiting starts at 0, so that call queries first.
    /// </summary>
    private List<Collider2D> colliders;

    private class Eater
    {
        public List<Enemy> creatures;
        public int amountOfActivated = 0;
        public List<Icon> icons = new List<Icon>();
        public Eater(List<Enemy> creatures)
        {
            this.creatures = creatures;
        }
    }

    private class Icon
    {
        public GameObject gameObject;
        public Image image;
        public Transform transform;
        /// <summary>
        /// Starts true, so a new icon's first status update goes through the dangerous branch of
        /// SetIconStatus.
        /// </summary>
        public bool dangerous = true;

        public Icon(GameObject gameObject, Image image, Transform transform)
        {
            this.gameObject = gameObject;
            this.image = image;
            this.transform = transform;
        }


        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        //Sets a transparency of the icon
        public void Opaque()
        {
            // Color.white shows the sprite unchanged and Color.clear hides it while the object
            // stays active; the check skips redundant assignments.
            if (image.color != Color.white)
                image.color = Color.white;
        }

        public void Transparent()
        {
            if (image.color != Color.clear)
                image.color = Color.clear;
        }
    }

    /// <summary>
    /// Static, so the bounds set by the latest Begin are shared by every instance.
    /// </summary>
    static class Limit
    {
        public static int maxX;
        public static int maxY;
        public static int minX; 
        public static int minY;
    }

    /// <summary>
    /// Creates icons for all recognized creature
    /// </summary>
    public void Begin(Sonar sonar)
    {
        this.sonar = sonar;
        int halfSize = (int)(iconPrefab.GetComponent<RectTransform>().sizeDelta.x / 2);
        // Example: a 40-wide prefab gives halfSize 20, so x stays in [-940, 940] and y in [-520,
        // 520], and the whole icon stays within ±960 by ±540.
        Limit.maxX = 960 - halfSize;
        Limit.maxY = 540 - halfSize;
        Limit.minX = halfSize - 960;
        Limit.minY = halfSize - 540;
    }

    /// <summary>
    /// This method will turn the sonar on. This is a human user interface.
    /// </summary>
    private void OnEnable()
    {
        // Alpha is reset because Duration leaves it near 0.
        canvasGroup.alpha = 1;
        // Duration reads sonar.duration before its first yield, so Begin must run before the
        // object is enabled.
        StartCoroutine(Duration());
    }

    /// <summary>
    /// Updates data about all creatures
    /// </summary>
    private void Update()
    {
        UpdateIconsPosition(meatEater);
        // Meat-eater icons always update. The second list updates only when the sonar has
        // plantEater set: enemy plant eaters for a meat-eating owner, plant colliders otherwise.
        if (sonar.plantEater)
        {
            if (sonar.creature.meatEater)
            {
                UpdateIconsPosition(plantEater);
            }
            else
            {
                UpdatePlantIcons();
            }
        }
    }

    /// <summary>
    /// This will instantiate a new sonar point on the field.
    /// </summary>
    /// <returns></returns>
    private Icon CreateIcon()
    {
        // Icons are only ever created here and later deactivated, never destroyed.
        var iconTransform = Main.CanvasChildNew(transform, iconPrefab);
        return new Icon(iconTransform.gameObject, iconTransform.GetComponent<Image>(), iconTransform);
    }

    /// <summary>
    /// Hides the canvas sonar. It will fade out. This is the animation.
    /// </summary>
    /// <returns></returns>
    private IEnumerator Duration()
    {
        yield return new WaitForSeconds(sonar.duration);
        float time = 1;
        while (time >= 0)
        {
            canvasGroup.alpha = time;
            // Alpha falls by 3 per second, so the fade lasts about a third of a second before
            // sonar.End.
            time -= Time.deltaTime * 3;
            yield return Info.wait;
        }
        sonar.End();
    }

    /// <summary>
    /// Updates icon with value of creature's position and status
    /// </summary>
    /// <param name="icon">Changed icon</param>
    /// <param name="creature">Target creature</param>
    private void UpdateIcon(Icon icon, Creature creature)
    {
        SetIconStatus(icon, creature);

        SetIconPosition(icon, creature.GetPosition());
    }

    /// <summary>
    /// Change position of icon
    /// </summary>
    /// <param name="icon">Changed icon</param>
    /// <param name="position"></param>
    /// <returns>Position in the world</returns>
    private static Vector3 SetIconPosition(Icon icon, Vector3 position)
    {
        position = Main.WorldToCanvasPosition(position);
        // Clamping pins targets outside the bounds to the nearest edge.
        icon.transform.localPosition = new Vector3(Mathf.Clamp(position.x, Limit.minX, Limit.maxX), Mathf.Clamp(position.y, Limit.minY, Limit.maxY));
        return position;
    }

    /// <summary>
    /// Updates sprite depends on carrion state
    /// </summary>
    /// <param name="icon">Changed icon</param>
    /// <param name="creature">Target creature</param>
    private void SetIconStatus(Icon icon, Creature creature)
    {
        bool dangerous = creature.carrion.IsDangerous(sonar.creature);
        bool eatable = creature.carrion.IsEatable(sonar.creature);

        // icon.dangerous records which sprite is shown. A safe-sprite icon switches to the danger
        // sprite once the target is dangerous; otherwise it hides if the target is not eatable. A
        // danger-sprite icon switches back only when the target is eatable and the sonar has
        // plantEater, and it keeps its old transparency until the next frame. Otherwise it hides
        // when the target is neither eatable nor dangerous.
        if (icon.dangerous == false)
        {
            if (dangerous)
            {
                icon.image.sprite = this.dangerous;
                icon.dangerous = true;
                icon.Opaque();
            }
            else if (!eatable)
            {
                icon.Transparent();
            }
            else
            {
                icon.Opaque();
            }
        }
        else
        {
            if (eatable)
            {
                if (sonar.plantEater)
                {
                    icon.image.sprite = notDangerous;
                    icon.dangerous = false;
                }
            }
            else if (!dangerous)
            {
                icon.Transparent();
            }
            else
            {
                icon.Opaque();
            }
        }
    }

    private void UpdateIconsPosition(Eater eater)
    {
        // Icon i always shows creatures[i], and the active icons stay a prefix of the pool, which
        // amountOfActivated counts.
        int amountOfCreatures = eater.creatures.Count;
        int amountOfIcons = eater.icons.Count;

        //Enables already existing and add new
        for (int i = amountOfIcons; i < amountOfCreatures; i++)
        {
            Enemy creature = eater.creatures[i];
            var icon = CreateIcon();
            eater.icons.Add(icon);
            eater.amountOfActivated++;
            UpdateIcon(icon, creature);
        }

        //Resize
        for (int i = eater.amountOfActivated - (eater.icons.Count - amountOfIcons); i < amountOfIcons; i++)
        {
            eater.icons[i].SetActive(true);
            eater.amountOfActivated++;
        }

        //Update all
        for (int i = 0; i < amountOfIcons; i++)
        {
            if (i < amountOfCreatures)
            {
                UpdateIcon(eater.icons[i], eater.creatures[i]);
            }
            else
            {
                eater.icons[i].SetActive(false);
                eater.amountOfActivated--;
            }
        }
    }

    /// <summary>
    /// Calls left until the next plant query.
    /// </summary>
    private int waiting = 0;

    private void UpdatePlantIcons()
    {
        //Bool in this_circle causes createing icons some frames after Physics2D.OverlapCircleAll()
        if (waiting-- == 0)
        {
            // Turned on only around this query so trigger colliders on the plant layer are found;
            // it is left false afterward.
            Physics2D.queriesHitTriggers = true;
            colliders = Physics2D.OverlapCircleAll(sonar.creature.GetPosition(), CreatureController.distance, Layer.plant).ToList();
            Physics2D.queriesHitTriggers = false;
            waiting = 4;
        }
        else
        {
            // Unity compares destroyed colliders equal to null, so eaten plants drop out between
            // queries and later entries shift down an index.
            colliders.RemoveAll(o => { return o == null; });
        }

        int amountOfObjects = colliders.Count;
        int amountOfIcons = icons.Count;

        //Enables already existing and add new
        for (int i = amountOfIcons; i < amountOfObjects; i++)
        {
            var icon = CreateIcon();
            icons.Add(icon);
            amountOfActivated++;
            // Plant icons get the notDangerous sprite once, at creation, and after that are only
            // moved.
            icon.image.sprite = notDangerous;
            SetIconPosition(icon, colliders[i].transform.position);
        }

        //Resize
        for (int i = amountOfActivated - (icons.Count - amountOfIcons); i < amountOfIcons; i++)
        {
            icons[i].SetActive(true);
            amountOfActivated++;
        }

        //Update all
        for (int i = 0; i < amountOfIcons; i++)
        {
            if (i < amountOfObjects)
            {
                SetIconPosition(icons[i], colliders[i].transform.position);
            }
            else
            {
                icons[i].SetActive(false);
                amountOfActivated--;
            }
        }
    }
}
