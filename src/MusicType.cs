/*
 * Which music set plays: none, menu or game.
 */
using UnityEngine;

public enum MusicType { None, Menu, Game }
