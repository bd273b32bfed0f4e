/*
 * Virtual joystick for control type 0, plus ability button icons. A touch that begins left of
 * reference x 370 places the pad there, and dragging the knob gives a direction of at most length
 * one; when no touch holds the pad, it is hidden. Touch start positions and ended indices are kept
 * between frames, and ended touches are removed at the start of the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class TouchScreen : MonoBehaviour {
    private void Start() {
        player = Library.player;

        // Buttons are set up before the control-type check, so they get icons or are removed
        // whichever control type is in use.
        for (int i = 0; i < maxAmountOfSkill; i++)
            if (i < Progress.abilities.Length)
                buttonsParent.GetChild(i).GetComponent<Image>().sprite = GetSprite(Progress.abilities[i].name);
            else
                Destroy(buttonsParent.GetChild(i).gameObject);
        if (Info.controlType != 0) {
            Destroy(this);
            return;
        }
    }
    Player player;

    const int maxAmountOfSkill = 4, PadMaxHardness = 120;

    public Transform pad, buttonsParent;

    public Sprite[] sprites;

    bool istnieje;
    Vector3 pozycjaDotyk;
    int dotykIlosc;

    List<Vector2> dotykPoczatek = new List<Vector2>();
    List<int> dotykZakonczono = new List<int>();

    void Update() {
        var dotykIlosc = Input.touchCount;
        bool dotykUi = false;
        Vector2 kierunek = Vector2.zero;
        DotykKoniec();
        for (int i = 0; i < dotykIlosc; i++) {
            Touch dotyk = Input.GetTouch(i);
            Vector3 dotykPozycja = Camera.main.ScreenToViewportPoint(dotyk.position) - new Vector3(0.5f, 0.5f, 0f);
            // Viewport coordinates are centred and scaled to a 1920 by 1080 reference, so x runs
            // from -960 to 960.
            dotykPozycja = new Vector3(dotykPozycja.x * 1920, dotykPozycja.y * 1080, 0);

            var faza = dotyk.phase;
            if (faza == TouchPhase.Began || this.dotykIlosc <= i) {
                this.dotykIlosc++;
                dotykPoczatek.Insert(i, dotykPozycja);
            }
            if (faza == TouchPhase.Canceled || faza == TouchPhase.Ended)
                dotykZakonczono.Add(i);
            // Only touches at reference x up to 370 can steer the pad.
            if (Info.pause || Info.gameOver || dotykPozycja.x > 370)
                continue;
            if (dotyk.phase == TouchPhase.Began) {
                if (!istnieje) {
                    istnieje = true;
                    pozycjaDotyk = dotykPozycja;
                    pad.parent.gameObject.SetActive(true);
                    pad.parent.GetChild(0).localPosition = dotykPozycja;
                    // On this first frame the returned direction is discarded, so movement begins
                    // on the next frame.
                    RuchGalka(dotykPozycja);
                    dotykUi = true;
                }
            } else if (dotyk.phase == TouchPhase.Stationary || dotyk.phase == TouchPhase.Moved) {
                if (istnieje && !dotykUi) {
                    // PadMaxHardness / 6 is integer division and gives 20 units; a touch closer
                    // than that snaps the knob back to the base.
                    if (Vector2.Distance(dotykPozycja, pozycjaDotyk) > PadMaxHardness / 6) {
                        kierunek = RuchGalka(dotykPozycja);
                    } else {
                        pad.position = pad.parent.GetChild(0).position;
                    }
                    dotykUi = true;
                }
            }
        }
        // No touch kept the pad this frame, so it is hidden.
        if (istnieje && !dotykUi) {
            istnieje = false;
            pad.parent.gameObject.SetActive(istnieje);
        }
        player.Move(kierunek);
    }

    Vector2 RuchGalka(Vector3 pozycja) {
        Vector3 kierunek = pozycja - pozycjaDotyk;
        float odleglosc = kierunek.magnitude;
        // For example, an offset of (240, 0) is clamped to (120, 0) and returns (1, 0), while (60,
        // 0) is left as is and returns (0.5, 0).
        if (Mathf.Abs(odleglosc) > PadMaxHardness || Mathf.Abs(kierunek.x) > PadMaxHardness) {
            pozycja = new Vector3((kierunek.x / odleglosc) * PadMaxHardness, (kierunek.y / odleglosc) * PadMaxHardness) + pozycjaDotyk;
        }
        pad.localPosition = pozycja;
        kierunek = pozycja - pozycjaDotyk;
        return new Vector2(kierunek.x / PadMaxHardness, kierunek.y / PadMaxHardness);
    }

    void DotykKoniec() {
        var amount = dotykZakonczono.Count;
        if (amount == 0)
            return;

        for (int i = 0; i < amount; i++) {
            this.dotykIlosc--;
            // Each removal shifts later entries down by one, so subtracting i finds the right
            // entry; ended indices 1 and 3 remove 1 and then 2.
            dotykPoczatek.RemoveAt(dotykZakonczono[i] - i);
        }
        dotykZakonczono.Clear();
    }
    Sprite GetSprite(string name) {
        foreach (var sprite in sprites)
            if (sprite.name == name)
                return sprite;
        return null;
    }
}
