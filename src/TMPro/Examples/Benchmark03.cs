/*
 * Spawns NumberOfNPC yellow "@" characters, all at the world origin, when the scene starts.
 * SpawnType picks TextMeshPro objects or legacy TextMesh objects drawn with TheFont.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        /// <summary>
        /// 0 selects TextMeshPro; any other value selects the legacy TextMesh path.
        /// </summary>
        public int SpawnType;                  
        public int NumberOfNPC = 12;
        public Font TheFont;

        void Awake() {
        }


        // Use this for initialization
        void Start()
        {          
            // Zero or a negative NumberOfNPC spawns nothing.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();                    
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMeshPro text = go.AddComponent<TextMeshPro>();
                    text.alignment = TextAlignmentOptions.Center;
                    text.fontSize = 96;
                    text.text = "@";
                    text.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();                  
                    go.transform.position = new Vector3(0, 0, 0);                    
                    TextMesh tm = go.AddComponent<TextMesh>();
                    // The renderer takes the font's own material so glyphs draw from that font's
                    // texture; TheFont must be assigned whenever SpawnType is not 0.
                    tm.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    tm.font = TheFont;
                    tm.anchor = TextAnchor.MiddleCenter;
                    tm.fontSize = 96;
                    tm.color = new Color32(255, 255, 0, 255);
                    tm.text = "@";
                }          
            }            
        }
    }
}
