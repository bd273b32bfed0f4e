/*
 * Holds the player's saved creature in static fields and reads and writes it through PlayerPrefs.
 * Every key starts with the current save id, so several saves can sit side by side. Load fills
 * abilities, body shape, food type, improvements, points and mission; the Set methods change a
 * value and save that part at once. SetImprovements turns the editor's paired part objects into
 * ImprovementInfo records, legs first, ordered by height. ApplyImprovement goes the other way,
 * placing a part and its mirror under a parent in either editor or game orientation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Last saved game version. We only save it and load it on future.
/// </summary>
public static class Progress
{
    public class Ability
    {
        public string name;
        public int level;

        public Ability(string name, int level)
        {
            this.name = name;
            this.level = level;
        }

        /// <summary>
        /// Active abilities pass their index as the key; the passive ability passes an empty key,
        /// so its keys carry no index.
        /// </summary>
        public void Save(string key)
        {
            PlayerPrefs.SetString(id + "an" + key, name);
            PlayerPrefs.SetInt(id + "al" + key, level);
        }
    }

    /// <summary>
    /// One saved body part: its prefab name, its position and z rotation as the editor reports
    /// them, and whether it has a mirror and is a hand.
    /// </summary>
    public class ImprovementInfo
    {
        public string name;
        public float posX, posY, posZ, rotZ;
        public bool copy;
        public int size;
        public bool hand;

        public ImprovementInfo() { }
        public ImprovementInfo(string name, float posX, float posY, float posZ, float rotZ, bool copy, int size, bool hand)
        {
            this.name = name;
            this.posX = posX;
            this.posY = posY;
            this.posZ = posZ;
            this.rotZ = rotZ;
            this.copy = copy;
            this.size = size;
            this.hand = hand;
        }

        /// <summary>
        /// Keys that are missing read as PlayerPrefs defaults (empty string, 0, false). Returns
        /// itself so a new record can be loaded in one expression.
        /// </summary>
        public ImprovementInfo Load(int i)
        {
            name = PlayerPrefs.GetString(id + "in" + i);
            posX = PlayerPrefs.GetFloat(id + "ix" + i);
            posY = PlayerPrefs.GetFloat(id + "iy" + i);
            posZ = PlayerPrefs.GetFloat(id + "iz" + i);
            rotZ = PlayerPrefs.GetFloat(id + "ir" + i);
            copy = PlayerPrefs.GetInt(id + "ic" + i).ToBool();
            hand = PlayerPrefs.GetInt(id + "ih" + i).ToBool();
            return this;
        }

        public void Save(int i)
        {
            PlayerPrefs.SetString(id + "in" + i, name);
            PlayerPrefs.SetFloat(id + "ix" + i, posX);
            PlayerPrefs.SetFloat(id + "iy" + i, posY);
            // A zero posZ or rotZ is stored by deleting its key; Load's default of 0 then gives
            // the same value back.
            if (posZ != 0) PlayerPrefs.SetFloat(id + "iz" + i, posZ);
            else PlayerPrefs.DeleteKey(id + "iz" + i);
            if (rotZ != 0) PlayerPrefs.SetFloat(id + "ir" + i, rotZ);
            else PlayerPrefs.DeleteKey(id + "ir" + i);
            PlayerPrefs.SetInt(id + "ic" + i, copy.ToInt());
            PlayerPrefs.SetInt(id + "ih" + i, hand.ToInt());
        }
    }

    /// <summary>
    /// backup's identity, used to know which info is here and to which save it's matching
    /// </summary>
    public static int id = 0;
    /// <summary>
    /// with propabilities to get
    /// </summary>
    public static int points;
    /// <summary>
    /// 1 - unlock shapes; 2 - unlock skin; 3 - unlock better improvements; 4 - unlock ability improvements; 5 - unlock ability improvements
    /// </summary>
    public static int mission;
    /// <summary>
    /// Indexes Info.Body.mouth; CreatureLoader treats 0 as a meat eater.
    /// </summary>
    public static int foodType;

    /// <summary>
    /// One scale per skeleton bone.
    /// </summary>
    public static float[] bodyShape = new float[Engine.bonesInSkieleton];
    /// <summary>
    /// All of these start empty until Load or a Set method fills them.
    /// </summary>
    public static Ability[] abilities = new Ability[0];
    public static ImprovementInfo[] improvementInfos = new ImprovementInfo[0];
    public static Ability passiveAbility = new Ability(string.Empty, 0);


    /// <summary>
    /// skeleton must not be longer than bodyShape. Each bone is scaled on x and z while y stays 1.
    /// </summary>
    public static void ApplyBodyShape(Transform[] skeleton)
    {
        for (int i = 0; i < skeleton.Length; i++)
        {
            float t = bodyShape[i];
            skeleton[i].localScale = new Vector3(t, 1, t);
        }
    }

    /// <summary>
    /// Change possible food types, you can replace this with sound type if u want
    /// </summary>
    /// <param name="head"></param>
    public static Transform ApplyFoodType(Transform head)
    {
        // The mouth prefab for the current food type is made a child of the head's first child.
        return GameObject.Instantiate(Info.Body.mouth[foodType], head.GetChild(0)).transform;
    }

    /// <summary>
    /// Both positions are divided by divider. Example with the default 1.6: posX 0.8 and posY 0.4
    /// place the main part at (-0.5, 0.25) and its mirror at (0.5, 0.25).
    /// </summary>
    public static void ApplyImprovement(Transform transform, Transform parent, ImprovementInfo info, float divider = 1.6f)
    {
        // The editor keeps a flat z rotation; the game turns the part upright, flips z scale and
        // halves the z offset.
        bool isEditor = Scene.current == SceneName.CreatureEditor;
        // Read before any change so the mirror below gets the same z flip.
        Vector3 localScale = transform.localScale;
        float zLocalMulitply = 1;

        transform.SetParent(parent);
        transform.name = info.name;
        if (isEditor)
        {
            transform.localRotation = Quaternion.Euler(0, 0, info.rotZ);
        }
        else
        {
            transform.localRotation = Quaternion.Euler(270 + info.rotZ, 90, -90);
            localScale.z *= -1;
            transform.localScale = localScale;
            zLocalMulitply = 0.5f;
        }
        transform.localPosition = new Vector3(-info.posX, info.posY, info.posZ * zLocalMulitply) / divider;


        // In the editor a mirror is always made, and hidden when copy is false, so editor parts
        // always come in pairs of children, as SetImprovements expects.
        if (info.copy || isEditor)
        {
            Transform improvement2 = GameObject.Instantiate(transform.gameObject).transform;
            improvement2.SetParent(parent);
            improvement2.name = info.name;
            if (isEditor)
            {
                improvement2.localRotation = Quaternion.Euler(transform.localEulerAngles.x, 0, -transform.localEulerAngles.z);
            }
            else
            {
                // The mirror uses 270 - rotZ where the main part uses 270 + rotZ, which reflects
                // its rotation.
                improvement2.localRotation = Quaternion.Euler(270 - info.rotZ, 90, -90);
            }
            improvement2.localPosition = new Vector3(info.posX, info.posY, info.posZ * zLocalMulitply) / divider;
            // Negating x scale mirrors the copy's shape.
            improvement2.localScale = new Vector3(-localScale.x, localScale.y, localScale.z);

            if (info.copy == false) improvement2.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Reads from the save chosen by id.
    /// </summary>
    public static void Load()
    {
        LoadAbilities();
        LoadBodyShape();
        LoadFoodType();
        LoadImprovements();
        LoadPoints();
        LoadMission();
    }

    static void LoadAbilities()
    {
        // A save with no count key loads no abilities.
        int count = PlayerPrefs.GetInt(id + "a");

        abilities = new Ability[count];

        for (int i = 0; i < count; i++)
        {
            abilities[i] = new Ability(
                PlayerPrefs.GetString(id + "an" + i),
                PlayerPrefs.GetInt(id + "al" + i)
                );
        }

        // The passive ability uses the same prefixes as the active ones with no index.
        passiveAbility = new Ability(
            PlayerPrefs.GetString(id + "an"),
            PlayerPrefs.GetInt(id + "al")
            );
    }
    /// <summary>
    /// A bone whose key is missing reads 0.
    /// </summary>
    static void LoadBodyShape()
    {
        for (int i = 0; i < bodyShape.Length; i++)
        {
            bodyShape[i] = PlayerPrefs.GetFloat(id + "bs" + i);
        }
    }
    /// <summary>
    /// Body, Eye
    /// </summary>
    public static Color32[] LoadColors()
    {
        // Index 0 is the body colour and index 1 the eye colour.
        Color32[] colors = new Color32[2];
        colors[0] = IntToColor32(PlayerPrefs.GetInt(id + "c0"));
        colors[1] = IntToColor32(PlayerPrefs.GetInt(id + "c1"));

        return colors;
    }
    static void LoadFoodType()
    {
        foodType = PlayerPrefs.GetInt(id + "ft");
    }
    /// <summary>
    /// you can reutrn texture id, or other changes (when we load our creature, etc.)
    /// </summary>
    public static int LoadOtherEditorChanges()
    {
        // Returns 0 when nothing was saved.
        return PlayerPrefs.GetInt(id + "t");
    }
    public static void LoadImprovements()
    {
        // Each slot is loaded by its index, so the saved count must match the saved records.
        int imprCount = PlayerPrefs.GetInt(id + "i");
        improvementInfos = new ImprovementInfo[imprCount];
        for (int i = 0; i < imprCount; i++)
        {
            improvementInfos[i] = new ImprovementInfo().Load(i);
        }
    }
    public static void LoadPoints()
    {
        points = PlayerPrefs.GetInt(id + "pt");
    }
    public static void LoadMission()
    {
        mission = PlayerPrefs.GetInt(id + "ms");
    }

    public static void SaveAbilities()
    {
        // The count is written first so LoadAbilities knows how many indexed records to read.
        PlayerPrefs.SetInt(id + "a", abilities.Length);
        for (int i = 0; i < abilities.Length; i++)
        {
            abilities[i].Save(i.ToString());
        }

        passiveAbility.Save(string.Empty);
    }
    static void SaveBodyShape()
    {
        for (int i = 0; i < bodyShape.Length; i++)
        {
            PlayerPrefs.SetFloat(id + "bs" + i, bodyShape[i]);
        }
    }
    /// <summary>
    /// colors must hold at least two entries.
    /// </summary>
    public static void SaveColors(Color32[] colors)
    {
        PlayerPrefs.SetInt(id + "c0", Color32ToInt(colors[0]));
        PlayerPrefs.SetInt(id + "c1", Color32ToInt(colors[1]));
    }
    static void SaveFoodType()
    {
        PlayerPrefs.SetInt(id + "ft", foodType);
    }
    static void SaveImprovements()
    {
        PlayerPrefs.SetInt(id + "i", improvementInfos.Length);
        for (int i = 0; i < improvementInfos.Length; i++)
        {
            improvementInfos[i].Save(i);
        }
    }
    /// <param name="textureId">you can save here texture id</param>
    public static void SaveOtherEditorChanges(int textureId)
    {
        PlayerPrefs.SetInt(id + "t", textureId);
    }
    public static void SavePoints()
    {
        PlayerPrefs.SetInt(id + "pt", points);
    }
    public static void SaveMission()
    {
        PlayerPrefs.SetInt(id + "ms", mission);
    }

    /// <summary>
    /// Used to save info about basic body shape (scale of each body part)
    /// </summary>
    public static void SetBodyShape(Transform[] skeleton)
    {
        // Only x is stored, since ApplyBodyShape sets x and z to the same value.
        for (int i = 0; i < skeleton.Length; i++)
            bodyShape[i] = skeleton[i].localScale.x;
        SaveBodyShape();
    }

    /// <summary>
    /// Change possible food types, you can replace this with sound type if u want
    /// </summary>
    public static void SetFoodType(int foodType)
    {
        Progress.foodType = foodType;
        SaveFoodType();
    }

    /// <summary>
    /// From body improvements you can create abilities
    /// </summary>
    static void SetImprovement(Transform improvement, Transform improvement2, int i, List<Transform> hands)
    {
        // A hidden main object is skipped and its slot stays null.
        if (!improvement.gameObject.activeSelf) return;

        Vector3 position = improvement.localPosition;
        // The mirror's active state is the copy flag, matching how ApplyImprovement hides an
        // unused mirror.
        bool copy = improvement2.gameObject.activeSelf;
        bool hand = hands.Contains(improvement);
        // i counts children in steps of two, so i / 2 is the part's slot. x is negated to undo the
        // negation in ApplyImprovement. Size truncates, so a scale of 1.25 becomes 12.
        improvementInfos[i / 2] = new ImprovementInfo(improvement.name, -position.x, position.y, position.z, improvement.localEulerAngles.z, copy, (int)(improvement.localScale.x * 10), hand);
    }
    /// <summary>
    /// You can get availabe arrangements of body improvements
    /// </summary>
    /// <returns>Returns true if it's possible to create correct creature in game, and false if it's impossible (you have to player resposible! If u have all 0-class body parts - it's incorrect)</returns>
    public static bool SetImprovements(Transform improvements)
    {
        // improvements must hold parts as adjacent pairs of main object and mirror.
        List<Transform> hands = new List<Transform>();

        List<Transform> improvements0class = new List<Transform>();
        List<Transform> improvements1class = new List<Transform>();

        // for all body parts we have two objects (bodyImprovement, bodyImprovement2)
        for (int i = 0; i < improvements.childCount; i += 2)
        {
            Transform improvement = improvements.GetChild(i);
            // A part counts as a leg when its first child is tagged "Leg".
            if (improvement.GetChild(0).tag == "Leg")
            {
                improvements0class.Add(improvement);
                improvements0class.Add(improvements.GetChild(i + 1));
            }
            else
            {
                improvements1class.Add(improvement);
                improvements1class.Add(improvements.GetChild(i + 1));
                Hand hand = improvement.GetChild(0).GetComponent<Hand>();
                // Only parts with a Hand component whose child is set are marked as hands.
                if (hand == null || hand.child == null) continue;
                hands.Add(improvement);
            }
        }

        var step = improvements0class.Count;
        // With no legs nothing is saved and the stored improvements stay as they were.
        if (improvements0class.Count == 0) return false;

        int max = improvements.childCount;
        // One slot per pair of children.
        improvementInfos = new ImprovementInfo[max / 2];


        int k = 0;

        // Pairs stay adjacent only while a part and its mirror share a world height. OrderBy is
        // stable, so with equal keys each main object stays ahead of its mirror.
        improvements0class = improvements0class.OrderBy(o => o.position.y).ToList();
        for (; k < step; k += 2)
        {
            SetImprovement(improvements0class[k], improvements0class[k + 1], k, hands);
        }
        // The other parts fill the slots after the legs. Example: two leg pairs (4 objects) and
        // one other pair give k = 4 and max = 6, so the other pair goes to slot 2.
        for (int i = 0; i + k < max; i += 2)
        {
            SetImprovement(improvements1class[i], improvements1class[i + 1], i + k, hands);
        }
        // Parts whose main copy is off were not saved, so their slots are left out.
        improvementInfos = improvementInfos.Where(o => o != null).ToArray();

        SaveImprovements();
        return true;
    }


    /// <summary>
    /// The difference may be negative; the new total is saved at once.
    /// </summary>
    public static void SetPoints(int diffrence)
    {
        points += diffrence;
        SavePoints();
    }


    /// <returns>Path to save an internal texture</returns>
    public static string TexturePath()
    {
        // The texture file is named after the save id.
        return Info.path + id + ".png";
    }



    // ---------- Extension


    static int Color32ToInt(Color32 color)
        => (color.r << 16) | (color.g << 8) | color.b;
    /// <summary>
    /// Packs red, green and blue into the low 24 bits; alpha is dropped and comes back as 255.
    /// Example: (255, 128, 0) becomes 16744448.
    /// </summary>
    static Color32 IntToColor32(int value)
        => new Color32((byte)(value >> 16), (byte)(value >> 8), (byte)value, 255);


    // ---------- Support

    public static bool HasNextSave() => PlayerPrefs.HasKey(++id + "a");

    /// <summary>
    /// Adds the points and moves to the next mission, saving both.
    /// </summary>
    public static void NextMission(int diffrence)
    {
        SetPoints(diffrence);
        mission++;
        SaveMission();

        if (Library.plug) Library.plug.Interstital();
    }
}
