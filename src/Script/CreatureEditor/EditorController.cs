using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Script.CreatureEditor;

namespace Script.CreatureEditor
{
    /// <summary>
    /// Runs the editor: the current input action, points, abilities, colours and texture, and
    /// saving the result.
    /// </summary>
    public class EditorController : MonoBehaviour
    {
        [Header("Requirement")]
        public Transform body;
        public new Renderer renderer;

        [Header("Text")]
        public Text categoryText; //Pole gdzie można wpisać nazwę wybranej kategorii
        public Text windowText; //Pole gdzie można wpisać nazwę wybranej zakładki

        [Header("Abilities")]
        public Image[] abilityImages; //Wszystkie ikony przypisane do przycisków ability buttons w UI
        public Image passiveAbilityImage; //Ikona przypisana do przycisku passiveability button w UI

        [Header("Appearance")]
        public Transform appearanceParent;
        public GameObject appearanceWindow;

        [Header("Appearance - Colors")]
        public Image[] colorContainers; //Wszystkie kolory dostępne w danym edytorze

        [Header("Improvement")]
        public Transform improvementChoiceEffect; //GameObject wskaźnika wybory w UI
        public Transform improvementContainer; //GameObject zawierający wszystkie ulepszenia
        public Sprite[] improvementIcons; //Wszystkie ikony ulepszeń
        public Transform improvementParent;
        public GameObject improvementWindow;
        public Text improvementName; //GameObject wyświetlający nazwę ulepszeniu w UI
        public Text improvementCost; //GameObject wyświetlający koszt ulepszenia w UI
        [HideInInspector]
        public Vector2 bodyBounds; //Graniczne wartości obszaru ciała gracza
        [HideInInspector]
        public EditorImprovement.Info improvementInfo; //Swiatło dane na terum obecnie wybranego ulepszenia
        public GameObject uiImprovementInfo;

        [Header("Upgrade")]
        public GameObject upgradeObject;
        public Text upgradeCostText;
        public Text upgradeDescriptionText;

        [Header("Status")]
        public Text pointsAmountText; //Obiekt zawierający tekst określający ilość posiadanych punktów w UI

        [Header("Communique")]
        public Text communique;
        public CanvasGroup communiqueGroup;
        public uint communiqueId;

        [Header("Texture")]
        public int textureId;
        public Texture2D[] textures; //Zawiera wszystkie dostępne tekstury

        private EditorAction action; //Obecnie działająca klasa wykonująca daną funkcję

        private Progress.Ability abilityInfo;

        private int appearanceCategoryId; //Obecne ID kategorii tekstury
        public Color32[] colors = new Color32[2];
        [HideInInspector]
        public GameObject choosenImprovement; //Obecnie wybrany prefab ulepszenia czy części ciała.
        private int improvementCategoryId; //Obecne ID kategorii ulepszenia

        [HideInInspector]
        public Texture2D playerTexture; //Obecna tekstura gracza
        private float scale; //Skala ciała
        private bool visibilityOfImprovementWindow; //Widoczność aktualnego okna danej zakładki (Czy jest widoczne okno ulepszenia)

        public Dictionary<string, EditorImprovement.Info> improvementsInfo; //Informacje o ulepszeniach i częściach ciała

        private bool controlBlock;

        /// <summary>
        /// Okreslenie prametrów widoczności, obecnej akcji
        /// </summary>
        private void Start()
        {
            // A fixed aspect ratio, so world positions taken from the screen match the layout.
            Camera.main.aspect = 16f / 9f;
            improvementsInfo = EditorImprovement.Get();

            var head = body.GetChild(0);
            // The nine children go to ApplyBodyShape.
            var childs = head.GetChildren(Engine.bonesInSkieleton); //Pobranie ostatnich dziewięciu dzieci cała czyli wszystkich części ciała

            scale = body.localScale.x; //Pobranie skali

            global::Library.music.Play(SceneName.CreatureEditor); //Odtworzenie muzyki
            Progress.ApplyBodyShape(childs); //Przeniesienie informacji o wyglądzie ciała z danych gry tak ustawi go na odpowiednie parametry
            Progress.ApplyFoodType(head.GetChild(9)).localScale = Vector3.one;
            ApplyImprovements(); //Wyświetla ulepszenia o ile takie będą, które zostały przeniesione z danych gry
            ApplyAbilities();

            // Placed parts are positioned relative to the body.
            improvementContainer.position = body.position; //Przesunięcie pozycji improvementContainer do pozycji ciała, ponieważ improvementContainer będzie zawierało wszystkie wyświetlane ulepszenia

            BeginIdle(); //Rozpoczęcie działania pierwotnej klasy kontrolującej ruch
            ChangeWindow(); //Pokazuje okno Improvement i ukrywa okno Appearance

            UpdateImprovementCategory(false); //Przywrócenie kategorii "Head" w oknie ulepszenia
            // A delta of 0 only refreshes the points text.
            SetPoints(0);
            colors = Progress.LoadColors(); //Załadowanie kolorów z danych gry
            for (int i = 0; i < colors.Length; i++)
            {
                colorContainers[i].color = colors[i];
            }
            textureId = Progress.LoadOtherEditorChanges();
            LoadTexture();
        }

