/*
 * Fills three bars for DNA, health and stamina, where each fill is the value over its maximum
 * clamped to the range 0 to 1. Begin caches the player and records each bar's size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour {
    [Header("Health")]
    [Header("Requirement")]
    public Bar dnaBar;
    public Bar healthBar;
    public Bar staminaBar;
    Player player;

    public void Begin() {
        player = Library.player;
        healthBar.Set();
        staminaBar.Set();
        dnaBar.Set();
        UpdateDnaBar();
    }

    /// <summary>
    /// For example, health 30 out of 120 fills a quarter of the bar.
    /// </summary>
    void UpdateBar(Bar bar, float value, float max) => bar.image.fillAmount = Mathf.Clamp01(value / max);
    /// <summary>
    /// DNA uses a maximum of 1, so it is read as a fraction already.
    /// </summary>
    public void UpdateDnaBar() => UpdateBar(dnaBar, Library.controller.DNA, 1);
    public void UpdateHealthBar() => UpdateBar(healthBar, player.health, player.maxHealth);

    public void UpdateStaminaBar() => UpdateBar(staminaBar, player.stamina, Engine.maxStamina);
    [Serializable]
    public class Bar {
        public RectTransform rectTransform;
        public Image image;
        [HideInInspector]
        public Vector2 deltaSize;

        public void Set() => deltaSize = rectTransform.sizeDelta;
    }
}
