/*
 * Editor-created asset holding a blessing's name, description, icon and cost, which defaults to 3;
 * ApplyEffect only writes a log line.
 */
using UnityEngine;

namespace Blesses
{
    [CreateAssetMenu(fileName = "NewBlessing", menuName = "Blessing/Create Blessing")]
    public class Blessing : ScriptableObject
    {
        public string blessingName;
        public string description;
        public Sprite icon;
        public int cost = 3;

        public void ApplyEffect()
        {
            Debug.Log("Blessing " + blessingName + " applied!");
        }
    }
}