        private void Update()
        {
            // A click while the upgrade window is open only closes it. The block lasts until
            // release so the click doesn't reach the action.
            if(!controlBlock && upgradeObject.activeSelf)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    HideUpgradeWindow();
                    controlBlock = true;
                }
            }
            else
            {
                if(controlBlock)
                {
                    if (Input.GetMouseButtonUp(0))
                        controlBlock = false;
                }
                else
                {
                    action.Update();
                }
            }
        }

        /// <summary>
        /// Zmiana obrazków wyświetlanych na przyciskach
        /// </summary>
        private void ApplyAbilities()
        {
            for (int i = 0; i < Progress.abilities.Length; i++)
            {
                abilityImages[i].sprite = GetImprovementIcon(improvementsInfo[Progress.abilities[i].name].spriteName);
            }
            // An empty name means no passive ability is set.
            if(Progress.passiveAbility.name != string.Empty)
                passiveAbilityImage.sprite = GetImprovementIcon(improvementsInfo[Progress.passiveAbility.name].spriteName);
        }

        /// <summary>
        /// <para>Zmiana wyglądu aktualnej klasy</para>
        /// <para>Czyli dodanie nowego ulepszenia lub ulepszenie pozycji aktywnej</para> 
        /// </summary>
        /// <returns>Czy ustawienie się udało</returns>
        public bool SetAbility()
        {
            // Abilities already owned go through without being added again.
            if(improvementInfo.IsUnlocked())
            {
                return true;
            }
            Image image = null;
            Progress.Ability ability = new Progress.Ability(improvementInfo.name, 0);
            if(!improvementInfo.passive) //Jeżeli to jest pozycja aktywna
            {
                // Four active slots. The icon index is the count before adding.
                if (Progress.abilities.Length >= Engine.amountOfAbilities)
                {
                    Communique("Active abilities limit reached");
                    return false;
                }
                image = abilityImages[Progress.abilities.Length];
                List<Progress.Ability> abilities = new List<Progress.Ability>(Progress.abilities);
                abilities.Add(ability);
                Progress.abilities = abilities.ToArray();
            }
            else //W przeciwnym wypadku
            {
                if (Progress.passiveAbility.name != String.Empty)
                {
                    Communique("Passive abilities limit reached");
                    return false;
                }
                image = passiveAbilityImage;
                Progress.passiveAbility = ability;
            }
            image.sprite = GetImprovementIcon(improvementInfo.spriteName);
            return true;
        }

        /// <summary>
        /// Ustawienie obecnej klasy kontrolującej ruch i grafike
        /// </summary>
        public void BeginAction(EditorAction action)
        {
            this.action = action;
        }

        /// <summary>
        /// Ustawienie pierwotnej klasy kontrolującej ruch i grafike
        /// </summary>
        public void BeginIdle()
        {
            BeginAction(new Idle(this));
        }
        /// <summary>
        /// Nie ma nic czim zwykle bardziej skomplikowane, ale jeżeli nie wyszło to tutaj można wyczyścić plansze
        /// </summary>
        public void EndAction()
        {
            BeginIdle(); //W naszym przypadku to tylko ustawienie początku wszystkiego
        }

        /// <summary>
        /// Zmienia obecna kategorie części ciała czy ulepszenia, w zależności od wyboru zakładki
        /// </summary>
        /// <param name="change">Czy należy zmienić stopień zaawansowania kategorii</param>
        public void ChangeCategory(bool change)
        {
            if (visibilityOfImprovementWindow)
            {
                UpdateImprovementCategory(change);
            }
            else
            {
                UpdateAppearanceCategory(change);
            }
            UnselectImprovement();
        }

        //Zmiana okna wyglądu
        private void UpdateAppearanceCategory(bool change)
        {
            UpdateCategory(change, appearanceParent, ref appearanceCategoryId);
        }

        //Zmiana okna kategorii
        private void UpdateCategory(bool change, Transform parent, ref int categoryId)
        {

            if (change)
            {
                parent.GetChild(categoryId).gameObject.SetActive(false);
                // Wraps around to the first category after the last one.
                categoryId = (categoryId + 1) % parent.childCount;
            }
            var category = parent.GetChild(categoryId);
            category.gameObject.SetActive(true);
            categoryText.text = category.name;
        }

        //Zmiana okna Ulepszenia
        private void UpdateImprovementCategory(bool change)
        {
            UpdateCategory(change, improvementParent, ref improvementCategoryId);
        }

        /// <summary>
        /// Zmiana koloru i ustawienie go jako domyślny kolor 
        /// </summary>
        /// <param name="colorId">ID wybranego koloru</param>
        /// <param name="choosenColor">Wybrany kolor</param>
        public void ChooseColor(int colorId, Color32 choosenColor)
        {
            colors[colorId] = choosenColor; //Przypisanie wybranego koloru pod dany indeks
            colorContainers[colorId].color = choosenColor;
            RecolorTexture();
        }

        public void Communique(string message)
        {
            communique.text = message;
            StartCoroutine(CommuniqueCoroutine());
        }

        IEnumerator CommuniqueCoroutine()
        {
            // A newer message changes the id, which stops this fade. The text stays visible for 2
            // s and then fades over about 1 s.
            var id = ++communiqueId;
            var color = communique.color;
            communiqueGroup.alpha = 1;
            yield return new WaitForSeconds(2);
            for (float alpha = 1; alpha > 0; alpha -= Time.deltaTime)
            {
                yield return new WaitForEndOfFrame();
                if (id != communiqueId)
                    yield break;
                communiqueGroup.alpha = alpha;
            }
        }

        //Ustawienie ulepszeń
        //Ta metoda służy do wyświetlenia uprzednio zapisanych ulepszeń
        private void ApplyImprovements()
        {
            var handIndex = new List<int>();
            for (int i = 0, length = Progress.improvementInfos.Length; i < length; i++)
            {
                var improvementInfo = Progress.improvementInfos[i];
                choosenImprovement = Info.Body.allParts[improvementInfo.name];
                this.improvementInfo = improvementsInfo[improvementInfo.name];

                var bodyPart = CreateBodyPart();
                Progress.ApplyImprovement(bodyPart, improvementContainer, improvementInfo, 1f);
                if (improvementInfo.hand)
                {
                    // Each saved improvement adds two siblings, the part and its mirror, so entry
                    // i starts at index i*2.
                    handIndex.Add(i * 2);
                }
            }
            // Handled in reverse. ApplyHand expects the held part two slots after the holder.
            handIndex.Reverse();
            foreach (var item in handIndex) //Ustawienie manipulatorów
            {
                ApplyHand(item + 1); 
                ApplyHand(item);
            }
        }

        //Ustawienie manipulatora
        private void ApplyHand(int i)
        {
            var hand = improvementContainer.GetChild(i).GetChild(0).GetComponent<Hand>(); //Pobiera ciało, na którym znajduje się manipulator
            var body = improvementContainer.GetChild(i + 2);
            hand.child = body; //Ustawiania ciała, jako dziecko
        }

        /// <summary>
        /// Pobranie klona danej części ciała
        /// </summary>
        /// <param name="improvement">Część do sklonowania</param>
        /// <returns>Klon części ciała</returns>
        public Transform GetCopy(Transform improvement)
        {
            int index = improvement.GetSiblingIndex();
            // Pairs are adjacent siblings: 4 goes to 5 and 5 goes to 4.
            return improvement.parent.GetChild(index + 1 - (index % 2) * 2); //Jeżeli znajdujemy się po prawej stronie, klon znajduje się po lewej, jeżeli po lewej klon po prawej stronie
        }

        //Przeskalowanie na przeciwną wielkość dla danej części (tworzenie klona)
        private void ChangeToClone(Transform bodyPart)
        {
            Vector3 size = bodyPart.localScale;
            bodyPart.localScale = new Vector3(-size.x, size.y, size.z);
        }

        //Wybór ulepszenia
        public void ChooseImprovement(Transform transform)
        {
            string nameOfUpdate = transform.name;
            improvementInfo = improvementsInfo[nameOfUpdate]; //Pobranie informacji o wybranym ulepszeniu

            improvementChoiceEffect.position = transform.position;
            choosenImprovement = Info.Body.allParts.ContainsKey(nameOfUpdate) ? Info.Body.allParts[nameOfUpdate] : null;

            uiImprovementInfo.SetActive(true);
            improvementName.text = nameOfUpdate;
            // Points are shown multiplied by 5 everywhere in the UI.
            improvementCost.text = GetImprovementCost() * 5 + "";
        }

        /// <summary>
        /// Utworzenie ulepszenia lub zmiana na zwyczajny obiekt jeżeli jest wybrane puste pole w menu wyboru ulepszenia
        /// </summary>
        public void CreateImprovement()
        {
            if (!choosenImprovement) //Jeżeli ulepszenie jest puste
            {
                BeginAction(new ImprovementNull(this));
            }
            else
            {
                // The creating click must not be blocked, so dragging starts at once.
                controlBlock = false;
                Transform bodyPart2 = CreateBodyPart();
                ChangeToClone(bodyPart2);
                // The main copy is created second, after the mirrored copy has been flipped.
                BeginAction(new Improvement(this, CreateBodyPart(), bodyPart2, false));
            }
        }

        /// <summary>
        /// Utworzenie obiektu 
        /// </summary>
        /// <returns>Transform danego obiektu</returns>
        private Transform CreateBodyPart()
        {
            var bodyPart = Instantiate(choosenImprovement).transform; //Sklonowanie danego ulepszenia
            bodyPart.name = choosenImprovement.name;
            var animation = bodyPart.GetComponent<Animation>();
            if (animation)
            {
                animation.Stop();
                animation.playAutomatically = false;
            }
            return PrepareBodyPart(bodyPart);
        }

        /// <summary>
        /// Pobiera koszt ulepszenia
        /// </summary>
        /// <returns>Koszt ulepszenia</returns>
        private int GetImprovementCost()
        {
            var impr = improvementInfo;
            if (impr.oneTimePurchase)
            {
                // A one-time purchase that is already owned costs nothing.
                if (Array.Exists(Progress.abilities, o => o.name == impr.name) || Progress.passiveAbility.name == impr.name)
                    return 0;
            }
            return impr.cost;
        }

        private Sprite GetImprovementIcon(string name)
        {
            foreach (var item in improvementIcons)
            {
                if (item.name == name)
                    return item;
            }
            return null;
        }

        //Pobiera info czy można się pozwolić na wybrane ulepszenie
        private bool IsImprovementBuyable()
        {
            return GetImprovementCost() <= Progress.points;
        }
        
        /// <summary>
        /// Przygotowanie ulepszenia do działań edytora.
        /// </summary>
        /// <param name="transform">Dane ulepszenia</param>
        /// <returns>Przygotowane dane ulepszenia</returns>
        private Transform PrepareBodyPart(Transform transform)
        {
            var renderer = transform.GetComponentInChildren<Renderer>();
            string name = transform.name;
            // Wrapped in an empty parent that carries the picking collider, and its name is used
            // as the improvement key.
            var newGameObject = new GameObject(name); //Tworzy nowy pusty GameObject z danym imieniem
            var collider = newGameObject.AddComponent<BoxCollider2D>(); //Dodanie kolidera do obiektu
            //Ustawienie rozmiaru colidera dla lepszego odwzorowania prawdziwego ulepszenia
            if (improvementInfo != null && improvementInfo.diffrentCollider)
            {
                collider.offset = improvementInfo.offset;
                collider.size = improvementInfo.size;
            }
            else
            {
                // Uses the renderer bounds at instantiation, in world space, as the local box.
                collider.offset = renderer.bounds.center;
                collider.size = renderer.bounds.size;
            }
            transform.SetParent(newGameObject.transform);
            newGameObject.transform.localScale *= scale;
            return newGameObject.transform;
        }

        public void SellImprovement(string name)
        {
            var improvement = improvementsInfo[name];
            // One-time and free items give no refund.
            if (improvement.oneTimePurchase || improvement.cost == 0)
            {
                return;
            }
            // The negative cost adds the points back.
            SetPoints(-improvement.cost);
        }

        /// <summary>
        /// Sprawdzenie czy wybrane ulepszenie może być zakupione i jeżeli nie rezygnacja z niego
        /// </summary>
        /// <returns>Czy można mytać ulepszenie</returns>
        public bool SetImprovement(bool success, bool created)
        {
            UnselectImprovement();
            EndAction();
            if (!success)
            {
                return false;
            }
            if (!created && !IsImprovementBuyable())
            {
                Communique("Not enough points");
                return false;
            }

            bool success2 = true;
            int cost = GetImprovementCost();
            if (improvementInfo.IsAbility())
                success2 = SetAbility();
            // Parts that were already on the body were paid for before, so moving them costs
            // nothing.
            if (success2 && !created)
                SetPoints(cost);
            return success2;
        }

        //Odzaczenie zaznaczonego ulepszenia.
        //Znajduje się jako przycisk w informacji o danym ulepszeniemu w edytorze
        public void UnselectImprovement()
        {
            // Moves the selection marker out of view.
            improvementChoiceEffect.localPosition = new Vector3(-10, -10);
            uiImprovementInfo.SetActive(false);
        }

        private void HideUpgradeWindow()
        {
            upgradeObject.SetActive(false);
        }

        private void ShowUpgradeWindow()
        {
            controlBlock = true;
            // The description count is the number of levels. Past the last one, the upgrade window
            // is not shown.
            if(abilityInfo.level >= improvementInfo.descrition.Length)
            {
                Communique("Ability maxed out");
                return;
            }
            upgradeCostText.text = improvementInfo.levelCost[abilityInfo.level] * 5 + string.Empty;
            upgradeDescriptionText.text = improvementInfo.descrition[abilityInfo.level];
            upgradeObject.SetActive(true);
        }

        public void ShowUpgradeWindow(int id)
        {
            // Id 4 is the passive slot, and 0 to 3 are the active slots.
            abilityInfo = id == 4 ? Progress.passiveAbility : Progress.abilities[id];
            improvementInfo = improvementsInfo[abilityInfo.name];
            ShowUpgradeWindow();
        }

        public void UpgradeImprovement()
        {
            int cost = improvementInfo.levelCost[abilityInfo.level];
            if (cost > Progress.points)
            {
                Communique("Not enough points");
                return;
            }
            SetPoints(cost);
            // The level is raised on abilityInfo, which is the stored ability itself, as
            // Progress.Ability is a class.
            if (++abilityInfo.level == improvementInfo.descrition.Length)
            {
                HideUpgradeWindow();
            }
            else
            {
                ShowUpgradeWindow();
            }
            Communique("Upgraded");
        }

        public void ChangeTexture(int textureId)
        {
            this.textureId = textureId;
            RecolorTexture();
        }

        private void LoadTexture()
        {
            playerTexture = new Texture2D(512, Info.textureHeight);
            playerTexture.LoadImage(File.ReadAllBytes(Progress.TexturePath()));
            playerTexture.Apply();
            renderer.sharedMaterial.mainTexture = playerTexture;
        }

        private void RecolorTexture()
        {
            var color = textures[textureId].GetPixels32();
            var color1 = colors[0];
            var color2 = colors[1];
            for (int i = 0; i < color.Length; i++)
            {
                // The red channel of the template blends the colours: 1 gives colour 0 and 0 gives
                // colour 1. For example, r = 51 gives 20% colour 0 and 80% colour 1. Alpha is
                // always opaque.
                var value = color[i].r / 255f;
                var reverse = 1 - value;
                color[i] = new Color32(
                    (byte)(color1.r * value + color2.r * reverse),
                    (byte)(color1.g * value + color2.g * reverse),
                    (byte)(color1.b * value + color2.b * reverse),
                    byte.MaxValue);
            }
            playerTexture.SetPixels32(color);
            playerTexture.Apply();
        }

        //Zmiana okna
        public void ChangeWindow()
        {
            appearanceWindow.SetActive(visibilityOfImprovementWindow);
            // Toggles which window is shown. The first call in Start opens the Improvement window.
            visibilityOfImprovementWindow = !visibilityOfImprovementWindow;
            improvementWindow.SetActive(visibilityOfImprovementWindow);
            windowText.text = visibilityOfImprovementWindow ? "Improvement" : "Appearance";
            ChangeCategory(false);
        }

        //Kiedy się zakończy wszystko
        public void Finish()
        {
            // Saving stops here without writing anything when the improvement check fails.
            if (!Progress.SetImprovements(improvementContainer)) //Ustawienie danych dotyczących ulepszeń dla danych gry
            {
                Communique("At least one pair of leg needed");
                return;
            }
            Progress.SetPoints(0); //Ustawienie danych dotyczących punktów dla danych gry
            Progress.SaveAbilities();
            Progress.SaveColors(colors); //Ustawienie danych dotyczących wyglądu dla danych gry
            Progress.SaveOtherEditorChanges(textureId);

            byte[] bytes = playerTexture.EncodeToPNG();
            File.WriteAllBytes(Progress.TexturePath(), bytes);

            Scene.Load(SceneName.Game);
        }

        private void SetPoints(int value)
        {
            // A positive value spends points and a negative one refunds them.
            Progress.points -= value;
            pointsAmountText.text = (Progress.points * 5) + "";
        }
    }
}
