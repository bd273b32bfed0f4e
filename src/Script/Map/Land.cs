/*
 * Per-land content: name, map texture, ground tiles, and food, environment, interactive and
 * mountain prefabs.
 */
using UnityEngine;

namespace Script.Map
{
    [System.Serializable]
    public class Land
    {
        public string Name;
        public Texture2D texture;
        public GameObject[] environment;
        public GameObject[] food;
        public GameObject[] interactiveObjects;
        public GameObject mountain; // 0 wartosc
        public GameObject[] grounds;
    }
}
